using UnityEngine;
using UnityEngine.UI;

using SubClass;

public class UI_Button : MonoBehaviour { //Component for Assets/Resources/UI/
    public Button button;
    public Audio_Manager.ButtonSounds pressSound; //The sound played when button is pressed
    [FMODUnity.EventRefAttribute]
    public string pressSoundIfNone = ""; //Uses this sound id for presses if the 'pressSound' is not assigned

    /// <summary>
    /// Tracks the frame the button was enabled on; -1 means disabled. A press on that same frame,
    /// or while disabled, plays no sound.
    /// </summary>
    public int enabledFrame = -1; //Used to cancel audio if the panel says it will be used this frame

    void Awake() {
        enabledFrame = Time.frameCount;
        DeselectMe();
    }

    void Start() {
        OnStart();
    }
    protected virtual void OnStart() { }
    void OnEnable() {
        enabledFrame = Time.frameCount;
    }
    void OnDisable() {
        enabledFrame = -1;
    }

    public void PressMe() {
        PressMe(true);
    }
    public void PressMe(bool playAudio) {
        // A ButtonSounds value takes priority; the FMOD event string is used only when pressSound
        // is NONE.
        if(playAudio && enabledFrame != Time.frameCount && enabledFrame > -1) {
            if(pressSound != Audio_Manager.ButtonSounds.NONE) {
                Audio_Manager.PlaySound(pressSound, 1.0f);
            }
            else if(pressSoundIfNone != "") {
				Audio_Manager.PlaySound_Menu(pressSoundIfNone, 1.0f);
            }
        }

        SelectMe();
    }

    public void OnSelectButton() {
    }

    protected virtual void SelectMe() {
        if(button) {
            button.Select();
        }
    }

    public virtual void DeselectMe() {

    }
}
