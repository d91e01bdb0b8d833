using System.Collections.Generic;
using UnityEngine;

namespace SpecialEvents
{
	/// <summary>
	/// Only one curse exists at a time; a new one ends the previous curse in Start, and it survives
	/// scene loads until the player leaves the hub or dies.
	/// </summary>
	public class Cursed_Spawner : MonoBehaviour
	{

		#region Static Logic

		public static Cursed_Spawner currentCurse = null;

		public static bool CurseIsActive()
		{
			return currentCurse != null;
		}

		#endregion
		public Factions myFaction = Factions.Enemy;
		public Sprite CurseSprite = null;

		public StatCard_Character[] SpawnDudes = new StatCard_Character[] { };
		public Vector2Int SpawnCount = new Vector2Int(1, 2); //Range of Dudes to be present
		public Vector2 WaitToSpawn_Seconds = new Vector2(90, 120);
		public Vector2 SpawnUnitDelay_Seconds = new Vector2(.1f, .5f); //Spread out the spawns
		public bool AmbushPlayer = true;
		public StatCard_Loadout CursedLoadout = null;
		public StatCard_Loadout_Wardrobe CursedWardrobe = null;

		public List<Char_DataAssigner> AdoptAsMine = new List<Char_DataAssigner>();//Existing dudes we'll grab and count as part of the curse squad

		private Squad_Main mySquad = null;
		private List<Combatant_Base> myDudes = new List<Combatant_Base>();

		private void Start()
		{
			if (currentCurse)
				currentCurse.EndMe();

			currentCurse = this;
			// Unparent before DontDestroyOnLoad, which only applies to root objects.
			transform.SetParent(null);
			DontDestroyOnLoad(gameObject);
			StartCoroutine(SpawnCoroutine());//Start spawn curse squad
			Popup.Popup_Image.CreatePopup(transform, Vector3.zero, Vector3.zero, null, 200, 1, Vector3.up * 1.5f, CurseSprite, Color.white);
		}

		public static void EndAllCurses(bool skipChecks)
		{
			if(!skipChecks) //Unless checks are skipped, don't end the curse while in the hub.
				if (Stage_Manager.currentStage && Stage_Manager.currentStage.AmHub)
					return;
			
			if (currentCurse != null)
				currentCurse.EndMe();
		}

		System.Collections.IEnumerator SpawnCoroutine()//Wait for a bit, if the player is still in the hub, spawn some dudes.
		{
			// The first wave waits the same random range as later waves, so nothing spawns for at
			// least WaitToSpawn_Seconds.x.
			yield return new WaitForSeconds(PriteVan.randNum(WaitToSpawn_Seconds.x, WaitToSpawn_Seconds.y));//Wait a bit to spawn in squad

			for (int i = 0; i < AdoptAsMine.Count; i++)//Count the created characters of AdoptAsMine as part of the squad.
				if (AdoptAsMine[i].ReturnMyCreatedChar())
					myDudes.Add(AdoptAsMine[i].ReturnMyCreatedChar());

			// Cleared so adopted characters are only counted once; any not yet created at this
			// point are never adopted.
			AdoptAsMine.Clear();

			while (Controller_Base.PlayerOne != null && Stage_Manager.currentStage && Stage_Manager.currentStage.AmHub)//Player is here and still in the lobby!
			{
				// Dead or destroyed dudes are dropped first so the count reflects only living
				// squad members.
				myDudes.RemoveAll(o => o == null || o.AmDead());
				// The target count is rerolled every wave, so with SpawnCount (1, 2) a wave may
				// top up to one or two.
				int numToSpawn = PriteVan.randNum(SpawnCount.x, SpawnCount.y);

				// Spawns only the shortfall, so the live count tops up to the target.
				if(myDudes.Count < numToSpawn && !Game_Manager.ReturnPaused() && !Cutscene.Cutscene_Instance.currentCutscene)//Spawn some dudes
					StartCoroutine(SpawnCharacters(numToSpawn - myDudes.Count));

				yield return new WaitForSeconds(PriteVan.randNum(WaitToSpawn_Seconds.x, WaitToSpawn_Seconds.y));//Wait a bit to spawn in squad
			}

			EndMe();//If we've made it here the player has left the hub or died, end the curse!
		}

		System.Collections.IEnumerator SpawnCharacters(int toSpawn)//Loop through and spawn each character
		{
			if(mySquad == null)
				mySquad = Squad_Main.CreateSquad(myFaction,"CurseSquad_"+ SpawnDudes[0].name + "_"+ myFaction);//Create the squad if the curse squad doesn't already exist
			else
				mySquad.myRoster.Clear();
			
			// A failed ambush spawn still uses up one count and skips the delay.
			while (toSpawn-->0)//Loop through spawn count, spawning one character at a time
			{
				Char_Data myChar = Char_Data.CreateCharacter(PriteVan.RandomElement(SpawnDudes), mySquad);
				Combatant_Base spawnedBandit = Spawn_Manager.SpawnCharacter_Ambush(myChar, Controller_Base.PlayerOne, myChar.myCard.DefaultControl);//Spawn character in at a random position around player

				if (spawnedBandit != null)//Unit Success!
				{
					myDudes.Add(spawnedBandit);
					Controller_Base.SetAlertStatus(spawnedBandit.myController, AI_Wakeup.AlertStatus.Combat);//Alert!
					AI_Manager.SetKillTarget(spawnedBandit.myController, Controller_Base.PlayerOne);//Kill the player asap
					yield return new WaitForSeconds(PriteVan.randNum(SpawnUnitDelay_Seconds.x, SpawnUnitDelay_Seconds.y));
				}
			}
		}

		private void EndMe()
		{
			// Only clear the static reference if it still points here, so ending an old curse
			// never clears a newer one.
			if (currentCurse == this)
				currentCurse = null;

			Debug.Log("<color=#99FF99>  ===  THE CURSE HAS ENDED!  ===  </color>");
			StopAllCoroutines();
			enabled = false;
			Destroy(gameObject);
		}
	}
}
