/*
 * Runs a scripted sequence across rooms. While the camera is in myRoom (the Nowhere phase), it
 * blends world light, fog, ambient colour, skybox rotation, a distortion material and
 * Time.timeScale by the camera's distance to this object. Standing at an entrance tagged "nowhere
 * door" starts a screen fade. Once the player's room differs from currentRoom, leaving myRoom
 * strips and morphs the player into MorphInto, and the new room's serial number picks the
 * Marshmallow phase or the final DocRoom phase. currentRoom records the last room handled, so each
 * room change is processed once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effect_EnvironmentChanger : MonoBehaviour
{
    public Animator WhiteCameraFade;
    
    public Renderer Distort;

    public Animator Corruption;

    public Light WorldLight;
    public Color LightColor;
    Color startColor;
    public float LightIntensity;
    float startIntensity;

    public Color FogColor;
    public Color AmbientColor;

    public FMODUnity.StudioEventEmitter_Belvelia AmbientSFX;

    public Vehicle_Base linkedVehicle;
    public Entrance_Base linkedWizardDoor;

    public Transform obj_Marshmallow;
    public Room_Main myRoom;
    Room_Main currentRoom;
    public StatCard_Character MorphInto;

    public float[] DistChange_MinMax = new float[] { 50f, 600f };
    public float Dist_Slowdown = 150f;

    Vector3 myPos;
    float thisMod, lastMod;
    ChangePhase myPhase;
    bool changingPhase;

    void Start()
    {
        currentRoom = myRoom;
        myPhase = ChangePhase.Nowhere;
        startColor = WorldLight.color;
        startIntensity = WorldLight.intensity;

        // Later _BumpAmt writes go to the material returned here, and the distortion starts at 0.
        Distort.sharedMaterial = Effects_ObjectVisuals.ReturnMaterialCloned(Distort.sharedMaterial);
        Distort.sharedMaterial.SetFloat("_BumpAmt", 0);

        Distort.gameObject.SetActive(true);
        Corruption.gameObject.SetActive(false);

        WhiteCameraFade.gameObject.SetActive(true);
        Distort.gameObject.SetActive(true);
    }

    void Update()
    {
        // While paused nothing changes, including Time.timeScale.
        if (Game_Manager.ReturnPaused())
        {
            return;
        }

        #region Change Phase
        if (Controller_Base.PlayerOne && Controller_Base.PlayerOne.currentEntrance && Controller_Base.PlayerOne.myRoom == myRoom && Controller_Base.PlayerOne.currentEntrance.HasSerialNumber("nowhere door"))
        {
            // The flag lets this block run only on the first frame at the door, so the volume
            // takes a single step; it is cleared when the room change is applied.
            if(changingPhase)
            {
                return;
            }
            changingPhase = true;

            if(AmbientSFX.volumeMult > 0f)
            {
                AmbientSFX.volumeMult = Mathf.MoveTowards(AmbientSFX.volumeMult, 0f, Game_Manager.timeReal * 0.025f);
                AmbientSFX.ApplyVolume();
            }

            // The fade depends on where the door leads: a DocRoom destination uses FadeOut,
            // anything else uses FadeOutNoBlack.
            WhiteCameraFade.SetBool(Controller_Base.PlayerOne.currentEntrance.myLinkedEntrance.myRoom.HasSerialNumber("DocRoom") ? "FadeOut" : "FadeOutNoBlack", true);
            return;
        }

        // Because Start sets currentRoom to myRoom, this stays false until the player first leaves
        // myRoom.
        bool needsPhaseChange = Controller_Base.PlayerOne && Controller_Base.PlayerOne.myRoom != currentRoom;

        if (needsPhaseChange)
        {
            // Only leaving myRoom itself resets the player; later moves between other rooms skip
            // this block.
            if(currentRoom == myRoom)
            {
                Controller_Base.PlayerOne.DropAllHeld(true, false, false, true);
                Controller_Base.PlayerOne.DropCollectible();
                DoT_Manager.ClearAllDOTs(Controller_Base.PlayerOne);
                Controller_Base.PlayerOne.MorphCombatant(Char_Data.CreateCharacter(MorphInto, Squad_Main.CreateSquad(Factions.Player, "NowherePlayerSquad")), false, false, true, false);

                // Restores normal speed, since the Nowhere phase may have slowed time to as little
                // as 0.3.
                Time.timeScale = 1f;

                Controller_Base.PlayerOne.ApplySkin(StatCard_Base.ReturnCardByName<StatCard_Skin>("0_Default"), true);
                Controller_Base.PlayerOne.MakeInvincible();

                AmbientSFX.volumeMult = 0f;
                AmbientSFX.ApplyVolume();
            }

            #region Apply New Phase
            // Recording the room here is what keeps this block to one run per room change.
            currentRoom = Controller_Base.PlayerOne.myRoom;
            changingPhase = false;

            WhiteCameraFade.SetBool("FadeOut", false);
            WhiteCameraFade.SetBool("FadeOutNoBlack", false);

            Wounds_System.FadeBlood(Controller_Base.PlayerOne, 1);

            if (currentRoom.HasSerialNumber("Marshmallow"))
            {
                myPhase = ChangePhase.Marshmallow;

                Pathfind_Main.ClearWaypointsAndTarget(Controller_Base.PlayerOne);
                linkedWizardDoor.GiveCharacterToMe(Controller_Base.PlayerOne);
                Effect_DreamCam.SetAmActive(true);

                Corruption.gameObject.SetActive(true);
                Corruption.SetLayerWeight(1, 1);
            }
            else if (currentRoom.HasSerialNumber("DocRoom"))
            {
                // The extra fade plays only when arriving from a phase other than Nowhere.
                if(myPhase != ChangePhase.Nowhere)
                    WhiteCameraFade.Play("Fade Out NOBLACK");
                
                myPhase = ChangePhase.DocRoom;

                Pathfind_Main.ClearWaypointsAndTarget(Controller_Base.PlayerOne);
                linkedVehicle.GiveCharacterToMe(Controller_Base.PlayerOne);
                Distort.gameObject.SetActive(false);
                Corruption.gameObject.SetActive(false);
                Effect_DreamCam.SetAmActive(false);

                // DocRoom is the last phase; disabling the component and deactivating the object
                // stops all further updates.
                this.enabled = false;
                gameObject.SetActive(false);
            }
            #endregion
        }

        switch (myPhase)
        {
            case ChangePhase.Nowhere:
                thisDist = Vector3.Distance(transform.position, Cam_Main.gameCam.viewPosition);
                // The second range entry acts as a width, not a maximum: with the defaults 50 and
                // 600, a distance of 350 gives 0.5, which after inversion stays 0.5; 50 or closer
                // gives 1 and 650 or farther gives 0.
                thisMod = (thisDist - DistChange_MinMax[0]) / DistChange_MinMax[1];
                // Rounding to steps of 1/5000 lets tiny camera movements leave thisMod equal to
                // lastMod, so the writes below are skipped.
                thisMod = 1f - Mathf.Clamp01(Mathf.Round(thisMod * 5000) / 5000);

                // Without enemies, time runs at 0.3 at 50 units, 0.65 at 125 and full speed from
                // 200 on, since Lerp clamps its factor.
                Time.timeScale = Cam_Main.currentRoom.EnemiesPresent ? 1f : Mathf.Lerp(0.3f, 1f, (thisDist - DistChange_MinMax[0]) / Dist_Slowdown);

                // Time.timeScale is still set every frame above; only the visual writes are
                // skipped.
                if (thisMod == lastMod)
                    break;
                lastMod = thisMod;

                WorldLight.color = Color.Lerp(startColor, LightColor, thisMod);
                WorldLight.intensity = Mathf.Lerp(startIntensity, LightIntensity, thisMod);

                RenderSettings.fogColor = Color.Lerp(myRoom.myFog, FogColor, thisMod);
                RenderSettings.ambientLight = Color.Lerp(myRoom.myAmbientLight, AmbientColor, thisMod);
                // The rotation grows with the cube, so thisMod 0.5 gives 33.75 degrees and 1 gives
                // 270.
                RenderSettings.skybox.SetFloat("_Rotation", 270 * Mathf.Pow(thisMod, 3));

                // Distortion stays at 0 until thisMod passes 0.5, then rises to 10 at thisMod 1.
                Distort.sharedMaterial.SetFloat("_BumpAmt", Mathf.Clamp01(thisMod - 0.5f) * 20);

                break;
            case ChangePhase.Marshmallow:
                thisDist = obj_Marshmallow.position.x - Controller_Base.PlayerOne.Position.x;
                // An x gap of 5 or less gives 1, a gap of 10 gives 0.5, and 15 or more gives 0.
                thisMod = Mathf.Clamp01(1f - ((thisDist - 5) / 10));

                if (thisMod == lastMod)
                    break;
                lastMod = thisMod;

                Distort.sharedMaterial.SetFloat("_BumpAmt", thisMod);
                Corruption.SetLayerWeight(1, thisMod);
                break;
        }
        #endregion
    }

    #region Phase Changing
    public enum ChangePhase
    {
        Nowhere = 0,
        Marshmallow = 20,
        DocRoom = 100
    }
    #endregion

    /// <summary>
    /// Shared by both phases and recomputed each frame before use.
    /// </summary>
    float thisDist;
}
