/*
 * Base class for behaviours attached to a held item. Unity's Awake, Start and LateUpdate call the
 * OnAwake, Init and BaseUpdate hooks that subclasses override. SetRoom and the held or unheld
 * notifications come from outside.
 */
using UnityEngine;

public class Item_Addon : MonoBehaviour
{
	public float StowedLengthOverride = -1f;

	protected bool beingHeld;

	public Item_Held myItem;

	private void Awake()
	{
		OnAwake();
	}

	protected virtual void OnAwake()
	{
		if ( !myItem )
		{
			myItem = GetComponent<Item_Held>();
		}
		// If no Item_Held is assigned or found on this object, the addon removes itself.
		if ( !myItem )
		{
			Destroy( this );
			return;
		}
		myItem.myItemAddon = this;
	}

	private void Start()
	{
		Init();
	}

	protected virtual void Init()
	{
	}

	private void LateUpdate()
	{
		BaseUpdate();
	}

	protected virtual void BaseUpdate()
	{
	}

	public virtual void SetRoom( Room_Main inRoom )
	{
	}

	public virtual void ItemNowHeld()
	{
		beingHeld = true;
	}

	public virtual void ItemNowUnheld()
	{
		beingHeld = false;
	}

	public virtual void SetMenuAddon()
	{
	}

	private void OnEnable()
	{
		// Sends the held notification again after re-enabling, because subclasses turn off sounds
		// and effects while the addon is disabled.
		if ( beingHeld )
		{
			ItemNowHeld();
		}
	}
}
