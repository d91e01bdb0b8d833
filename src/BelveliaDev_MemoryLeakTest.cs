/*
 * Runs a manual test scene from the keyboard. Start makes four static setup calls. Each frame,
 * Space loads the scene named in linkToScene, Delete unloads unused assets, and A, S or D build
 * grunt character data or spawned combatants. Everything built is added to one of the two lists,
 * so it stays referenced for the life of this component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections.Generic;
public class BelveliaDev_MemoryLeakTest : MonoBehaviour
{
    public string linkToScene = "";
    private List<Char_Data> listCharData = new List<Char_Data>();
    private List<Combatant_Base> listCharObject = new List<Combatant_Base>();

    private void Start()
    {
        // the critical items, if you do not call these then it's a memory leak
        Stats_Manager.DefineAttributeActionCalculations();
        Stats_Manager.DefineSubAttributeCalculations();
        Health_Manager.DefineDefaultCorpus();
        Catalog_Animations.DefineAllAnimations();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.Log("<color=red>Loading " + linkToScene + "</color>");
            // Single mode closes all currently loaded scenes before loading the named one.
            SceneManager.LoadScene(linkToScene, LoadSceneMode.Single);
        }
        if (Input.GetKeyDown(KeyCode.Delete))
        {
            Debug.Log("<color=white>Clearing all Resources!</color>");
            Resources.UnloadUnusedAssets();
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            listCharData.Add(Make_CharData());
            Debug.Log("Made dude data, total: " + listCharData.Count);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            listCharObject.Add(Make_CharObject());
            Debug.Log("Made dude object, total: " + listCharObject.Count);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            // D builds the same combatant as S, then also calls FlashColor on it with yellow, 60
            // and 5.
            Combatant_Base temp = Make_CharObject();
            listCharObject.Add(temp);
            temp.FlashColor(Color.yellow, 60, 5);
            Debug.Log("Made dude object and blinked, total: " + listCharObject.Count);
        }
    }

    public Char_Data Make_CharData()
    {
        // Looks up the stat card named AAHW0_Grunt as a StatCard_Character and builds new
        // character data from it on every call.
        return Char_Data.CreateCharacter(StatCard_Base.ReturnCardByName<StatCard_Character>("AAHW0_Grunt"));
    }
    public Combatant_Base Make_CharObject()
    {
        // Each combatant gets fresh data from Make_CharData, no room, the Empty controller type,
        // and spawns at the world origin with no rotation.
        Combatant_Base combatant = Combatant_Base.CreateCombatant(Make_CharData(), (Room_Main)null, Controller_Base.ControllerType.Empty, Vector3.zero, Quaternion.identity, true);
        combatant.myRigidbody.useGravity = false;
        // With gravity off, the launch velocity of (1, 1, 0) * 20 = (20, 20, 0) is not pulled
        // downward, so the body moves up and to the right.
        combatant.myRigidbody.velocity = (Vector3.up + Vector3.right) * 20;
        return combatant;
    }
}
