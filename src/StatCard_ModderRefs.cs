/*
 * Serializable card holding prefab references for the game manager, main camera, empty room and
 * new cutscene. It also holds lists of scene element types such as nodes, assigners, emotes,
 * interactives, cover, event areas, entrances, toggleables and toys. It has no logic.
 */
using System.Collections.Generic;
using UnityEngine;
using Cutscene;

[System.Serializable]
public class StatCard_ModderRefs : StatCard_Base
{
    public Game_Manager Ref_GameManager;
    public Cam_Main Ref_CamMain;
    public Room_Main Ref_RoomEmpty;
    public Cutscene_Instance Ref_CutsceneNew;
    
    public List<Room_Point> AllNodes = new List<Room_Point>();
    public List<MonoBehaviour> AllAssigners = new List<MonoBehaviour>();
    public List<AnimationClip> PublicEmotes = new List<AnimationClip>();
    public List<Interactive_Base> AllInteractives = new List<Interactive_Base>();
    public List<Cover_Main> AllCover = new List<Cover_Main>();
    public List<Event_Area> AllEventAreas = new List<Event_Area>();
    public List<Entrance_Base> AllEntrances = new List<Entrance_Base>();
    public List<Toggleable_Main> AllToggleables = new List<Toggleable_Main>();
    public List<Toy_Main> AllToys = new List<Toy_Main>();
}
