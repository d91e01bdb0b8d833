/*
 * Keeps a scene's slasher-event points in three lists, one per quest type, and exposes them to
 * static callers through the current instance. Awake destroys the object when the event is off;
 * otherwise it hides every listed point and registers itself as current. The first LateUpdate then
 * calls Slasher_Manager.SetStartShrineObjects once. The static accessors depend on Awake having
 * set currentActivator.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpecialEvents
{
	public class Slasher_Activator : MonoBehaviour
	{

		/// <summary>
		/// Set in Awake. ReturnListByType reads it without a null check, so callers need a live
		/// activator.
		/// </summary>
		public static Slasher_Activator currentActivator;

		[Header("*IMPORTANT* Science Tower ONLY!")]
		[Header("Science Tower Refs")][Space(10)]
		public Cutscene.Cutscene_Instance StartupCutscene;
		public Char_DataAssigner StartupBandit;
		public Interactive_Main StartupNote;
		public Entrance_Base StartupDoor;
		public Interactive_Main Shrine_Interact_Start;
		public Interactive_Main Shrine_Interact_End;
		public Toggleable_Main Shrine_Toggle;

		[Header("Points In Scene")]
		public List<Slasher_Point> allPoints_Shrines = new List<Slasher_Point>();
		public List<Slasher_Point> allPoints_Graffiti = new List<Slasher_Point>();
		public List<Slasher_Point> allPoints_WeaponParts = new List<Slasher_Point>();

		private void Awake()
		{
			if (!Slasher_Manager.SlasherEventEnabled)
			{
				Destroy(gameObject);
				return;
			}

			DisablePointObjects(false);
			currentActivator = this;
		}

		private void LateUpdate()
		{
			Slasher_Manager.SetStartShrineObjects();
			// Disabling the component right after the call makes this a one-shot on the first
			// frame.
			enabled = false;
		}

		#region Dev
		[ContextMenu(">> Find All Points in Scene")]
		void Dev_FindAllPointsInScene()
		{
			allPoints_Shrines.Clear();
			allPoints_Graffiti.Clear();
			allPoints_WeaponParts.Clear();

			foreach(Room_Main rm in FindObjectsOfType<Room_Main>())
			{
				Slasher_Point[] p = rm.GetComponentsInChildren<Slasher_Point>(true);
				foreach(Slasher_Point sp in p)
				{
					ReturnListByType_Local(sp.myType).Add(sp);//Add it to the appropraite list
					// The index passed is the list's count after the add, so the first point of
					// each type is named 1, the second 2.
					sp.NameMe(ReturnListByType_Local(sp.myType).Count);
				}
			}

			DisablePointObjects(false);
		}

		[ContextMenu(">> Toggle Show Icons")]
		void Dev_ToggleSowIcons()
		{
			// Reads the active state of the first point in the first non-empty list and applies
			// its inverse to every point. For example, if the first shrine is shown, all points
			// get hidden. With all lists empty this passes true, which changes nothing.
			bool newState = allPoints_Shrines.Count > 0 ? allPoints_Shrines[0].gameObject.activeSelf : allPoints_Graffiti.Count > 0 ? allPoints_Graffiti[0].gameObject.activeSelf : allPoints_WeaponParts.Count > 0 ? allPoints_WeaponParts[0].gameObject.activeSelf : false;
			DisablePointObjects(!newState);
		}

		void DisablePointObjects(bool inActive)
		{
			for (int i = 0; i < allPoints_Shrines.Count; i++)
				allPoints_Shrines[i].gameObject.SetActive(inActive);

			for (int i = 0; i < allPoints_Graffiti.Count; i++)
				allPoints_Graffiti[i].gameObject.SetActive(inActive);

			for (int i = 0; i < allPoints_WeaponParts.Count; i++)
				allPoints_WeaponParts[i].gameObject.SetActive(inActive);
		}
		#endregion

		#region List Accessor
		//Returns the point and enables it's game object so it can report back as the closest active point.
		public static Slasher_Point ReturnQuestObjectStartPoint(Slasher_Manager.QuestType inType, int inIndex)
		{
			if (!currentActivator)
				return null; //Bad times!

			List<Slasher_Point> list = currentActivator.ReturnListByType_Local(inType);
			// Clamps the index to the last point, so index 5 with three graffiti points returns
			// the third point.
			Slasher_Point p = list[Mathf.Min(inIndex, list.Count - 1)];
			p.gameObject.SetActive(true);
			// The point is switched on and initialised with its parent room so it can be found as
			// an active point.
			p.Init(p.GetComponentInParent<Room_Main>());
			return p;
		}

		public static List<Slasher_Point> ReturnListByType(Slasher_Manager.QuestType inType)
		{
			return currentActivator.ReturnListByType_Local(inType);
		}

		List<Slasher_Point> ReturnListByType_Local(Slasher_Manager.QuestType inType)
		{
			switch (inType)
			{
				case Slasher_Manager.QuestType.Shrine:
					return allPoints_Shrines;
				case Slasher_Manager.QuestType.Graffiti:
					return allPoints_Graffiti;
				case Slasher_Manager.QuestType.Weapon:
					return allPoints_WeaponParts;
				default:
					return null;
			}
		}
		#endregion
	}
}
