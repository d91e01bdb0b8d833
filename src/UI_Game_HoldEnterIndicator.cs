/*
 * Drives one shared hold-to-confirm bar. BeginIndicator loads text, callback and fill time into
 * the static instance and shows it. Update then fills the bar while the skip button is held and
 * drains it when released. When the fill reaches 1, Update runs the callback and ends the bar with
 * a colour flash. EndIndicator ends it without the flash. The Event_Done animation event hides the
 * object only once the component is disabled. Awake must have registered the instance before
 * BeginIndicator is called.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_Game_HoldEnterIndicator : MonoBehaviour
{
    public delegate void IndicatorAction();

    public static UI_Game_HoldEnterIndicator currentIndicator;
    public Animator myAnimator;
    public Image myImage;
    public Text myText;
    bool VanishUnused;
    /// <summary>
    /// Each held frame adds Game_Manager.timeReal divided by this value to the fill, so a larger
    /// value means a slower fill.
    /// </summary>
    protected float fillTime = 90f;
    protected float barFull;
    IndicatorAction myAction;

    void Awake()
    {
        currentIndicator = this;
        gameObject.SetActive(false);
        // The component starts disabled so Update does nothing until BeginIndicator enables it.
        currentIndicator.enabled = false;
    }

    void Update()
    {
        if (Game_Manager.ReturnPaused())
            return;
        if (UI_Keystrokes.ReserveButton_MenuSkip_Hold())
        {
            // Holding either Shift multiplies the step by 5. MoveTowards stops at exactly 1, so
            // the check below is reached.
            myImage.fillAmount = barFull = Mathf.MoveTowards(
                barFull,
                1,
                (Game_Manager.timeReal / fillTime) * (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? 5 : 1)
            );
            myAnimator.SetBool("Holding", true);
            currentIndicator.myAnimator.SetBool("VanishUnused", false);
            if (barFull >= 1)
            {
                myAction();
                // EndMe disables the component, so the callback runs once and is not called again
                // on later frames.
                EndMe(true);
            }
        }
        else if (barFull > 0)
        {
            // The bar drains at a fixed rate of timeReal/10, whatever fillTime was given.
            myImage.fillAmount = barFull = Mathf.MoveTowards(barFull, 0, Game_Manager.timeReal / 10);
            myAnimator.SetBool("Holding", false);
            // The vanish state is only signalled once the bar has fully drained back to 0.
            currentIndicator.myAnimator.SetBool("VanishUnused", VanishUnused && barFull == 0);
        }
    }

    void EndMe(bool flashColor)
    {
        enabled = false;
        currentIndicator.myAnimator.SetBool("DONE", true);
        myAnimator.CrossFade("Done", 0.05f);
        if (flashColor)
        {
            currentIndicator.myAnimator.SetLayerWeight(1, 1);
            myAnimator.Play("Flash", 1);
        }
    }

    public static void BeginIndicator(string inText, float inFillTime, IndicatorAction inAction, bool vanishWhenUnused)
    {
        currentIndicator.myText.text = inText;
        currentIndicator.myAction = inAction;
        currentIndicator.fillTime = inFillTime;
        currentIndicator.barFull = 0;
        currentIndicator.VanishUnused = vanishWhenUnused;
        currentIndicator.enabled = true;
        currentIndicator.gameObject.SetActive(true);
        currentIndicator.myAnimator.SetBool("VanishUnused", vanishWhenUnused);
        currentIndicator.myAnimator.SetBool("DONE", false);
        currentIndicator.myAnimator.SetLayerWeight(1, 0);
        // Updating the Animator by zero time applies the reset parameters and layer weight before
        // the first frame is drawn.
        currentIndicator.myAnimator.Update(0);
        currentIndicator.myImage.fillAmount = 0;
    }

    public static void EndIndicator()
    {
        if (currentIndicator)
            currentIndicator.EndMe(false);
    }

    public void Event_Done()
    {
        // A disabled component means the bar has ended, so the object is hidden; while it is still
        // active the event is ignored.
        if (!enabled)
            gameObject.SetActive(false);
    }
}
