/*
 * Seat linked to a vessel: it reports occupant changes to that vessel and hands out a driver card
 * depending on who sits in it. CurrentDriver returns a card only while the occupant's animator is
 * in an Interact-tagged state, giving player one DriverOverride_Player and anyone else
 * DriverOverride. In debug builds, Init fills a missing DriverOverride with a built-in test card.
 */
using System.Collections.Generic;
using UnityEngine;
using static Vessel_Modded;

public class Seat : Vehicle_Base
{
    public Vessel_Modded LinkedVessel { get; set; }
    public DriverCard DriverOverride { get; set; }
    public DriverCard DriverOverride_Player { get; set; }
    public bool AimReticleOn;
    public override void Init()
    {
        // The test card replaces only a null override and only in debug builds; in other builds a
        // null override stays null and CurrentDriver returns null for non-player occupants.
        if (Debug.isDebugBuild && DriverOverride == null) DriverOverride = GenerateTestDriver();
        base.Init();
    }

    public DriverCard CurrentDriver
    {
        get
        {
            if (Occupant_NotLeavingOrEntering())
            {
                if (Controller_Base.PlayerOne != myOccupant) { return DriverOverride; }
                else { return DriverOverride_Player; }
            }

            return null;
        }
    }
    public override Vector3 ReturnViewPoint()
    {
        if (LinkedVessel && LinkedVessel.PlayerUserFocalPoint)
        {
            return LinkedVessel.PlayerUserFocalPoint.position;
        }

        return base.ReturnViewPoint();
    }
    public bool Occupant_NotLeavingOrEntering()
    {
        if (HaveOccupants())
        {
            // Only layer 0 is checked, so while the occupant plays a state without the Interact
            // tag this is false.
            return myOccupant.myAnimator.myAnim.GetCurrentAnimatorStateInfo(0).IsTag("Interact");
        }

        return false;
    }
    /// <summary>
    /// Assigns Actions_Converted directly, so FormatNewCard is not needed and Actions stays empty.
    /// </summary>
    private static DriverCard GenerateTestDriver()
    {
        DriverCard test1 = new DriverCard();
        List<DriverCard.KeyActionPair> tempActions = new List<DriverCard.KeyActionPair>();

        tempActions.Add(new DriverCard.KeyActionPair { Check = DriverCard.DriverChecks.HaveUser, ParamName = "HaveUser" });
        tempActions.Add(new DriverCard.KeyActionPair { Check = DriverCard.DriverChecks.Left, ParamName = "HoldLeft" });
        tempActions.Add(new DriverCard.KeyActionPair { Check = DriverCard.DriverChecks.Right, ParamName = "HoldRight" });
        tempActions.Add(new DriverCard.KeyActionPair { Check = DriverCard.DriverChecks.Up, ParamName = "HoldUp" });
        tempActions.Add(new DriverCard.KeyActionPair { Check = DriverCard.DriverChecks.Jump, ParamName = "HoldSpace" });

        test1.Actions_Converted = tempActions.ToArray();

        return test1;
    }

    public static DriverCard GenerateTestDriver_NoUser()
    {
        DriverCard test1 = new DriverCard();

        test1.Actions_Converted = new DriverCard.KeyActionPair[]
        {
            new DriverCard.KeyActionPair { Check = DriverCard.DriverChecks.HaveUser, ParamName = "HaveUser" },
            new DriverCard.KeyActionPair { Check = DriverCard.DriverChecks.CurrentSpeed, ParamName = "MySpeed"  },
        };

        return test1;
    }

    /// <summary>
    /// The vessel hears about the outgoing occupant before the incoming one, and both happen before
    /// base.SetOccupant replaces myOccupant, which is why myOccupant still names the previous
    /// occupant here.
    /// </summary>
    protected override void SetOccupant(Combatant_Base inOccupant)
    {
        if (LinkedVessel)
        {
            if (myOccupant)
            {
                LinkedVessel.UserLeavesLinkedSeat(myOccupant);
            }
            if (inOccupant)
            {
                LinkedVessel.UserEntersLinkedSeat(inOccupant);
            }
        }
        base.SetOccupant(inOccupant);
    }

    public override bool DisableAimReticle()
    {
        // The reticle is disabled unless AimReticleOn is set.
        return !AimReticleOn;
    }
}
