/*
 * Holds static holiday armor tables and a component that removes a holiday character. The
 * component removes the character once its lifespan passes or it has been killed, with confetti, a
 * spoken line and a sound. A kill drops its held items; a timeout destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Market_Special {
  public static Dictionary<Catalog_Armor.ArmorSlots, List<StatCard_Armor>> HalloweenGear;

  public static Dictionary<Catalog_Armor.ArmorSlots, List<StatCard_Armor>> XmasGear;

  public static void GenerateHolidayItem(Vector3 inSpawnPoint, Combatant_Base inChar) {
  }

  private class HolidayVanisher : MonoBehaviour {
    private Combatant_Base myOwner;
    private int myLifespanInSeconds;
    private float frameCreated;

    /// <summary>
    /// Must be called right after the component is added, since Update reads myOwner every frame.
    /// </summary>
    public HolidayVanisher Init(Combatant_Base inOwner, int inSecondsLifespan) {
      myOwner = inOwner;
      myLifespanInSeconds = inSecondsLifespan;
      return this;
    }

    private void Start() { frameCreated = Game_Manager.timeInSceneScaled; }

    /// <summary>
    /// The lifespan is multiplied by 60 before it is compared with Game_Manager.timeInSceneScaled;
    /// a kill takes priority once HaveRunKillMe is set.
    /// </summary>
    private void Update() {
      //Non-Slaughter Case
      if (!myOwner.HaveRunKillMe && frameCreated + myLifespanInSeconds * 60 < Game_Manager.timeInSceneScaled) { DespawnMyOwner(false); return; }

      //Slaughter Case
      if (myOwner.HaveRunKillMe) { DespawnMyOwner(true); return; }
    }

    public void DespawnMyOwner(bool dropWeaponBonus) {
      Instantiate(Resources.Load("Effects/Confetti_Xmas"), myOwner.myAnimator.ReturnFocalPoint().position, Quaternion.LookRotation(Vector3.up));
      myOwner.SpeakLine(dropWeaponBonus ? "OUCH!!" : "CYA");
      Audio_Manager.PlaySound("/Ambience/Boxes/ClownBox", myOwner.myTransform.position);

      // A kill drops held items as a bonus; a timeout destroys them instead.
      if (dropWeaponBonus) { myOwner.myType_Character.DropAllHeld(true, true, false); }
      else { myOwner.myType_Character.DestroyAllItems(); }

      myOwner.KillMe(KillSource.God);
      Decay_Manager.DestroyMe_Character(myOwner);
    }
  }
}
