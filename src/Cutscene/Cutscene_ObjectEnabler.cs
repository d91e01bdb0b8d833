/*
 * Registers each enabler in one of two static lists at Awake, depending on whether it should be on
 * or off during a cutscene. At that moment it also sets the GameObject's active state to match
 * whether a cutscene is current. CheckToggleEnabledObjects later walks both lists and gives the
 * two groups opposite states, optionally switching each one's Renderer too. The lists are static,
 * so entries stay until ClearCutsceneObjectEnablers empties them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

// ReSharper disable StringLiteralTypo

namespace Cutscene
{
    public class Cutscene_ObjectEnabler : World_Object
    {
        /// <summary>
        /// Static registries shared by every instance and filled only in Awake. The toggle loops
        /// skip destroyed entries instead of removing them.
        /// </summary>
        public static List<Cutscene_ObjectEnabler> ObjectsEnabledDuring = new List<Cutscene_ObjectEnabler>();
        public static List<Cutscene_ObjectEnabler> ObjectsDisabledDuring = new List<Cutscene_ObjectEnabler>();

        [Header("\tAm I *ON* or *OFF* during a cutscene?")]
        public bool EnabledDuringCutscene = true;

        public bool RenderersToo;
        public Renderer myRenderer;

        private void Awake()
        {
            if (EnabledDuringCutscene)
            {
                ObjectsEnabledDuring.Add(this);
            }
            else
            {
                ObjectsDisabledDuring.Add(this);
            }

            // The object is active exactly when its flag matches cutscene presence. For example,
            // an "off during" object (false) with no current cutscene gives false == false, so it
            // is active.
            gameObject.SetActive(EnabledDuringCutscene == (Cutscene_Instance.currentCutscene != null));

            if (RenderersToo)
            {
                // The Renderer is fetched only when RenderersToo is set. The toggle loops use it
                // under the same flag, so a Renderer is expected on this same GameObject.
                myRenderer = GetComponent<Renderer>();
            }
        }

        public static void ClearCutsceneObjectEnablers()
        {
            ObjectsEnabledDuring.Clear();
            ObjectsDisabledDuring.Clear();
        }

        public static void CheckToggleEnabledObjects()
        {
            // A cutscene counts only once its camera weight reaches 1 and it does not ignore these
            // objects. While blending in (for example at weight 0.5), objects keep their
            // out-of-cutscene state.
            bool inCutscene = Cutscene_Instance.currentCutscene != null &&
                              !Cutscene_Instance.currentCutscene.IgnoreCutscenOnOffObjects &&
                              Cutscene_Instance.currentCutscene.CameraWeight >= 1;
            
            for (int i = 0; i < ObjectsEnabledDuring.Count; i++)
            {
                // Unity's bool conversion skips entries whose component has been destroyed but
                // still sits in the list.
                if (!ObjectsEnabledDuring[i]) { continue; }
                
                ObjectsEnabledDuring[i].gameObject.SetActive(inCutscene);
                
                if (ObjectsEnabledDuring[i].RenderersToo)
                {
                    ObjectsEnabledDuring[i].myRenderer.enabled = inCutscene;
                }
            }
            
            for (int i = 0; i < ObjectsDisabledDuring.Count; i++)
            {
                if (!ObjectsDisabledDuring[i]) { continue; }
                
                ObjectsDisabledDuring[i].gameObject.SetActive(!inCutscene);
                
                if (ObjectsDisabledDuring[i].RenderersToo)
                {
                    ObjectsDisabledDuring[i].myRenderer.enabled = !inCutscene;
                }
            }
        }
    }
}
