/*
 * Shows one DataObject as an icon in a UI_ItemList menu: CreateIcon clones the instance it is
 * called on as a template, copies its layout and fills in sprite, colours, name and cost. The
 * filter, limbo, equipped and started-owned setters store a flag and also add or remove the item
 * in the matching collection on myList, so both stay in step. SelectMe grows the frame by 50 by 20
 * and DeselectMe shrinks it by the same amount, so calls must alternate or the size drifts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemIcon : UI_Ref_Storage
{
	public bool AmFilteredOff
	{
		get
		{
			return this.filteredOffValue > 0;
		}
	}

	public void ToggleOn(bool amOn)
	{
		// Any positive value counts as filtered off; switching on resets it to 0.
		this.filteredOffValue = ((!amOn) ? 9999 : 0);
	}

	public bool AmUnavailable
	{
		get
		{
			return this.filteredUnavailableValue > 0;
		}
	}

	public void ToggleAvailable(bool amOn)
	{
		this.filteredUnavailableValue = ((!amOn) ? 999999 : 0);
	}

	/// <summary>
	/// Returns whatever the SalesLimbo collection's Add or Remove reports.
	/// </summary>
	public bool SetLimbo_Sales(bool inLimbo)
	{
		this.amSalesLimbo = inLimbo;
		bool result;
		if (inLimbo)
		{
			result = this.myList.SalesLimbo.Add(this.myData);
		}
		else
		{
			result = this.myList.SalesLimbo.Remove(this.myData);
		}
		return result;
	}

	public bool SetLimbo_Purchase(bool inLimbo)
	{
		this.amPurchaseLimbo = inLimbo;
		bool result;
		if (inLimbo)
		{
			result = this.myList.PurchaseLimbo.Add(this.myData);
		}
		else
		{
			result = this.myList.PurchaseLimbo.Remove(this.myData);
		}
		return result;
	}

	public void EquipMe(bool inEquip)
	{
		this.amEquipped = inEquip;
		if (inEquip)
		{
			this.myList.EquippedItems.Add(this.myData);
		}
		else
		{
			this.myList.EquippedItems.Remove(this.myData);
		}
	}

	public void SetStartedOwned(bool inOwned)
	{
		this.amStartedOwned = inOwned;
		if (inOwned)
		{
			this.myList.StartedOwned.Add(this.myData);
		}
		else
		{
			this.myList.StartedOwned.Remove(this.myData);
		}
	}

	private void Init(DataObject inData, int inIndex, bool amOwned)
	{
		this.myData = inData;
		// Links the data back to this icon so the two can find each other.
		inData.linkedIcon = this;
		this.myIndex = inIndex;
		this.mySortValue = this.myData.ReturnSortOrder();
		// In cash menus the cost label is shown and the priority-skill badge is hidden; in other
		// currencies it is the reverse.
		bool flag = UI_PlayerMenu.currentPlayerMenu.CurrentMenuData.Currency == Market_Main.Currency.Cash;
		this.Images[0].sprite = inData.ReturnMenuIcon();
		this.Images[0].color = inData.ReturnMenuIconColor();
		this.Images[1].enabled = false;
		this.Images[4].enabled = (!flag && inData.AmType_Skill() && inData.MyCard_Skill().PrioritySkill);
		this.Text[0].text = inData.ReturnMenuIconName();
		this.Text[1].text = ((!flag) ? string.Empty : inData.ReturnCostString(amOwned));
		// An empty cost string hides the cost label entirely.
		this.Text[1].enabled = (this.Text[1].text != string.Empty);
	}

	public UI_ItemIcon CreateIcon(DataObject inData, int inIndex, bool amOwned)
	{
		UI_ItemIcon ui_ItemIcon = UnityEngine.Object.Instantiate<UI_ItemIcon>(this);
		// Layout is copied from the template before Init fills in the content.
		UI_Ref_Storage.MatchNewToOriginal(ui_ItemIcon.transform, base.transform);
		ui_ItemIcon.Init(inData, inIndex, amOwned);
		return ui_ItemIcon;
	}

	public void DestroyMe()
	{
		this.amDestroyed = true;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void DeselectMe()
	{
		// Skipped once DestroyMe has run; SelectMe has no such check.
		if (this.amDestroyed)
		{
			return;
		}
		this.Text[0].fontStyle = FontStyle.Normal;
		Transform transform = this.Text[0].transform;
		Vector3 one;
		this.Text[1].transform.localScale = (one = (this.Text[2].transform.localScale = Vector3.one));
		transform.localScale = one;
		this.UpdateColor(false);
		this.Transforms[0].sizeDelta -= new Vector2(50f, 20f);
	}

	public void SelectMe()
	{
		this.Text[0].fontStyle = FontStyle.Bold;
		Transform transform = this.Text[0].transform;
		Transform transform2 = this.Text[1].transform;
		Transform transform3 = this.Text[2].transform;
		Vector3 one;
		Vector3 vector = new Vector3(1.1f, 1.2f, 1f);
		transform3.localScale = vector;
		transform2.localScale = (one = vector);
		transform.localScale = one;
		this.UpdateColor(true);
		this.Transforms[0].sizeDelta += new Vector2(50f, 20f);
	}

	public void SetColor(int newColor, bool amSelected)
	{
		this.selectColor = newColor;
		this.UpdateColor(amSelected);
	}

	private void UpdateColor(bool amSelected)
	{
		// Colors holds pairs of unselected and selected shades, so selectColor 2 while selected
		// reads index 5.
		this.Images[2].color = this.Colors[this.selectColor * 2 + ((!amSelected) ? 0 : 1)];
		this.Images[3].color = Color.Lerp(this.Images[2].color, Color.black, 0.75f);
		// The name turns grey only when the icon is unselected and selectColor is 4.
		this.Text[0].color = ((amSelected || this.selectColor != 4) ? Color.white : Color.grey);
		// The cost text is blended halfway toward white, or toward pale green when selectColor is
		// 0.
		this.Text[1].color = Color.Lerp(this.Images[2].color, (this.selectColor != 0) ? Color.white : ((Color.green + Color.white) / 2f), 0.5f);
		this.Images[4].color = this.Images[2].color * 1.2f;
	}

	public DataObject myData;

	public UI_ItemList myList;

	[HideInInspector]
	public int myIndex;

	private int selectColor;

	public float mySortValue;

	public int filteredOffValue;

	public int filteredUnavailableValue;

	public bool amSalesLimbo;

	public bool amPurchaseLimbo;

	public bool amEquipped;

	public bool amStartedOwned;

	[HideInInspector]
	public bool amDestroyed;
}
