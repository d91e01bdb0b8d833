/*
 * Acts as a stage marker on the mission map. On Awake it resolves its stage and hides itself if
 * the stage is off, excluded from the demo, or its viewing prerequisites are unbeaten. Otherwise
 * it colours its graphics, outlines, glow quads and ring by progress. Rollover toggles an animator
 * bool, and a click passes the stage to the parent map's PickStage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_MissionMap_Blip : MonoBehaviour
{
    UI_MissionMap MyMap;
    public StatCard_Stage Stage;
    public Animator myAnimator;

    public Text MissionName;
    public MaskableGraphic CompletedText;
    public Image CompletedMadnessIcon;
    public Renderer GlowRing;

    public List<MaskableGraphic> ColorAssets = new List<MaskableGraphic>();
    public List<Shadow> ColorOutlines = new List<Shadow>();
    public List<Renderer> GlowQuads = new List<Renderer>();
    public List<Color> ProgressColors = new List<Color>();
    public List<Material> ProgressGlows = new List<Material>();
    public List<Material> ProgressRings = new List<Material>();

    public bool Debug_IgnorePrereqs = false;

    //-------------------------------------------------------------------------------------------------

    void Awake()
    {
        if (Stage != null) Stage = Stage.OrOverride<StatCard_Stage>();

        // Prerequisites are skipped only when this is a debug build and Debug_IgnorePrereqs is
        // set.
        if (!Stage || !Stage.StageEnabled || (Game_Manager.AmDemoVersion() && !Stage.EnabledInDemo) || (!(Debug.isDebugBuild && Debug_IgnorePrereqs) && !Game_Manager.currentCareer.HaveBeatenStages(Stage.PrerequisitesStages_ToSee)))
        {
            gameObject.SetActive(false);
            return;
        }

        CompletedText.enabled = Game_Manager.currentCareer.HaveBeatenStage(Stage);
        CompletedMadnessIcon.enabled = Game_Manager.currentCareer.HaveBeatenStage(Stage, GameDifficulty.Madness);

        MyMap = GetComponentInParent<UI_MissionMap>();

        MissionName.text = Stage.FullName;

        // Index 1 means beaten, 0 means playable because prerequisites are beaten, and 2 means
        // locked. It indexes all three progress lists, so each needs at least three entries.
        int colorIndex = Game_Manager.currentCareer.HaveBeatenStage(Stage) ? 1 : Game_Manager.currentCareer.HaveBeatenStages(Stage.PrerequisitesStages) ? 0 : 2;

        for (int i = 0; i < ColorAssets.Count; i++)
        {
            float myAlpha = ColorAssets[i].color.a;
            // Assets brighter than mid-grey pull toward white; for example, grayscale 0.8 lerps
            // 0.3 toward white. Darker ones take the plain progress colour because Color.Lerp
            // clamps t, and the asset's alpha is kept.
            float myBrightDif = ColorAssets[i].color.grayscale - 0.5f;

            Color myColor = Color.Lerp(ProgressColors[colorIndex], Color.white, myBrightDif);
            myColor.a = myAlpha;

            ColorAssets[i].color = myColor;
        }

        for (int i = 0; i < ColorOutlines.Count; i++)
        {
            ColorOutlines[i].effectColor = Color.Lerp(ProgressColors[colorIndex], Color.black, 0.65f);
        }

        for (int i = 0; i < GlowQuads.Count; i++)
        {
            GlowQuads[i].sharedMaterial = ProgressGlows[colorIndex];
        }

        GlowRing.sharedMaterial = ProgressRings[colorIndex];

        // locked, don't even show
        if (colorIndex == 2)
        {
            // Disabling first makes the button handlers ignore input until the component is
            // removed.
            enabled = false;
            Destroy(this);
        }
    }

    public void Button_RollOver()
    {
        if (enabled) myAnimator.SetBool("ToggleMe", true);
    }

    public void Button_RollOut()
    {
        if (enabled) myAnimator.SetBool("ToggleMe", false);
    }

    public void Button_OnClick()
    {
        if (enabled) MyMap.PickStage(Stage);
    }

}
