/*
 * Renders a camera into a RenderTexture that is created on first request so another object can
 * show it as a screen. LateUpdate keeps the camera switched off except when it has a target
 * texture, the main camera's room is this object's room, and any linked surface position is on
 * screen.
 */
using UnityEngine;

public class Deet_Camera : Static_Object
  {
  public GameObject myCamObject;
  public Camera myCamera;
  public float myRes = 1;
  public float myAspectRatio = 0.75f;
  RenderTexture myAssignedTexture;
  [HideInInspector] public Transform linkedSurface;

  // --- ENGINE STARTUP CALLS --- //
  void Awake ()
      {
      myCamera.enabled = false;
      }



  // Use this for initialization
  void Start ()
      {
      Init_WorldObject();
      FindRoom();
      myCamera.enabled = false;
      }
  // --_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_ // 


  // --- LOCAL NON-STATIC FUNCTIONS --- //
  private void LateUpdate()
      {
      // An unset linkedSurface skips the visibility test, so only the texture and room checks
      // apply.
      myCamera.enabled = myCamera.targetTexture != null && Cam_Main.currentRoom == myRoom && (!linkedSurface || Cam_Main.ReturnCameraSees(linkedSurface.position));
      }

  public RenderTexture ReturnMyRenderTexture()
    {
    if (!myCamera.targetTexture)
      {
      // Width is 64 times myRes and height is that times myAspectRatio, both floored; myRes 2 with
      // ratio 0.75 gives 128 by 96 with a 16-bit depth buffer.
      myCamera.targetTexture = new RenderTexture(
        Mathf.FloorToInt(64 * myRes),
        Mathf.FloorToInt(64 * myRes * myAspectRatio), 16)
        {
        name = "ConsoleScreen_" + this.name
        };
      }
    return myCamera.targetTexture;
    }
  // _--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_--_ // 
  }
