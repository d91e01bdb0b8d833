/*
 * Shows a hit counter and special-hit flashes for one player's UI panel. The component's enabled
 * flag doubles as "combo on screen", so Update polls the linked character's ComboData only while
 * the counter is shown, and it ends the display when the combo expires. Start puts both animators
 * in their finished state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Combo : MonoBehaviour
{
    public Animator ComboAnim;
    public Animator SpecialAnim;
    public Text hitsText;
    public UI_Game_PlayerStats linkedPlayerUI;

    public void FlashHit(int inTotal, bool inCrit)
    {
        if (!linkedPlayerUI.isActiveAndEnabled)
        {
            return;
        }
        if (inCrit)
        {
            FlashSpecial(CritTypes.Crit);
        }
        // Crits flash even at low counts, but the counter only appears from 3 hits.
        if (inTotal <= 2)
        {
            return;
        }
        hitsText.text = inTotal.ToString();
        // "Start" plays when the counter is hidden; later hits play "Crit" or "Hit".
        ComboAnim.Play((!enabled) ? "Start" : (inCrit) ? "Crit" : "Hit");
        enabled = true;
    }

    public void EndCombo()
    {
        ComboAnim.Play("Done");
        enabled = false;
    }

    public void FlashSpecial(CritTypes inType)
    {
        SpecialAnim.enabled = true;
        SpecialAnim.Play(inType.ToString(), 0, 0);
    }

    public enum CritTypes
    {
        Crit,
        Break,
        Perfect,
        KILL
    }

    private void Start()
    {
        ComboAnim.Play("Done", 0, 1f);
        enabled = false;
        // Jumps the special animator 999 seconds forward so it rests at the end of its state
        // before being disabled.
        SpecialAnim.Update(999);
        SpecialAnim.enabled = false;
    }

    private void Update()
    {
        if (linkedPlayerUI.linkedCharacter.currentCombo.AmObsolete())
        {
            EndCombo();
        }
    }
}
