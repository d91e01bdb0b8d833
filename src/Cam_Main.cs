/*
 * Moves the one gameplay camera each LateUpdate. ManageCameraPosition builds a goal pose from the
 * focal characters, the mouse offset, the room borders and the zoom. CheckCameraAreas,
 * CheckHandheldAndShakey and CheckCutsceneCameras then adjust that pose, and CommitCameraPosition
 * eases the transform toward it and adds shake. The steps share finalPosition and finalRotation,
 * so their order in RunUpdate matters. Static members hold the active instance, the current room,
 * the layer masks and the focal targets that other code reads. The class also supplies mouse
 * aiming against the floor, on-screen tests, depth-of-field focus, fog copying and toggles for the
 * post effects.
 */
using UnityEngine;
using System.Collections.Generic;
using Cutscene;
using System.Linq;
using UnityStandardAssets.ImageEffects;

public class Cam_Main : MonoBehaviour {

    /// <summary>
    /// The active instance. Awake destroys the GameObject of any earlier instance and replaces it,
    /// and most static methods here dereference it directly.
    /// </summary>
    public static Cam_Main gameCam;
    public Camera myCamera;
    public Camera myUICam;
    /// <summary>
    /// Written by CommitCameraPosition after shake is added, so it is the position actually
    /// rendered.
    /// </summary>
    public static Vector3 gameCamPosition;

    public Transform myTransform;
    /// <summary>
    /// Cleared in Awake and set by SetCurrentRoom. While it is null there is no border clamping and
    /// camera areas are skipped.
    /// </summary>
    public static Room_Main currentRoom;

    public bool gameReady;

    /// <summary>
    /// Holds layer indices, not mask bits. It is filled in SetLayerMask.
    /// </summary>
    public static System.Collections.Generic.List<int> walkableSurfacesList;

    public static bool UseBloomEffects = true;
    public static bool UseGrainEffects = true;

    /// <summary>
    /// Every mask starts at -1 (all layers) until SetLayerMask builds it. SetLayerMask treats
    /// bulletPathLayer == -1 as "not built yet".
    /// </summary>
    public static LayerMask doorWallLayers = -1;
    public static LayerMask bulletPathLayer = -1;
    public static LayerMask playerAimLayer = -1;
    public static LayerMask blockGunInWall = -1;
    public static LayerMask sightBlockLayer = -1;

    /// <summary>
    /// Per-axis factors for how far the view follows the focal point away from startCamTarget. They
    /// are copied from the room in ResetCameraPosition. For example, x = 0.5 with the character 4
    /// units right of the target moves the view 2 units right.
    /// </summary>
    Vector3 leewayPosition = new Vector3(1f, 1, 0);
    Vector3 leewayLookAt = new Vector3(1f, 1, 0);
    Vector2 leewayMouse = new Vector3(1f, 1);

    /// <summary>
    /// Handheld sway state. The goal is a random direction, the target walks toward the goal, and
    /// the current direction chases the target through a velocity.
    /// </summary>
    Vector3 handheldGoal = Vector3.forward;
    Vector3 handheldTarget = Vector3.forward;
    Vector3 handheldCurrent = Vector3.forward;
    Vector3 handheldVel = Vector3.zero;

    /// <summary>
    /// zoomGoal runs from 0 to 1 and zoomCurrent eases toward it. At 1 the camera sits
    /// zoomMinDistance from the view point.
    /// </summary>
    float zoomGoal = 1f;
    float zoomTimer = 9999f;
    float zoomSpeed = 1f;
    readonly float zoomMinDistance = 15f;

    /// <summary>
    /// Remaining shake strength. It drops every unpaused frame, and a value of zero or less means
    /// no shake.
    /// </summary>
    float shakeMe = -1f;
    Vector3 thisShake = Vector3.zero;
    /// <summary>
    /// Per-frame easing fraction, scaled by timeScaled. It is 0.3 while a cutscene is registered
    /// and 0.1 otherwise.
    /// </summary>
    protected float lerpAmount = 0.1f;

    public List<Combatant_Base> FocalCharacters = new List<Combatant_Base>();

    /// <summary>
    /// The -9999 sentinel means unset. When x is above it, ReturnFocalCharacterPosition returns
    /// this value if there is no global focal character.
    /// </summary>
    Vector3 lastViewPos = Vector3.one * -9999f;

    [HideInInspector]
    public Vector3 viewPosition,
        viewLookAt;
    /// <summary>
    /// Distance from the view point to the camera, floored at 1 so the mouse factor cannot blow up.
    /// </summary>
    protected float viewDistMod;

    /// <summary>
    /// Snapshot of the room's start camera and camera target, taken in ResetCameraPosition.
    /// startOffset is target minus camera, so the unzoomed camera sits at viewPosition -
    /// startOffset.
    /// </summary>
    Vector3
        startPosition,
        startCamTarget,
        startOffset,
        startForward;
    float startOffset_Magnitude;
    /// <summary>
    /// When true, the next CommitCameraPosition jumps straight to the goal pose (lerp factor 1) and
    /// then clears the flag.
    /// </summary>
    bool autoSnapPosition;

    /// <summary>
    /// Goal pose for this frame. ManageCameraPosition writes it, and the later steps of RunUpdate
    /// refine it.
    /// </summary>
    Vector3
        finalPosition;
    Quaternion
        finalRotation;

    public RaycastHit aimHitTest;
    public bool aimHitConnected, aimingAtValidFloor;

    /// <summary>
    /// Listener point returned by GetCameraEars. It is the view position unless a camera area
    /// replaces it.
    /// </summary>
    Vector3 camEars;

    /// <summary>
    /// Horizontal forward and right vectors of the camera, recomputed by UpdateFloorPlane. They
    /// drive the mouse offset and the fallback aim.
    /// </summary>
    public Vector3 myFloorPlaneForward;
    public Vector3 myFloorPlaneRight;

    public DepthOfField myDepthofFieldEffect;
    public GlobalFog myGlobalFog;
    /// <summary>
    /// fov_Default is stored in Awake. fov_CurrentRoom comes from the room's start camera, and
    /// FoV_Adjust never goes above maxFoV.
    /// </summary>
    protected float fov_Default = 33f;
    protected float fov_CurrentRoom = 33f;
    const float maxFoV = 40f;

    /// <summary>
    /// The current clamp rectangle. The SetBorder methods can only tighten it, and ResetViewBorders
    /// eases it back toward the room's values.
    /// </summary>
    float borderX_Min, borderX_Max, borderZ_Min, borderZ_Max;
    float handheldMod, handheldSpeed;
    /// <summary>
    /// Copied from the room. Only values above 0 turn on handheld sway.
    /// </summary>
    float roomHandCamAmount;
    float zoomCurrent;
    Vector3 thisZoom;
    bool zoomOn;

    [HideInInspector]
    public Cutscene_Instance RegisteredCutscene;
    /// <summary>
    /// Eased position before shake. Using it as the base of the next lerp stops shake from building
    /// up, and it is also the origin of mouse rays so shake does not move the aim.
    /// </summary>
    Vector3 myPosition_FinalBeforeShake;

    Ray reticleLine;
    Plane floorPlane;
    float thisDistanceValue;

    #region Static
    public static bool IsCurrentRoom(Room_Main inRoom)
    {
        return inRoom == currentRoom;
    }
    #endregion

    #region Global References

    public Vector3 GetFinalPosition()
    {
        return finalPosition;
    }

    public Vector3 GetCameraEars()
    {
        return camEars;
    }

    #endregion

    ////Static setup adjustments
    public static void SetLayerMask()
    {
        // After the first build bulletPathLayer is no longer -1, so later calls return at once.
        if (bulletPathLayer != -1)
            return;

        // Each mask ORs together a 1 << index bit for every named layer.
        bulletPathLayer =
            (1 << LayerMask.NameToLayer("Terrain")) |
            (1 << LayerMask.NameToLayer("TerrainInvis")) |
            (1 << LayerMask.NameToLayer("TerrainObstacle")) |
            (1 << LayerMask.NameToLayer("CharacterHits")) |
            (1 << LayerMask.NameToLayer("Obstacle")) |
            (1 << LayerMask.NameToLayer("BulletBlock"));

        playerAimLayer =
            (1 << LayerMask.NameToLayer("Terrain")) |
            (1 << LayerMask.NameToLayer("BlockAim"));

        blockGunInWall =
            (1 << LayerMask.NameToLayer("Terrain")) |
            (1 << LayerMask.NameToLayer("TerrainInvis")) |
            (1 << LayerMask.NameToLayer("TerrainObstacle")) |
            (1 << LayerMask.NameToLayer("Obstacle")) |
            (1 << LayerMask.NameToLayer("Default"));

        sightBlockLayer =
            (1 << LayerMask.NameToLayer("Terrain")) |
            (1 << LayerMask.NameToLayer("TerrainInvis")) |
            (1 << LayerMask.NameToLayer("TerrainObstacle")) |
            (1 << LayerMask.NameToLayer("HazardTrigger")) |
            (1 << LayerMask.NameToLayer("SightBlock")) |
            (1 << LayerMask.NameToLayer("Default"));

        doorWallLayers =
            (1 << LayerMask.NameToLayer("Terrain")) |
            (1 << LayerMask.NameToLayer("TerrainInvis"));

        walkableSurfacesList = new System.Collections.Generic.List<int>(new int[] {
            LayerMask.NameToLayer("Terrain"),
            LayerMask.NameToLayer("Obstacle"),
            LayerMask.NameToLayer("Default"),
            LayerMask.NameToLayer("TerrainInvis"),
            LayerMask.NameToLayer("TerrainObstacle"),
            LayerMask.NameToLayer("Interactive"),
            LayerMask.NameToLayer("Fence")});
    }

    public void SetEditorGUICam(bool camEnabled)
    {
        // The UI camera stays enabled either way. The flag only chooses between rendering the GUI
        // layer and rendering nothing (mask 0).
        myUICam.enabled = true;
        myUICam.cullingMask = camEnabled ? (1 << LayerMask.NameToLayer("GUI")) : 0;
    }

    private void Awake()
    {
        // Only the newest camera survives; the older one's whole GameObject is destroyed.
        if (gameCam)
        {
            Destroy(gameCam.gameObject);
        }

        gameCam = this;

        // A new camera starts without a room until SetCurrentRoom is called.
        if (currentRoom)
            currentRoom = null;

        if (myUICam)
        {
            myUICam.gameObject.AddComponent<FogDisabler>();
            SetEditorGUICam(true);
        }

        // gameCam is already this instance, so the stored effect preferences reach this camera's
        // components.
        ApplyBloomEffect(UseBloomEffects);
        ApplyGrainEffect(UseGrainEffects);
        myTransform = transform;
        FoV_StoreDefault();
        // Seeds the pre-shake position so the first lerp starts from where the transform already
        // is.
        myPosition_FinalBeforeShake = myTransform.position;
    }

    public static bool UseFog = true;

    void Start()
    {
        // Disabling the component in menu scenes stops LateUpdate, and with it all camera
        // movement.
        if (Game_Manager.currentManager.sceneIsMenu)
            enabled = false;
    }

    void FixedUpdate()
    {
    }

    void Update()
    {

    }

    void LateUpdate()
    {
        // Runs in LateUpdate, after Unity's Update calls of the frame, so character positions are
        // current.
        RunUpdate();
    }

    void RunUpdate()
    {
        // Order is required: the base pose first, then camera areas, sway and cutscene overrides,
        // then commit. FoV and sound come after, from the committed transform.
        ManageCameraPosition();
        CheckCameraAreas();
        CheckHandheldAndShakey();
        CheckCutsceneCameras();
        CommitCameraPosition();

        FoV_Adjust();
        Game_Manager.ManageSoundSource();
    }

    /// <summary>
    /// Only tightens the border. Max keeps the larger minimum, so with a minimum of -10 a call with
    /// -5 sets -5 and a call with -12 leaves -10. The other parameter is ignored, so callers can
    /// pass both coordinates.
    /// </summary>
    public void SetBorderX_Min(float inMinX, float unused)
    {
        borderX_Min = Mathf.Max(inMinX, borderX_Min);
    }

    public void SetBorderX_Max(float inMaxX, float unused)
    {
        borderX_Max = Mathf.Min(inMaxX, borderX_Max);
    }

    public void SetBorderZ_Min(float unused, float inMinZ)
    {
        borderZ_Min = Mathf.Max(inMinZ, borderZ_Min);
    }

    public void SetBorderZ_Max(float unused, float inMaxZ)
    {
        borderZ_Max = Mathf.Min(inMaxZ, borderZ_Max);
    }

    /// <summary>
    /// inLerp is the fraction moved toward the room's borders. SetCurrentRoom passes 999, and
    /// Mathf.Lerp clamps that to 1, so the borders jump. Per frame it is 0.01 * timeScaled.
    /// </summary>
    void ResetViewBorders(float inLerp)
    {
        borderX_Min = Mathf.Lerp(borderX_Min, currentRoom.borderX_Positions[0], inLerp);
        borderX_Max = Mathf.Lerp(borderX_Max, currentRoom.borderX_Positions[1], inLerp);
        borderZ_Min = Mathf.Lerp(borderZ_Min, currentRoom.borderZ_Positions[0], inLerp);
        borderZ_Max = Mathf.Lerp(borderZ_Max, currentRoom.borderZ_Positions[1], inLerp);
    }

    /// <summary>
    /// Compares inDir with +x when the room's max x is above its min, with -x when reversed, and
    /// gives 0 when they are equal (the zero vector normalizes to zero).
    /// </summary>
    public static float ReturnDot_Right(Vector2 inDir, Room_Main inRoom)
    {
        return Vector2.Dot(inDir,
            (Vector2.right * ((inRoom.borderX_Positions[1] - inRoom.borderX_Positions[0]))).normalized);
    }

    public static float ReturnDot_Forward(Vector2 inDir, Room_Main inRoom)
    {
        return Vector2.Dot(inDir,
            (Vector2.up * ((inRoom.borderZ_Positions[1] - inRoom.borderZ_Positions[0]))).normalized);
    }

    void ManageCameraPosition()
    {
        //Handle leeway
        float
            zoomTarget = 0f;
        // Eases toward zoomGoal while zoom is on and toward 0 otherwise, at 0.025 * timeScaled *
        // zoomSpeed per frame.
        zoomCurrent = Mathf.Lerp(zoomCurrent,
            zoomOn ? zoomGoal : zoomTarget, 0.025f * Game_Manager.timeScaled * zoomSpeed);
        // Zooming weakens leeway and border clamping. zoomCurrent 0.5 gives 0.6, and full zoom
        // gives 0.2.
        float
            leewaySamp = zoomOn ? 1f - zoomCurrent / 1.25f : 1f;

        // CancelZoom sets zoomGoal to 0 and a fast speed. Once zoomCurrent has settled within 0.01
        // of the goal, the speed drops back to 0.3.
        if (!zoomOn && zoomCurrent > zoomGoal - 0.01f && zoomCurrent < zoomGoal + 0.01f)
            gameCam.zoomSpeed = 0.3f;

        viewPosition = viewLookAt = ReturnFocalCharacterPosition(false);
        // Blends from 1 (follow fully) to the room leeway. With leewaySamp 1 the room values apply
        // unchanged.
        Vector3
            leewayPositionRelevant = Vector3.Lerp(Vector3.one, leewayPosition, leewaySamp),
            leewayLookRelevant = Vector3.Lerp(Vector3.one, leewayLookAt, leewaySamp);

        // Scales the distance from startCamTarget on each axis, leaving the target itself fixed.
        viewPosition.x = startCamTarget.x + (viewPosition.x - startCamTarget.x) * leewayPositionRelevant.x;
        viewPosition.y = startCamTarget.y + (viewPosition.y - startCamTarget.y) * leewayPositionRelevant.y;
        viewPosition.z = startCamTarget.z + (viewPosition.z - startCamTarget.z) * leewayPositionRelevant.z;

        viewLookAt.x = startCamTarget.x + (viewLookAt.x - startCamTarget.x) * leewayLookRelevant.x;
        viewLookAt.y = startCamTarget.y + (viewLookAt.y - startCamTarget.y) * leewayLookRelevant.y;
        viewLookAt.z = startCamTarget.z + (viewLookAt.z - startCamTarget.z) * leewayLookRelevant.z;

        if (Controller_Base.PlayerOne != null)
        {
            Vector3
                //Handle mouse
                mouseOffset = new Vector2();
            // Clamps the mouse to the middle 60% of the screen, then measures from the center. At
            // width 1920 that is 384..1536 minus 960, so -576..576, and after the 0.01 scale
            // -5.76..5.76.
            mouseOffset.x = Mathf.Clamp(Keystroke_Manager.MousePosition_X_Clamped, Screen.width * 0.2f, Screen.width * 0.8f) - Screen.width / 2;
            mouseOffset.y = Mathf.Clamp(Keystroke_Manager.MousePosition_Y_Clamped, Screen.height * 0.2f, Screen.height * 0.8f) - Screen.height / 2;
            mouseOffset.x = Mathf.Min(mouseOffset.x, Screen.width / 2);
            mouseOffset.x = Mathf.Max(mouseOffset.x, -Screen.width / 2);
            mouseOffset.x *= 0.01f;
            mouseOffset.y *= 0.01f;
            // The mouse reach halves at full zoom.
            mouseOffset /= (1f + zoomCurrent);

            // The factor falls with the square of distance times aspect. At distance 20 and aspect
            // 16/9 it is 600 / 35.6² ≈ 0.47.
            viewDistMod = Mathf.Max(1f, Vector3.Distance(viewPosition, myTransform.position));
            float
                leewayModMouse = 600f / Mathf.Pow(viewDistMod * myCamera.aspect, 2f);
            // The same shift goes to both the view point and the look point, so the camera slides
            // sideways instead of turning.
            viewLookAt += myFloorPlaneForward * mouseOffset.y * leewayModMouse * leewayMouse.y;
            viewPosition += myFloorPlaneForward * mouseOffset.y * leewayModMouse * leewayMouse.y;
            viewLookAt += myFloorPlaneRight * mouseOffset.x * leewayModMouse * leewayMouse.x;
            viewPosition += myFloorPlaneRight * mouseOffset.x * leewayModMouse * leewayMouse.x;
        }

        //Borders of the room
        if (currentRoom)
        {
            // Margin scaled by camera distance and FoV. Offset length 30 at FoV 33 gives 30 *
            // 0.165 = 4.95.
            float
                falloff = startOffset.magnitude * (myCamera.fieldOfView * 0.005f);
            // Used as a lerp t, which Mathf.Lerp clamps to 0..1. Rooms 7 units wide or less get no
            // cut, 17 or wider get the full cut, and width 12 gives 0.5.
            float
                falloff_effect = (borderX_Max - borderX_Min - 7f) * 0.1f;
            // On a wide screen the X cut is positive and narrows the x range, while 1/aspect - 1
            // is negative and widens the z range. With falloff 4.95, aspect 1.78 and t 1, X cut ≈
            // 3.86 and Z cut ≈ -2.17.
            float
                cutFalloffX = falloff * Mathf.Lerp(0f, myCamera.aspect - 1f, falloff_effect),
                cutFalloffZ = falloff * Mathf.Lerp(0f, (1f / myCamera.aspect) - 1f, falloff_effect);

            // Only x and z are clamped, so y is zeroed.
            Vector3
                leewayPositionMod = new Vector3(Mathf.Abs(leewayPositionRelevant.x), 0f, Mathf.Abs(leewayPositionRelevant.z)),
                leewayLookAtMod = new Vector3(Mathf.Abs(leewayLookRelevant.x), 0f, Mathf.Abs(leewayLookRelevant.z));

            // Shrinks the borders by the cut, then scales them about startCamTarget by the same
            // leeway used on viewPosition, so the clamp and the view point share one space.
            Vector2 viewPosition_X = new Vector2(startCamTarget.x + (borderX_Min + cutFalloffX - gameCam.startCamTarget.x) * leewayPositionMod.x, startCamTarget.x + (borderX_Max - cutFalloffX - gameCam.startCamTarget.x) * leewayPositionMod.x);
            Vector2 viewPosition_Z = new Vector2(startCamTarget.z + (borderZ_Min + cutFalloffZ - gameCam.startCamTarget.z) * leewayPositionMod.z, startCamTarget.z + (borderZ_Max - cutFalloffZ - gameCam.startCamTarget.z) * leewayPositionMod.z);
            // Blends between the unclamped and clamped values by leewaySamp, so zooming lets the
            // view go past the borders.
            viewPosition.x = Mathf.Lerp(viewPosition.x, Mathf.Clamp(viewPosition.x, viewPosition_X.x, viewPosition_X.y), leewaySamp);
            viewPosition.z = Mathf.Lerp(viewPosition.z, Mathf.Clamp(viewPosition.z, viewPosition_Z.x, viewPosition_Z.y), leewaySamp);
            Vector2 viewLook_X = new Vector2(startCamTarget.x + (borderX_Min + cutFalloffX - gameCam.startCamTarget.x) * leewayLookAtMod.x, startCamTarget.x + (borderX_Max - cutFalloffX - gameCam.startCamTarget.x) * leewayLookAtMod.x);
            Vector2 viewLook_Z = new Vector2(startCamTarget.z + (borderZ_Min + cutFalloffZ - gameCam.startCamTarget.z) * leewayLookAtMod.z, startCamTarget.z + (borderZ_Max - cutFalloffZ - gameCam.startCamTarget.z) * leewayLookAtMod.z);
            viewLookAt.x = Mathf.Lerp(viewLookAt.x, Mathf.Clamp(viewLookAt.x, viewLook_X.x, viewLook_X.y), leewaySamp);
            viewLookAt.z = Mathf.Lerp(viewLookAt.z, Mathf.Clamp(viewLookAt.z, viewLook_Z.x, viewLook_Z.y), leewaySamp);
            // Eases the borders back toward the room values, so narrowing from the SetBorder
            // methods fades unless it is applied again.
            ResetViewBorders(0.01f * Game_Manager.timeScaled);
        }

        // Set before the camera areas run; CheckCameraAreas may replace it.
        camEars = viewPosition;

        // At zoom 0 the camera keeps the room offset. At 1 it sits 15 units from the view point in
        // the same direction. With offset length 30, zoom 0.5 gives 22.5.
        finalPosition = Vector3.Lerp(
            viewPosition - startOffset,
            viewPosition - startOffset.normalized * zoomMinDistance, zoomCurrent);

        // LookRotation of a zero vector is invalid, so the current rotation is kept.
        if (viewLookAt - finalPosition == Vector3.zero)
        {
            finalRotation = myTransform.rotation;
            return;
        }

        finalRotation =
            Quaternion.LookRotation(viewLookAt - finalPosition, Vector3.up);
        // Adds back the angle between the room camera's forward and its line to the target, so an
        // off-center start framing is kept. As zoomCurrent reaches 1 the lerp equals startForward
        // and the correction becomes identity.
        finalRotation = finalRotation *
            Quaternion.FromToRotation
            (Vector3.Lerp(startOffset.normalized, startForward, zoomCurrent), startForward);
    }

    public void CheckCameraAreas()
    {
        if (!currentRoom || currentRoom.myCameraAreas.Count == 0)
        {
            return;
        }

        // Uses player one's point only, lifted 0.1 units before the zone tests.
        Vector3 playerTargetPos = ReturnFocalCharacterPosition(true);
        playerTargetPos += Vector3.up * 0.1f;

        // Areas run in list order, and each one that influences the camera gets the pose the
        // previous ones produced.
        for (int i = 0; i < currentRoom.myCameraAreas.Count; i++)
        {
            if (currentRoom.myCameraAreas[i])
            {
                if (currentRoom.myCameraAreas[i].ReturnPointInMyZone(playerTargetPos))
                {
                    // Areas flagged IgnoreWhenMultiplayer are not claimed while more than one
                    // focal character exists.
                    if (!(currentRoom.myCameraAreas[i].IgnoreWhenMultiplayer && FocalCharacters.Count > 1))
                        currentRoom.myCameraAreas[i].ClaimMe();
                }

                // Influence is tested separately from the zone test, so an area that does not
                // contain the point can still change the pose.
                if (currentRoom.myCameraAreas[i].ReturnCanInfluenceCamera(false))
                {
                    currentRoom.myCameraAreas[i].CalculateTransition();
                    finalPosition = currentRoom.myCameraAreas[i].ReturnPosition(playerTargetPos, finalPosition);
                    finalRotation = currentRoom.myCameraAreas[i].ReturnRotation(playerTargetPos, finalRotation);

                    Vector3
                        camForward = finalRotation * Vector3.forward;

                    try
                    {
                        // Reapplies zoom relative to the player along the area's own forward,
                        // because the area may have replaced the zoomed position.
                        finalPosition = Vector3.Lerp(finalPosition, playerTargetPos - camForward * zoomMinDistance, zoomCurrent);
                    }
                    catch { }

                    // Requests a snap on every frame this area influences while the flag is set.
                    if (currentRoom.myCameraAreas[i].SnapCamOnEnter)
                        ForceSnap();

                    camEars = currentRoom.myCameraAreas[i].ReturnCameraEars(finalPosition, camEars);
                }
            }
        }
    }

    public void SnapCameraAreasOnEnterRoom()
    {
        if (!currentRoom || currentRoom.myCameraAreas.Count == 0)
        {
            return;
        }


        Vector3 playerTargetPos = ReturnFocalCharacterPosition(true);
        playerTargetPos += Vector3.up * 0.1f;

        // Keeps the first area with the strictly highest priority among qualifying ones. With
        // priorities 2, 5 and 5 all qualifying, index 1 wins.
        float bestPriority = -1f;
        int bestInt = -1;

        for (int i = 0; i < currentRoom.myCameraAreas.Count; i++)
        {
            if (currentRoom.myCameraAreas[i])
            {
                // Every area's snap state is undone before the priority check, so areas that lose
                // or are skipped are reset too.
                currentRoom.myCameraAreas[i].UndoSnapTransition();
                if (currentRoom.myCameraAreas[i].Priority <= bestPriority)
                    continue;

                if (!currentRoom.myCameraAreas[i].SnapCamOnStartIn
                    || !currentRoom.myCameraAreas[i].ReturnCanInfluenceCamera(true)
                    || !currentRoom.myCameraAreas[i].ReturnPointInMyZone(playerTargetPos))
                    continue;


                bestPriority = currentRoom.myCameraAreas[i].Priority;
                bestInt = i;

            }
        }

        // Snaps at most one area, and none if nothing qualified.
        if (bestInt > -1)
        {
            currentRoom.myCameraAreas[bestInt].SnapTransition();
        }
    }

    public void SetRoomCameraEffects(Room_Main inRoom)
    {
        // Fog settings come from the GlobalFog on the room's start camera.
        GlobalFog
            nextFog = inRoom.startCamera.GetComponent<GlobalFog>();

        // Fog stays on only if global fog is on and the room has an enabled fog component.
        // Settings are copied only in that case.
        myGlobalFog.enabled = RenderSettings.fog && nextFog && nextFog.enabled;
        if (myGlobalFog.enabled)
        {
            myGlobalFog.distanceFog = nextFog.distanceFog;
            myGlobalFog.excludeFarPixels = nextFog.excludeFarPixels;
            myGlobalFog.useRadialDistance = nextFog.useRadialDistance;
            myGlobalFog.heightFog = nextFog.heightFog;
            myGlobalFog.height = nextFog.height;
            myGlobalFog.heightDensity = nextFog.heightDensity;
            myGlobalFog.startDistance = nextFog.startDistance;
        }
    }

    public static void ToggleFog(bool fogOn)
    {
        // Keeps the static preference and RenderSettings.fog in step.
        RenderSettings.fog = (UseFog = fogOn);
    }

    void ResetCamStuff()
    {
        // Stops shake, recenters handheld sway and cancels zoom, so a reset starts with no
        // leftover motion.
        shakeMe = 0;

        thisShake = Vector3.zero;
        handheldGoal = Vector3.forward;
        handheldTarget = Vector3.forward;
        handheldCurrent = Vector3.forward;
        handheldVel = Vector3.zero;

        CancelZoom();
    }

    public void CheckHandheldAndShakey()
    {

        // While paused the pose gets no sway and shake does not decay.
        if (Game_Manager.ReturnPaused())
            return;

        if (roomHandCamAmount > 0)
        {
            // A new random goal is chosen only when the target has reached the current one. Amount
            // 20 moves the goal 0.1 of the way toward a random unit vector, handheldMod =
            // (20/1.5)² ≈ 177.8, and speed ≈ 0.0178 per frame at timeScaled 1.
            if (handheldTarget == handheldGoal)
            {
                handheldGoal = Vector3.LerpUnclamped(Vector3.forward, PriteVan.randVect().normalized, roomHandCamAmount / 200f);
                handheldMod = Mathf.Pow(roomHandCamAmount / 1.5f, 2);
            }

            handheldSpeed = handheldMod * Game_Manager.timeScaled / 10000f;
            handheldTarget = Vector3.MoveTowards(handheldTarget, handheldGoal, handheldSpeed);
            // The velocity eases toward the direction of the target with length amount/150.
            // Following through a velocity gives a drifting, overshooting sway.
            handheldVel = Vector3.MoveTowards(handheldVel, (handheldTarget - handheldCurrent).normalized * roomHandCamAmount / 150f, handheldSpeed / 100);
            handheldCurrent += handheldVel * Game_Manager.timeScaled;

            // Applied after the base pose and the camera areas, so sway stacks on top of them.
            finalRotation *= Quaternion.FromToRotation(Vector3.forward, handheldCurrent);
        }

        if (shakeMe <= 0 || Game_Manager.ReturnPaused()) {
            thisShake = Vector3.zero;
            return;
        }

        // A random direction in the camera's screen plane, sized by min(shakeMe, 25) / 40 * 0.5.
        // shakeMe 10 gives 0.125 units. Decay is at least 0.2 per frame.
        thisShake = PriteVan.randVect();
        thisShake.z = 0;
        thisShake = myTransform.TransformDirection(thisShake.normalized) * Mathf.Min(shakeMe, MaxCamShake) / 40f * shakeMult;
        shakeMe -= Mathf.Max(0.2f, Game_Manager.timeScaled);
    }

    /// <summary>
    /// The last registration wins, and the camera eases faster while a cutscene is registered.
    /// </summary>
    public static void RegisterCutscene(Cutscene_Instance inCutscene)
    {
        if (!gameCam)
            return;
        gameCam.RegisteredCutscene = inCutscene;
        gameCam.lerpAmount = 0.3f;

    }
    /// <summary>
    /// Ignored unless the given cutscene is the registered one, so a stale cutscene cannot clear a
    /// newer one.
    /// </summary>
    public static void UnregisterCutscene(Cutscene_Instance inCutscene)
    {
        if (!gameCam || gameCam.RegisteredCutscene != inCutscene)
            return;
        gameCam.RegisteredCutscene = null;
        gameCam.lerpAmount = 0.1f;
    }


    public void CheckCutsceneCameras()
    {
        // The cutscene only controls the camera while its room is the current room, and it
        // receives the pose built so far.
        if (RegisteredCutscene && RegisteredCutscene.myRoom == currentRoom)
            RegisteredCutscene.SetGameCamPosition(finalPosition, finalRotation, out finalPosition, out finalRotation);
    }

    public void CommitCameraPosition()
    {
        // Eases from the pre-shake position, not the shaken transform, so shake offsets do not
        // accumulate.
        myTransform.position = Vector3.Lerp(
            myPosition_FinalBeforeShake, finalPosition,

            autoSnapPosition ? 1f : lerpAmount * Game_Manager.timeScaled);

        myTransform.rotation =
            Quaternion.Lerp(myTransform.rotation,
            finalRotation,

            autoSnapPosition ? 1f : lerpAmount * Game_Manager.timeScaled);

        myPosition_FinalBeforeShake = myTransform.position;

        // Shake is added after the clean position is stored and is dropped again on the next
        // frame's lerp.
        myTransform.position += thisShake;

        gameCamPosition = myTransform.position;

        // The floor vectors come from the new rotation and are used by ManageCameraPosition on the
        // next frame.
        UpdateFloorPlane();

        // CamMod grows with camera distance; 30 units gives 1.25. The ears fall back to 9999 on
        // each axis when there is no global focal character.
        BelveliaAudio.CamMod = 0.75f + Vector3.Distance(myTransform.position, viewPosition) / 60f;
        BelveliaAudio.ViewTargetEars = FocalCharacter_Global ? ReturnFocalCharacterPosition(false) : Vector3.one * 9999f;
        BelveliaAudio.CamForward = myTransform.forward;
        BelveliaAudio.CamUp = myTransform.up;
        Game_Manager.currentManager.transform.rotation =
            Quaternion.LookRotation(BelveliaAudio.CamForward, BelveliaAudio.CamUp);
        // A snap lasts one commit only.
        autoSnapPosition = false;
    }

    public Ray ReturnMousePointRay(Vector2 inMousePosition)
    {
        // The direction comes from the camera's current transform, and the origin is replaced by
        // the pre-shake position.
        return ApplyCamShakeToMouse(myCamera.ScreenPointToRay(inMousePosition));
    }

    Ray ApplyCamShakeToMouse(Ray inRay)
    {
        inRay.origin = myPosition_FinalBeforeShake;
        return inRay;
    }

    public void UpdateTargetReticlePoint(Vector3 inPlayerPosition,
        Vector2 screenPos,
        out Vector3 outPoint, out Vector3 outNormal)
    {
        // Up is the normal unless a valid floor hit supplies one.
        outNormal = Vector3.up;
        CalculateSurfaceContact(screenPos, inPlayerPosition);
        // No hit falls back to a plane at the player's height. A wall hit falls back to a plane
        // through the hit point. Only a floor-like hit is used directly.
        if (!aimHitConnected)
        {
            outPoint = ReturnDefaultAimHit(inPlayerPosition, screenPos);
        }
        else if (!aimingAtValidFloor)
        {
            outPoint = ReturnDefaultAimHit(aimHitTest.point, screenPos);
        }
        else
        {
            outPoint = aimHitTest.point;
            outNormal = aimHitTest.normal;
        }
    }



    void CalculateSurfaceContact(Vector2 screenPos, Vector3 playerPosition)
    {
        if (Game_Manager.ReturnPaused())
            return;

        reticleLine = ReturnMousePointRay(screenPos);
        // Casts up to 200 units. A hit counts as floor or ceiling when the normal's |y| is at
        // least 0.7, about 45.6 degrees or less from vertical.
        aimHitConnected = Physics.Raycast(reticleLine.origin, reticleLine.direction, out aimHitTest, 200, playerAimLayer);
        aimingAtValidFloor =
            aimHitConnected &&
            (aimHitTest.normal.y >= 0.7f || aimHitTest.normal.y <= -0.7f);

        if (!aimingAtValidFloor)
        {
            // If the aim did not reach a floor, casts 100 units down from just in front of that
            // hit. The result counts only if it is above the player. aimingAtValidFloor stays
            // false, so the caller still uses the plane fallback at this point.
            aimHitConnected = Physics.Raycast(
                aimHitTest.point - reticleLine.direction * 0.05f,
                Vector3.down, out aimHitTest, 100, playerAimLayer);
            aimHitConnected &= (aimHitTest.point.y > playerPosition.y);
        }
    }

    public Vector3 ReturnDefaultAimHit(Vector3 inFloorPoint, Vector2 screenPos)
    {
        reticleLine = ReturnMousePointRay(screenPos);
        // Intersects the mouse ray with a horizontal plane through inFloorPoint.
        floorPlane = new Plane(Vector3.up, inFloorPoint);
        thisDistanceValue = 0;

        if (floorPlane.Raycast(reticleLine, out thisDistanceValue))
        {
            return reticleLine.origin +
                reticleLine.direction.normalized * thisDistanceValue;
        }

        // When the ray misses the plane (parallel, or the plane is behind it), steps from the
        // point along the screen direction toward the mouse, scaled by half the point's depth. At
        // depth 20 that is a 10-unit step on the floor plane.
        Vector3
            objectOnScreen = myCamera.WorldToScreenPoint(inFloorPoint);
        Vector2
            fromPoint =
            new Vector2(screenPos.x - objectOnScreen.x, screenPos.y - objectOnScreen.y).normalized;
        return inFloorPoint + ((myFloorPlaneRight * (fromPoint.x * objectOnScreen.z))
            + (myFloorPlaneForward * (fromPoint.y * objectOnScreen.z))) * 0.5f;
    }

    public static void ResetCameraPosition()
    {
        if (currentRoom)
        {
            // Copies the room start camera's pose, the target, the offset, the FoV, the leeway and
            // the hand-cam amount. With no room the camera stays put with a zero offset.
            gameCam.startPosition = gameCam.myTransform.position = currentRoom.startCamera.transform.position;
            gameCam.startCamTarget = currentRoom.cameraTarget.transform.position;
            gameCam.startForward = gameCam.myTransform.forward =
                currentRoom.startCamera.transform.forward;
            gameCam.startOffset = currentRoom.cameraTarget.transform.position - currentRoom.startCamera.transform.position;
            gameCam.startOffset_Magnitude = gameCam.startOffset.magnitude;

            gameCam.fov_CurrentRoom = currentRoom.startCamera.fieldOfView;
            gameCam.ResetFoV();

            gameCam.leewayPosition = currentRoom.leewayPosition;
            gameCam.leewayLookAt = currentRoom.leewayLookAt;
            gameCam.leewayMouse = currentRoom.leewayMouse;
            gameCam.roomHandCamAmount = currentRoom.handCamAmount;
        }
        else
        {
            gameCam.startPosition = gameCam.startCamTarget = gameCam.myTransform.position;
            gameCam.startOffset = Vector3.zero;
            gameCam.startForward = gameCam.myTransform.forward;
        }

        gameCam.ResetCamStuff();
    }

    #region Focal Character Crud

    public static void AddFocalCharacter(Combatant_Base inChar)
    {
        // The first character added becomes the global target, which sets depth of field and snaps
        // camera areas.
        if (gameCam.FocalCharacters.Count == 0)
            SetGlobalViewTarget(inChar);
        gameCam.FocalCharacters.Add(inChar);
    }

    public static void RemoveFocalCharacter(Combatant_Base inChar)
    {
        gameCam.FocalCharacters.Remove(inChar);
        if (inChar.GetInstanceID() != FocalCharacter_Global.GetInstanceID())
            return;
        // When the global target is removed, the first remaining character takes over, or null if
        // none are left.
        FocalCharacter_Global = gameCam.FocalCharacters.Count == 0 ? null : gameCam.FocalCharacters[0];
    }

    static void SetGlobalViewTarget(Combatant_Base inChar)
    {
        FocalCharacter_Global = inChar;
        SetDepthofField(inChar);
        gameCam.SnapCameraAreasOnEnterRoom();
    }
    #endregion

    public static Combatant_Base FocalCharacter_Global;
    public static World_Object FocalObject_Override;

    #region Depth of Field

    public static void ResetDepthofField()
    {
        World_Object
            focalTarget = ReturnFocalObject();
        SetDepthofField(focalTarget ? focalTarget.ReturnDepthOfFieldTarget() : null);
    }

    public static World_Object ReturnFocalObject()
    {
        // An override, when set, wins over the global focal character.
        return FocalObject_Override ?? FocalCharacter_Global;
    }

    public static void SetDepthofField(Target_Object inTarget)
    {
        // Focuses on the target animator's chatter point, or clears focus for a null target.
        SetDepthofField(inTarget != null ? inTarget.myAnimator.ReturnChatterPoint() : null);
    }

    public static void SetDepthofField(Transform inFocal)
    {
        gameCam.myDepthofFieldEffect.focalTransform = inFocal;
    }

    public static void SetFocusOverride(World_Object inTarget)
    {
        FocalObject_Override = inTarget;
        ResetDepthofField();
    }

    public static void CancelFocusOverride(World_Object inTarget)
    {
        // Only the override that set the focus can cancel it.
        if (FocalObject_Override != inTarget)
            return;
        CancelFocusOverride();
    }

    public static void CancelFocusOverride()
    {
        FocalObject_Override = null;
        ResetDepthofField();
    }

    #endregion

    public Vector3 ReturnFocalCharacterPosition(bool PlayerOneOnly)
    {

        if (FocalCharacter_Global)
        {
            //Goal position
            Vector3
                viewPoint = Vector3.zero;

            // Averages counting characters with the global one weighted by count-1 extra. With A
            // global and A, B, C counting, the result is (3A + B + C) / 5. One counting character
            // gives that character, and none gives the global one.
            if (!PlayerOneOnly && FocalCharacters.Count > 1)
            {

                int totalChars = 0;
                for (int i = 0; i < FocalCharacters.Count; i++)
                {
                    if (!CharacterCountsTowardCamera(FocalCharacters[i]))
                        continue;

                    viewPoint += ReturnFocusPoint(FocalCharacters[i]);
                    totalChars++;
                }

                if (totalChars > 1)
                {
                    viewPoint += ReturnFocusPoint(FocalCharacter_Global) * (totalChars - 1);
                    totalChars += (totalChars - 1);
                }

                if (totalChars > 0)
                    viewPoint /= totalChars;
                else
                    viewPoint = ReturnFocusPoint(FocalCharacter_Global);
            }
            else
            {

                viewPoint = ReturnFocusPoint(FocalCharacter_Global);
            }

            return viewPoint;
        }
        else if (lastViewPos.x > -9999)
        {
            return lastViewPos;
        }
        else
        {
            return startPosition + myTransform.forward;
        }
    }

    public static Vector3 ReturnFocusPoint(Combatant_Base inFocal)
    {
        // A character inside a repository is framed by the repository's view point.
        return inFocal.currentRepository ? inFocal.currentRepository.ReturnViewPoint() : inFocal.Position;
    }

    static bool CharacterCountsTowardCamera(Combatant_Base inTarget)
    {
        // Dead, disabled or other-room characters are left out of framing and FoV.
        return inTarget.isActiveAndEnabled && !inTarget.HaveRunKillMe && inTarget.myRoom == currentRoom;
    }

    void FoV_StoreDefault()
    {
        fov_Default = myCamera.fieldOfView;
    }

    void ResetFoV()
    {
        myCamera.fieldOfView = myUICam.fieldOfView = fov_CurrentRoom;
    }

    void FoV_Adjust()
    {
        // Without focal characters the room FoV is restored.
        if (FocalCharacters.Count == 0)
        {
            if (myCamera.fieldOfView != fov_CurrentRoom)
                ResetFoV();
            return;
        }

        // The bounds start at the first character even if it does not count.
        Bounds
            viewBounds = new Bounds(ReturnFocusPoint(FocalCharacters[0]), Vector3.zero);
        for (int i = 0; i < FocalCharacters.Count; i++)
        {
            if (!CharacterCountsTowardCamera(FocalCharacters[i]))
                continue;

            viewBounds.Encapsulate(ReturnFocusPoint(FocalCharacters[i]));
        }

        // Vertical spread is weighted 1.5 and depth 0.5, and the largest axis drives FoV.
        float
            sizeX = viewBounds.size.x,
            sizeY = viewBounds.size.y * 1.5f,
            sizeZ = viewBounds.size.z * 0.5f;

        float
            sizeMax = Mathf.Max(sizeX, sizeY);
        sizeMax = Mathf.Max(sizeZ, sizeMax);

        // Extra FoV starts at a spread of 5 and is full at 15, because the lerp t is clamped.
        // Offset 30 and room FoV 33 give a full value of 6.06, and spread 10 adds 3.03.
        float
            targetFoV = Mathf.Lerp(0f, startOffset_Magnitude / 3f / (fov_CurrentRoom / 20f), (sizeMax / 10f) - 0.5f);
        // Eases by 0.1 * timeReal per frame, so it still adjusts under time scaling, and never
        // exceeds 40.
        myCamera.fieldOfView = myUICam.fieldOfView =
            Mathf.Min(maxFoV, Mathf.Lerp(myCamera.fieldOfView, fov_CurrentRoom + targetFoV, 0.2f * Game_Manager.timeReal / 2f));
    }

    #region Dirty Cam Crud

    /// <summary>
    /// Resets to the room pose and runs a full update with snap on, so the transform jumps within
    /// this call.
    /// </summary>
    public static void SnapToPosition()
    {
        ResetCameraPosition();
        ForceSnap();
        gameCam.RunUpdate();
    }

    public static void ForceSnap()
    {
        gameCam.autoSnapPosition = true;
    }

    public static bool ReturnCameraSees(Combatant_Base inDude)
    {
        // The visible area is widened with the character's scale.
        return ReturnCameraSees(inDude.ReturnAimPoint_Default().position, inDude.previousVelocity, 0.9f + inDude.MyScale / 2f);
    }

    public static bool ReturnCameraSees(Vector3 inPoint)
    {
        return ReturnCameraSees(inPoint, Vector3.zero, 1f);
    }

    public static bool ReturnCameraSees(Vector3 inPoint, Vector3 inVelocity, float inCamRangeScale)
    {
        return ReturnCameraSees(inPoint, inVelocity, gameCam.myCamera, inCamRangeScale);
    }

    public static bool ReturnCameraSees(Vector3 inPoint, Vector3 inVelocity, Camera inCam, float inCamRangeScale)
    {
        Vector3
            objOnScreen = inCam.WorldToViewportPoint(inPoint);
        // Pulls the viewport point toward the center by 1/scale, so a scale above 1 accepts points
        // past the edge. Scale 2 turns x = 1.4 into 0.95, which counts as seen. z > 0 requires the
        // point to be in front.
        objOnScreen = Vector3.Lerp(Vector3.one / 2f, objOnScreen, 1f / inCamRangeScale);

        return objOnScreen.z > 0 && objOnScreen.x >= 0f && objOnScreen.x <= 1f && objOnScreen.y >= 0f && objOnScreen.y <= 1f;
    }

    public static Vector3 ReturnScreenPointOfObject(Vector3 inWorldPosition, bool inClampToScreenEdges, bool centerIs000)
    {
        Vector3
            objOnScreen = gameCam.myCamera.WorldToViewportPoint(inWorldPosition);

        // Points behind the camera are mirrored, which also makes z positive.
        if (objOnScreen.z < 0)
        {
            objOnScreen *= -1;
        }

        if (inClampToScreenEdges)
        {
            objOnScreen.x = Mathf.Clamp01(objOnScreen.x);
            objOnScreen.y = Mathf.Clamp01(objOnScreen.y);
        }

        if (centerIs000)
        {
            objOnScreen.x -= 0.5f;
            objOnScreen.y -= 0.5f;
        }
        return objOnScreen;
    }

    const float shakeMult = 0.5f;

    static float MaxCamShake = 25f;


    public static void CamShake_Clamped(float inShake, Vector3 inLocation)
    {
        CamShake(Mathf.Min(inShake, MaxCamShake), inLocation);
    }

    public static void CamShake(float inShake, Vector3 inLocation)
    {
        // Full strength within 10 units of the look point, fading to 0 at 45. At 27.5 units it is
        // halved.
        inShake = Mathf.Lerp(inShake, 0f, ((gameCam.viewLookAt - inLocation).magnitude - 10f) / 35f);
        CamShake(inShake, false);
    }

    public static void CamShake(float inShake, bool playerCentric = false)
    {

        // Player-centric shakes are dropped when more than one player is present.
        if (playerCentric && UI_Game.PlayerCount() > 1)
            return;

        // Compresses the strength (10 becomes about 6.31). The stronger of the new and current
        // shake is kept, capped at 75.
        inShake = Mathf.Pow(inShake, 0.8f);
        gameCam.shakeMe = Mathf.Min(Mathf.Max(inShake, gameCam.shakeMe), MaxCamShake * 3f);
    }



    public static void CamZoom(float inZoom)
    {
        CamZoom(inZoom, 2f);
    }

    public static void CamZoom(float inZoom, float inZoomSpeed)
    {
        // Ignored when the option is off, with more than one player, or when weaker than the
        // current goal. The goal is capped at 1.
        if (!Game_Manager.gameOptions.Effects_MeleeZoom_On || UI_Game.PlayerCount() > 1 || inZoom < gameCam.zoomGoal)
            return;

        gameCam.zoomGoal = Mathf.Min(inZoom, 1f);
        gameCam.zoomTimer = 0f;
        gameCam.zoomSpeed = inZoomSpeed;
        gameCam.zoomOn = true;
    }

    public static void CancelZoom()
    {
        gameCam.zoomGoal = 0f;
        // Zooms out fast at speed 3, which ManageCameraPosition lowers to 0.3 once zoomCurrent
        // settles.
        gameCam.zoomTimer = Mathf.Max(200, gameCam.zoomTimer);
        gameCam.zoomSpeed = 3f;
        gameCam.zoomOn = false;
    }

    public static bool AmZoomed()
    {
        // Reads the goal, so it is false from the moment CancelZoom runs, even while the view is
        // still zoomed.
        return gameCam.zoomGoal > 0;
    }

    /// <summary>
    /// Borders must jump before SnapToPosition runs its update. The second ForceSnap makes the next
    /// frame jump as well, after the area snap, and the FoV reset undoes the FoV easing done during
    /// that update.
    /// </summary>
    public static void SetCurrentRoom(Room_Main inRoom)
    {
        currentRoom = inRoom;
        gameCam.ResetViewBorders(999f);
        CancelZoom();
        gameCam.SetRoomCameraEffects(inRoom);
        SnapToPosition();
        gameCam.SnapCameraAreasOnEnterRoom();
        ForceSnap();
        gameCam.ResetFoV();
    }

    public static void UpdateFloorPlane()
    {
        // When looking more than 30 degrees below horizontal, the camera's up vector points along
        // the ground ahead and is used instead. It is flattened to horizontal, and cross(-forward,
        // up) gives right, so forward +z yields +x.
        gameCam.myFloorPlaneForward = Vector3.Dot(
        gameCam.myTransform.forward, Vector3.up) < -0.5 ?
        gameCam.myTransform.up : gameCam.myTransform.forward;
        gameCam.myFloorPlaneForward.y = 0;
        gameCam.myFloorPlaneForward.Normalize();

        gameCam.myFloorPlaneRight = Vector3.Cross(-gameCam.myFloorPlaneForward, Vector3.up);
    }

    public static bool ReturnOffCamera(Vector3 inPoint)
    {
        inPoint = gameCam.myCamera.WorldToViewportPoint(inPoint);
        // Off camera means the viewport x or y is outside 0..1.
        return !new Rect(0f, 0f, 1f, 1f).Contains(inPoint);
    }
    #endregion

    #region Run Object Check
    public static bool ReturnRunObjectsUnnecessaryCode(World_Object inObj)
    {
        // True only when a camera exists and the object is in the current room.
        return gameCam && currentRoom != null && currentRoom == inObj.myRoom;
    }


    public static void ApplyBloomEffect(bool inEnabled)
    {
        // The preference is stored even without a camera, so Awake applies it later.
        UseBloomEffects = inEnabled;

        if (!gameCam)
            return;

        gameCam.myUICam.GetComponent<Bloom>().enabled = inEnabled;
    }

    public static void ApplyGrainEffect(bool inEnabled)
    {
        UseGrainEffects = inEnabled;

        if (!gameCam)
            return;

        gameCam.myUICam.GetComponent<NoiseAndGrain>().enabled = inEnabled;
    }
    #endregion

}
