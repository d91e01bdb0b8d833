/*
 * Runs one headquarters upgrade track whose bought level lives in a career stat reached by
 * reference through GetStat. On Start it rebuilds the scene objects for every bought level and, if
 * a buy interactable is set, wires its check to CanUpgrade and its completion to InteractUpgrade.
 * Each purchase charges the next level's cost, switches that level's objects, raises and saves the
 * stat, then refreshes the prompt. A static table keyed by upgrade type lets HaveAllUpgrades test
 * every track for the achievement.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class Headquarters_Upgradeable : Static_Object {

    public Interactive_Main myBuyInteract;
    public GameObject InfoPoint;

    public enum UpgradeValues {
        HirelingCap,
        Clonetanks,
        MinionLevel,
        HirelingLevelCap,
        NONE = 100,
    }
    public UpgradeValues myUpgradeValue = UpgradeValues.NONE;

    [Space(20)]
    public List<UpgradeLevel> myUpgrades;
    [System.Serializable]
    public struct UpgradeLevel{
        public string Name;
        public int Cost;
        public List<GameObject> OnObjects;
        public List<GameObject> OffObjects;
        public List<GameObject> PoofObjects;
    }

    public string UseText = "Upgrade";
    public Arena_Manager.ArenaProgress RequiredArenaProgress = Arena_Manager.ArenaProgress.RescuePilot;

    static Dictionary<UpgradeValues, Headquarters_Upgradeable> AllUpgradables = new Dictionary<UpgradeValues, Headquarters_Upgradeable>();

    int currentLevel;
    void Start() {
        // The level comes from career data, so the loops below rebuild what was bought earlier.
        currentLevel = GetStat();

        // Reset every level to its unbought look first, then replay each bought level in order so
        // later levels override earlier ones.
        for(int i = myUpgrades.Count-1; i >= 0; i--) {
            for(int j = 0; j < myUpgrades[i].OnObjects.Count; j++) {
                if (myUpgrades[i].OnObjects[j]) { 
                    myUpgrades[i].OnObjects[j].SetActive(false); 
                }
            }
            for (int j = 0; j < myUpgrades[i].OffObjects.Count; j++) {
                if (myUpgrades[i].OffObjects[j]) { 
                    myUpgrades[i].OffObjects[j].SetActive(true); 
                }
            }
        }

        for(int i = 0; i < currentLevel; i++) {
            UpgradeMe(i);
        }

        if (myBuyInteract) {
            InteractivePurpose buyUpgrade = new InteractivePurpose("THIS GETS UPDATED IN UpdateInteractive() BELOW", "Upgrading...", ColorCategories.StoryInfo);
            buyUpgrade.Repeating = true;
            buyUpgrade.SetUseTimers(1, 0, 0);
            // Locked until the career has a world-change record named after RequiredArenaProgress.
            buyUpgrade.Locked = !Career_Data.CheckWorldChangeRecord(RequiredArenaProgress.ToString());
            myBuyInteract.AddPurpose(buyUpgrade);

            myBuyInteract.UseCheck = CanUpgrade;
            myBuyInteract.CompletionAction = InteractUpgrade;

            UpdateInteractive();
        }

        // One instance per upgrade type in a static table; a later instance replaces an earlier
        // one with the same key.
        if (AllUpgradables.ContainsKey(myUpgradeValue)) {
            AllUpgradables[myUpgradeValue] = this;
            return;
        }
        AllUpgradables.Add(myUpgradeValue, this);
    }

    public bool CanUpgrade(Target_Object inUser, Interactive_Base inUseable) {
        if (currentLevel >= myUpgrades.Count) {
            return false;
        }

        return Market_Main.CanAfford(Game_Manager.currentCareer, myUpgrades[currentLevel].Cost);
    }

    public void InteractUpgrade(Target_Object inUser, Interactive_Base inTarget){
        PurchaseUpgrade();
        UpdateInteractive();
    }

    void UpdateInteractive() {
        if (currentLevel >= myUpgrades.Count) {
            myBuyInteract.EndPurpose();
            return;
        }

        // Shows LOCKED when the interactable is not usable; otherwise the next level number and
        // its price, green when affordable and red when not.
        myBuyInteract.SetHighlightText(
            (!myBuyInteract.ReturnAmInteractable() ? "<color=red>LOCKED:</color>" : "<color=yellow>UPGRADE <size=35><color=#CCCC55>("+currentLevel+")</color></size>:</color>") + 
            " " + UseText + 
            (!myBuyInteract.ReturnAmInteractable() ? "" : "  <size=50>"+ (Market_Main.CanAfford(Game_Manager.currentCareer, myUpgrades[currentLevel].Cost) ? "<color=#00FF00>" : "<color=red>") + "$" + myUpgrades[currentLevel].Cost + "</color></size>")
           );
    }

    public bool PurchaseUpgrade() {
        // A ref to the career field, so the increment below writes straight into career data
        // before SaveCareer. Example: with the stat at 1 and three levels, level 1's cost is
        // charged and the stat becomes 2.
        ref int curMax = ref GetStat();
        if(curMax >= myUpgrades.Count) {
            return false;
        }

        bool success = Market_Main.AttemptPurchase(Game_Manager.currentCareer, myUpgrades[curMax].Cost);
        if(!success) {
            return false;
        }

        for(int i = 0; i < myUpgrades[curMax].PoofObjects.Count; i++) {
            myUpgrades[curMax].PoofObjects[i].SetActive(true);
        }

        UpgradeMe(curMax);
        UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, InfoPoint ? InfoPoint.transform : transform, myRoom, null, "-" + TextFormatter.ConvertToDollars(myUpgrades[curMax].Cost), 120, 1.5f, Vector3.up);
        curMax++;
        Game_Manager.SaveCareer();

        currentLevel = curMax;
        // The achievement checks every registered upgrader, not just this one.
        if(HaveAllUpgrades()) {
            Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Free_A_AllBaseUpgrades);
        }
        return true;
    }

    public void UpgradeMe(int inLevel) {
        // Out-of-range levels are ignored.
        if(inLevel >= myUpgrades.Count) {
            return;
        }

        for(int i = 0; i < myUpgrades[inLevel].OnObjects.Count; i++) {
            myUpgrades[inLevel].OnObjects[i].SetActive(true);
        }
        for (int i = 0; i < myUpgrades[inLevel].OffObjects.Count; i++) {
            myUpgrades[inLevel].OffObjects[i].SetActive(false);
        }
    }






    static int noStat;
    public static ref int GetStat(UpgradeValues inStat) {
        switch (inStat) {
            case UpgradeValues.HirelingCap:
                return ref Game_Manager.currentCareer.arenaStats.Rank_Hireling_OwnMax;
             case UpgradeValues.Clonetanks:
                return ref Game_Manager.currentCareer.arenaStats.Rank_Med_Clone;
            case UpgradeValues.MinionLevel:
                return ref Game_Manager.currentCareer.arenaStats.Rank_Minion_Level;
            case UpgradeValues.HirelingLevelCap:
                return ref Game_Manager.currentCareer.arenaStats.Rank_Hireling_MaxLevel;
            default:
                // NONE and unknown values share this one static counter, which is not part of the
                // career data.
                return ref noStat;
        }
    }

    ref int GetStat() {
        return ref GetStat(myUpgradeValue);
    }

    bool AmFullyUpgraded() {
        return (currentLevel >= myUpgrades.Count);
    }

    static bool HaveAllUpgrades() {
        foreach(UpgradeValues stat in AllUpgradables.Keys) {
            if(stat == UpgradeValues.NONE) { continue; }
            // A destroyed instance counts as not fully upgraded; NONE entries are skipped.
            if (!AllUpgradables[stat] || !AllUpgradables[stat].AmFullyUpgraded()) {
                return false;
            }
        }
        return true;
    }
}
