/*
 * Runs a room's scripted lighting and prop sequence from parameterless Event_ methods and two
 * public methods. Start records the scene's current fog, ambient and light colours and makes the
 * serialized colours the targets. Once Event_ColorChange sets changeColors, Update eases all three
 * toward the targets each frame. EndMe swaps the targets back to the recorded colours. Other
 * methods play sounds, activate the boss and cube, and set each chain animator's "Broken" flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Background_GodRoom : MonoBehaviour
{
    public Light worldLight;

    public Color FogColor;
    public Color AmbColor;
    public Color LightCol;

    Color FogColor_Prev;
    Color AmbColor_Prev;
    Color LightCol_Prev;
    Color FogColor_Target;
    Color AmbColor_Target;
    Color LightCol_Target;

    [FMODUnity.EventRef]
    public string ClockSound = "event:/MechanicalFoley/BiggestBen/BiggestBen";
    [FMODUnity.EventRef]
    public string MachineSound = "event:/MechanicalFoley/Giant Purple Laser/Pur Laser MachineryMovement";




    public Automaton_Base LinkedBoss;
    public Animator[] ChainConnectors;
    public Animator SpawnerCube;

    public Animator myAnimator;  
    Room_Main myRoom;
    bool changeColors;

    void Awake()
    {
        // The boss starts inactive so that it only appears when Event_EnableBoss runs.
        LinkedBoss.gameObject.SetActive(false);
    }
    void Start()
    {
        myRoom = GetComponentInParent<Room_Main>();
        FogColor_Prev = RenderSettings.fogColor;
        AmbColor_Prev = RenderSettings.ambientLight;
        LightCol_Prev = worldLight.color;
        FogColor_Target = FogColor;
        AmbColor_Target = AmbColor;
        LightCol_Target = LightCol;

        UI_Game.LockHud(true);

    }

    // Update is called once per frame
    void Update()
    {
        if (changeColors)
        {
            // Each frame closes 0.5% of the remaining gap at timeScale 1. The easing depends on
            // frame rate, and it stops while timeScale is 0.
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, FogColor_Target, 0.005f * Time.timeScale);
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, AmbColor_Target, 0.005f * Time.timeScale);
            worldLight.color = Color.Lerp(worldLight.color, LightCol_Target, 0.005f * Time.timeScale);
            // The fade ends only when fog and ambient reach the serialized colours, not the
            // current targets.
            if (RenderSettings.fogColor == FogColor && RenderSettings.ambientLight == AmbColor)
            {
                changeColors = false;
            }
        }

    }

    public void Event_ClockSound()
    {
        Audio_Manager.PlaySound(ClockSound, 1.5f);
    }

    public void Event_MachineSound()
    {
        Audio_Manager.PlaySound(MachineSound, 0.6f);
    }

    void Event_ColorChange()
    {
        changeColors = true;
    }
    void Event_DropCube()
    {
        SpawnerCube.gameObject.SetActive(true);
    }
    void Event_EnableBoss()
    {
        LinkedBoss.gameObject.SetActive(true);
    }
    void Event_JostlePhysObjects()
    {

    } 
    void Event_EnableChain(int i)
    {
        // The index must be within ChainConnectors. False restores the chain, and DisableChain
        // sets it to true.
        ChainConnectors[i].SetBool("Broken", false);
    }
    public void DisableChain(int i)
    {
        ChainConnectors[i].SetBool("Broken", true);
    }  
    public void EndMe()
    {
        myAnimator.Play("Done");
        // Only the targets change here. Colours move back only while changeColors is still true.
        FogColor_Target = FogColor_Prev;
        AmbColor_Target = AmbColor_Prev;
        LightCol_Target = LightCol_Prev;
    }


}
