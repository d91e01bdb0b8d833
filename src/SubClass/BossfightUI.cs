/*
 * A boss health panel built on CharUI that keeps at most one boss panel shown at a time through
 * the static currentVisible. ShowMe hides the previous panel before taking its place, HideMe
 * clears the static only when it points at itself, and removal goes through UI_Game.
 */
using UnityEngine;

namespace SubClass
{
    public class BossfightUI : CharUI
    {
        public static BossfightUI currentVisible;

        public override bool AmBoss()
        {
            return true;
        }

        /// <summary>
        /// A hit on a hidden boss panel is dropped unless a player attacker is present, in which
        /// case this panel replaces the visible one before flashing.
        /// </summary>
        public override void FlashHit(float inDmg, Target_Object inAttacker)
        {
            if (this != currentVisible)
            {
                if (inAttacker && inAttacker.amPlayer)
                {
                    ShowMe(false);
                }
                else
                {
                    return;
                }
            }
            base.FlashHit(inDmg);
        }

        public void HideMe()
        {
            if (currentVisible == this)
            {
                currentVisible = null;
            }
            gameObject.SetActive(false);
        }

        public void ShowMe(bool resetCorpus)
        {
            if (currentVisible)
            {
                currentVisible.HideMe();
            }
            currentVisible = this;
            gameObject.SetActive(true);
            if (resetCorpus)
            {
                SetCorpus();
            }
        }

        public override void EndMe()
        {
            UI_Game.currentUI_Game.DetachBossfightUI(this);
            base.EndMe();
        }

        /// <summary>
        /// Refuses removal unless UI_Game.ReturnBossesAreDead is true; then every boss is cleared
        /// together rather than this one alone.
        /// </summary>
        public override bool CheckAndRemoveCharacterIfValid()
        {
            if (UI_Game.ReturnBossesAreDead() == false)
            {
                return false;
            }
            UI_Game.ClearAllBosses();
            return true;
        }
    }
}
