/*
 * Per-part hit component that caches its rigidbody, collider and transform on Awake and derives
 * the vital and weak flags from Vitality. Subclasses override Init, which runs from Start, and
 * call PostInit to register with myOwner. By default HitMe accepts every hit.
 */
using UnityEngine;

using UnityEngine.Events;
using SubClass;



public class PartLogger : MonoBehaviour
{
	[HideInInspector] public Char_PartLogger myType_Char;
	[HideInInspector] public Auto_PartLogger myType_Auto;
	[HideInInspector] public Target_Object myOwner;
	
	public ModelParts PartType = ModelParts.Body;
	public enum PartVitality
	{
		Invincible,
		Intangible,
		Normal,
		Weak,
	}
	public PartVitality Vitality = PartVitality.Normal;
	private bool amVital;
	private bool amWeak;
	
	[Header("0 = None, +-1 = Modify, 2+ = Super Gore")]
	public float GoreMultiplier = 1.0f;
	public float armorMultiplier = 1.0f;
	public float armorMultiplier_InRagdoll = 1.0f;

	public GameObject HitEffect;
	public bool PlayWeakSpotHit = false;
	public bool UseCustomHitSound = true;
	public bool IgnoreNoPain = false;
	public bool AmVital { get { return amVital; } }
	public bool AmWeak { get { return amWeak; } }
	[HideInInspector] public Transform myTransform;
	[HideInInspector] public Rigidbody myRigidbody;
	[HideInInspector] public Collider myCollider;
	[HideInInspector] public SpraySpurt myBloodSpurt;
	void Awake ()
	{
		myRigidbody = GetComponent<Rigidbody> ();
		myTransform = transform;
		myCollider = GetComponent<Collider> ();
		// Only Normal and Weak parts count as vital; Invincible and Intangible do not. Every weak
		// part is also vital.
		amVital = Vitality == PartVitality.Normal || Vitality == PartVitality.Weak;
		amWeak = Vitality == PartVitality.Weak;
	}

	void Start ()
	{
		Init();
	}

	protected virtual void Init ()
	{
		
	}

	protected void PostInit ()
	{
		// myOwner has to be assigned before this runs.
		myOwner.RegisterPartLogger(this);
	}
	public virtual bool HitMe (HitData inHit)
	{
		return true;
	}
}
