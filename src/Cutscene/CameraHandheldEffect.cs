/*
 * Adds a slow handheld drift to a transform's rotation during a cutscene. Each LateUpdate draws a
 * new random offset around the starting rotation once the smoothed target has nearly caught up,
 * then eases the real rotation toward that target. The component removes itself when it has no
 * parent cutscene or an active animator drives the object, and it only moves while its cutscene is
 * the current one.
 */
using UnityEngine;
namespace Cutscene {
    public class CameraHandheldEffect : MonoBehaviour {
        [Range(0.0f, 1.0f)]
        public float shakeAmount = 0.5f;

        private Cutscene_Instance myCutscene;
        private Combatant_Base myLastSpeakTarget;
        private Quaternion defaultRotation;
        private Transform myTransform;
        private Quaternion currentRotTarget, prevRotTarget;

        private void Start() {
            this.myCutscene = GetComponentInParent<Cutscene_Instance>();
            Animator myAnim = GetComponent<Animator>();

            if (!myCutscene || (myAnim && myAnim.enabled && myAnim.runtimeAnimatorController)) {
                this.enabled = false;
                Destroy(this);
            }
            this.myTransform = this.transform;
            this.defaultRotation = this.prevRotTarget = this.currentRotTarget = myTransform.rotation;
        }

        void LateUpdate() {
            if (myCutscene != Cutscene_Instance.currentCutscene)
                return;

            // Under one degree apart means the smoothed target has reached the last pick, so a
            // fresh one is drawn from randVect(shakeAmount * 4), which is 2 at the default 0.5.
            if (Quaternion.Angle(prevRotTarget, currentRotTarget) < 1) {
                prevRotTarget = currentRotTarget;
                currentRotTarget = defaultRotation * Quaternion.Euler(PriteVan.randVect(shakeAmount * 4));
            }
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, prevRotTarget, shakeAmount * .05f);

            prevRotTarget = Quaternion.Slerp(prevRotTarget, currentRotTarget, shakeAmount * .25f);
        }
    }
}
