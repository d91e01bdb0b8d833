/*
 * Queues animation clip overrides for a combatant and later writes them into that character's
 * AnimatorOverrideController in one pass. InsertNew hands each clip and state to the animator's
 * AddAnimationtoQueue; the dictionary form also schedules an AutoQueueTicketRedeemer. Redeeming
 * during LateUpdate is deferred: the redeemer component's next Update redeems with the phase check
 * skipped and then removes itself. Each ticket's state is mapped to that state's default clip,
 * which becomes the override key. The queue is then cleared. The two static lists are shared by
 * every character.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationQueueTicket
{
	public AnimationClip myClip;
	public Catalog_Animations.OverrideStates myState;

	/// <summary>
	/// Reusable buffer for the multi-ticket branch; it is cleared at the start of each such pass.
	/// </summary>
	private static List<System.Collections.Generic.KeyValuePair<AnimationClip, AnimationClip>> allOverrides = new List<System.Collections.Generic.KeyValuePair<AnimationClip, AnimationClip>>();
	/// <summary>
	/// Points at the queue of the character most recently redeemed, and that list is emptied at the
	/// end of the pass.
	/// </summary>
	private static List<AnimationQueueTicket> tickets;

	public AnimationQueueTicket(AnimationClip inClip, Catalog_Animations.OverrideStates inState)
	{
		myClip = inClip;
		myState = inState;

	}

	public static void InsertNew(Combatant_Base inChar, AnimationClip inClip, Catalog_Animations.OverrideStates inState)
	{
		inChar.myAnimator.AddAnimationtoQueue(inClip, inState);
	}

	public static void InsertNew(Combatant_Base inChar, Dictionary<Catalog_Animations.OverrideStates, AnimationClip> inList)
	{
		foreach(Catalog_Animations.OverrideStates ovr in inList.Keys)
		{
			InsertNew(inChar, inList[ovr], ovr);
		}
		// Scheduling after queuing means the clips get applied on a later Update even if no caller
		// redeems them; SetPending adds at most one redeemer per character.
		AutoQueueTicketRedeemer.SetPending(inChar);
	}	

	public static void RedeemAllAnimationQueueTickets(Combatant_Base inChar) {
		RedeemAllAnimationQueueTickets(inChar, false);
	}

	public static void RedeemAllAnimationQueueTickets(Combatant_Base inChar, bool ignoreUpdatePhase)
	{
		if (inChar.myAnimator_Character && inChar.myAnimator_Character.myAnimationQueue.Count > 0)
		{
			// Changing overrides is not done during LateUpdate: the queue is left intact and
			// redemption is pushed to the redeemer's next Update.
			if (!ignoreUpdatePhase && CodePhaseTracker.currentPhase == CodePhaseTracker.CodePhase.LateUpdate)
			{
				AutoQueueTicketRedeemer.SetPending(inChar);
				return;
			}
			inChar.myAnimator_Character.ResetSnapPositions();
			inChar.myAnimator_Character.ResetPivotPositions();
			AnimatorOverrideController aoc = inChar.myAnimator_Character.myOverride;
			tickets = inChar.myAnimator_Character.myAnimationQueue;
			
			// With one ticket the indexer is enough. Otherwise every pair is sent in a single
			// ApplyOverrides call, e.g. two tickets become [(default A, clip1), (default B,
			// clip2)].
			if (inChar.myAnimator_Character.myAnimationQueue.Count == 1)
			{
				aoc[Catalog_Animations.DefaultAnimatorClips[tickets[0].myState]] = tickets[0].myClip;
			}
			else
			{
				allOverrides.Clear();
				for(int index = 0; index < tickets.Count; index++)
				{
					// The key is the state's default clip itself, as in the single-ticket branch.
					allOverrides.Add(new System.Collections.Generic.KeyValuePair<AnimationClip, AnimationClip>(Catalog_Animations.DefaultAnimatorClips[tickets[index].myState], tickets[index].myClip));
				}
				aoc.ApplyOverrides(allOverrides);
			}
			// Clearing prevents a later call from reapplying the same clips; with an empty queue
			// the guard above makes redemption a no-op.
			inChar.myAnimator_Character.myAnimationQueue.Clear();
			inChar.myAnimator_Character.FinalizeAvatar_DISABLED();
		}
		
	}

	/// <summary>
	/// True only when the Base core state is playing, layers 0 and 1 are not transitioning, and
	/// either considerModState is true or ModStates.None is playing.
	/// </summary>
	public static bool ReturnSafeToRedeemTicket(Combatant_Base inChar, bool considerModState)
	{
		if (Anim_EventHandler.IsStatePlaying(inChar, Anim_EventHandler.CoreStates.Base))
		{
			if (considerModState || Anim_EventHandler.IsStatePlaying(inChar, Anim_EventHandler.ModStates.None))
			{
				if (Anim_EventHandler.NotInTransition(inChar, 0))
				{
					return Anim_EventHandler.NotInTransition(inChar, 1);
				}
			}
		}
		return false;
	}
}

/// <summary>
/// A one-shot component that redeems a character's queued tickets on its first Update.
/// </summary>
public class AutoQueueTicketRedeemer : MonoBehaviour
{
	public Combatant_Base myChar;
	
	private void Update()
	{
		AnimationQueueTicket.RedeemAllAnimationQueueTickets(myChar, true);
		// Once destroyed, the myQueueRedeemer reference tests false under Unity's object equality,
		// so SetPending can attach a new redeemer later.
		Destroy(this);
	}
	
	public static void SetPending(Combatant_Base inChar)
	{
		// An existing redeemer already covers everything queued, so a second one is not added.
		if (inChar.myAnimator_Character.myQueueRedeemer)
		{
			return;
		}
		inChar.myAnimator_Character.myQueueRedeemer = inChar.gameObject.AddComponent<AutoQueueTicketRedeemer>();
		inChar.myAnimator_Character.myQueueRedeemer.myChar = inChar;
	}
}
