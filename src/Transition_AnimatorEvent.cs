using UnityEngine;

public class Transition_AnimatorEvent : MonoBehaviour //attached to an anmimation
{
	Transitions_Main myLinkedTransition;
	public Animator myAnim;
	void Awake()
	{
		myAnim = GetComponent<Animator>();
		// Unscaled time keeps the transition playing while timeScale is zero.
		myAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
	}
	public void StartAnim(Transitions_Main inTransitionParent)
	{
		myLinkedTransition = inTransitionParent;
		myAnim.SetTrigger("start");
	}
	/// <summary>
	/// Animation event. StartAnim must run first, or the linked transition is null.
	/// </summary>
	public void TransitionHits()
	{
		//when the animation is at the peak and changes colors or whatever
		myLinkedTransition.RunTask_Ready();
	}
	public void TransitionEnds()
	{
		myLinkedTransition.RunTask_Complete();
	}
}
