/*
 * Health panel for one character, showing its name and one block per entry of its corpus track,
 * with the active block filled by trauma. CreateIcon clones a prefab and runs Init, which links
 * the target, sets the name and rebuilds the blocks; afterwards Update eases the name colour and
 * fill, and hits or lost blocks call SetCorpus to recompute the active index. Target and panel
 * point at each other through linkedTarget and myHealthUI, and EndMe undoes that link. Subclasses
 * override the Am checks, the name lookup and the empty combo, weapon and selector hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SubClass
{
    public class CharUI : MonoBehaviour
    {
        public Text myName;

        protected List<CorpusBlockUI> CorpusBlockIcons = new List<CorpusBlockUI>();

        [HideInInspector]
        public CorpusBlockUI CorpusBlock_Prefab;

        [HideInInspector]
        public Target_Object linkedTarget;
        protected int currentCorpus;

        public virtual bool AmSquadmate()
        {
            return false;
        }

        public virtual bool AmBoss()
        {
            return false;
        }

        public virtual bool AmPlayer()
        {
            return false;
        }

        /// <summary>
        /// The prefab must carry a CharUI or subclass, or GetComponent yields null and Init throws;
        /// MatchNewToOriginal syncs the clone's hierarchy before Init runs.
        /// </summary>
        static public CharUI CreateIcon(Target_Object inTarget, UI_Ref_Storage inPrefab)
        {
            GameObject newIcon = Instantiate(inPrefab.gameObject);
            CharUI newScript = newIcon.GetComponent<CharUI>();
            UI_Ref_Storage.MatchNewToOriginal(newScript.transform, inPrefab.transform);
            newScript.Init(inTarget);
            return newScript;
        }

        /// <summary>
        /// LinkToCharacter must come first, because ResetName and InitCorpus both read
        /// linkedTarget.
        /// </summary>
        public virtual void Init(Target_Object inLinked)
        {
            LinkToCharacter(inLinked);
            ResetName();
            InitCorpus();
        }

        public virtual void ValueReset()
        {
        }

        public void ResetName()
        {
            myName.text = GetName(linkedTarget);
        }

        protected virtual string GetName(Target_Object inLinked)
        {
            return inLinked.ReturnFullName();
        }

        /// <summary>
        /// Destroys existing blocks before creating one per MyCorpusTrack entry, so a rebuild
        /// leaves no stale icons. Recording frame_Init just before SetCorpus makes that call pass
        /// false as the third ResetCorpusStatus argument; calls at a later timeInSceneReal pass
        /// true.
        /// </summary>
        public virtual void InitCorpus()
        {
            int totalIcons = CorpusBlockIcons.Count;
            for (int a = 0; a < totalIcons; a++)
            {
                Destroy(CorpusBlockIcons[a].gameObject);
            }
            CorpusBlockIcons.Clear();
            for (int i = 0; i < linkedTarget.MyCorpusTrack.Length; i++)
            {
                CorpusBlockIcons.Add(CorpusBlockUI.CreateCorpusIcon(CorpusBlock_Prefab, linkedTarget.MyCorpusTrack[i], i));
                CorpusBlockIcons[i].name = "Corpus_" + linkedTarget.ReturnFullName() + i;
            }
            frame_Init = Game_Manager.timeInSceneReal;
            currentCorpus = Health_Manager.ReturnActiveCorpusIndex(linkedTarget);
            SetCorpus();
        }

        /// <summary>
        /// A different existing panel is ended first; its EndMe clears myHealthUI only while it
        /// still points at itself, so the assignment afterwards leaves this panel linked.
        /// </summary>
        public void LinkToCharacter(Target_Object inTarget)
        {
            linkedTarget = inTarget;
            if (inTarget.myHealthUI && inTarget.myHealthUI != this)
            {
                inTarget.myHealthUI.EndMe();
            }
            inTarget.myHealthUI = this;
        }

        public virtual void SetCorpus()
        {
            // currentCorpus is -1 when the character is dead. Example with 3 blocks and active
            // index 1: block 0 gets (false, false), block 1 (true, false), block 2 (false, true).
            // When dead, every block gets (false, true).
            currentCorpus = Health_Manager.ReturnCharacterDead(linkedTarget) ? -1 : Health_Manager.ReturnActiveCorpusIndex(linkedTarget);
            int maxCorpus = CorpusBlockIcons.Count;
            for (int i = 0; i < maxCorpus; i++)
            {
                CorpusBlockIcons[i].ResetCorpusStatus(i == currentCorpus, currentCorpus < i, frame_Init != Game_Manager.timeInSceneReal);
            }
        }

        public virtual void LostCorpus()
        {
            SetCorpus();
        }

        public virtual void LostTacBar()
        {
        }

        protected Color myColor = Color.white;
        private float frame_Init = -1;

        //Combo Display
        public virtual void ComboFlash(int inTotal, bool inCrit)
        {

        }

        public virtual void ComboEnd()
        {
        }

        public virtual void ComboFlashSpecial(UI_Combo.CritTypes inType)
        {
        }

        //End Combo Display

        private void Update()
        {
            RunUpdate();
        }

        protected virtual void RunUpdate()
        {
            if (linkedTarget == null)
            {
                EndMe();
            }
            else
            {
                // Eases the name 10% of the gap per unit of timeReal toward myColor, or halfway to
                // grey once HaveRunKillMe is set; the red from FlashHit fades back this way.
                myName.color = Color.Lerp(myName.color, Color.Lerp(myColor, Color.grey, linkedTarget.HaveRunKillMe ? 0.5f : 0), 0.1f * Game_Manager.timeReal);
                // Skipped when currentCorpus is -1 after death, which would index outside the
                // list; the fill is the ratio of myTrauma to MyHealth.
                if (currentCorpus >= 0)
                {
                    CorpusBlockIcons[currentCorpus].damagePercent = linkedTarget.myTrauma / linkedTarget.MyHealth;
                }
            }
        }

        public virtual void FlashHit(float inDmg, Target_Object inAttacker)
        {
            FlashHit(inDmg);
        }

        /// <summary>
        /// The fixed amount of 100 passes the positive-damage check.
        /// </summary>
        public void FlashHit()
        {
            FlashHit(100);
        }

        /// <summary>
        /// Zero or negative damage returns false with no change; otherwise the corpus is recomputed
        /// first so the flash lands on the current active block.
        /// </summary>
        public virtual bool FlashHit(float inDmg)
        {
            if (inDmg <= 0)
            {
                return false;
            }
            SetCorpus();
            if (currentCorpus >= 0)
            {
                CorpusBlockIcons[currentCorpus].FlashHitCorpus();
            }
            myName.color = Color.red;

            return true;
        }

        public virtual bool CheckAndRemoveCharacterIfValid()
        {
            EndMe();
            return true;
        }

        /// <summary>
        /// Disabling stops further Update calls before the deferred Destroy, and the back-reference
        /// is cleared only if it still names this panel, so a newer panel stays linked.
        /// </summary>
        public virtual void EndMe()
        {
            enabled = false;
            if (linkedTarget != null && linkedTarget.myHealthUI == this)
            {
                linkedTarget.myHealthUI = null;
            }
            Destroy(gameObject);
        }

        //Weapon
        public virtual void WeaponBar_Add(Item_Held inItem, int inHand)
        {
        }

        public virtual void WeaponBar_Remove(int inHand)
        {
        }

        public virtual UI_Ref_Storage SelectUseable(World_Object inTarget, Sprite inIcon, string inKey)
        {
            return null;
        }

        public virtual void DeselectUseable(World_Object inUseable)
        {
        }

        //SelectorRing
        public virtual void ResetMySelector()
        {

        }
    }
}
