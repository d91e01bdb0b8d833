/*
 * Shows a world-space bar for a combatant's tacbar value. The prefab is chosen by the character's
 * subSkill_TacBar, and the bar is parented to the combatant. UpdateTacBarVisual creates the bar on
 * its first call and flashes it on every call. Each LateUpdate places the bar between the owner
 * and its aim, eases the fill toward the tacbar minus trauma, and fades or restores alpha. The bar
 * destroys itself when alpha reaches 0, or when the owner no longer points to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Interface_Tacbar : MonoBehaviour
{
	/// <summary>
	/// Starting above 1 lengthens the fade: at the idle rate of 0.05, reaching 0 from 1.4 takes 28
	/// units of real time.
	/// </summary>
	private static float maxAlpha = 1.4f;

	/// <summary>
	/// Indexed by subSkill_TacBar; entry 0 is fully transparent.
	/// </summary>
	public static Color[] tacColors = new Color[4]
	{
		Color.clear,
		new Color(0f, 1f, 0.58f),
		new Color(0f, 0.91f, 1f),
		new Color(0f, 0.55f, 1f)
	};

	private float myAlpha = 0.1f;

	private Combatant_Base myOwner;

	private Color myColor1;

	private Color myColor2;

	private float lastHitTimer;

	public Image myOutlineUI;

	public Image myFillUI;

	public Image myFillBG;

	public Image myFillHit;

	private Transform myTransform;

	public static void UpdateTacBarVisual(Combatant_Base inChar)
	{
		// A max of 0 or less means there is no bar, and it also avoids dividing by zero.
		if (inChar.myData.myTacbarMax <= 0f)
		{
			return;
		}
		float fillAmount = inChar.myData.myTacbar / inChar.myData.myTacbarMax;
		if (!inChar.myPersonalInterface.myTacBarVisual)
		{
			CreateTacBarVisual(inChar);
		}
		else
		{
			// An existing bar keeps its current fill, so the flash doesn't make the fill jump.
			fillAmount = inChar.myPersonalInterface.myTacBarVisual.myFillUI.fillAmount;
		}
		inChar.myPersonalInterface.myTacBarVisual.UpdateBar(fillAmount);
	}

	public static void CreateTacBarVisual(Combatant_Base inChar)
	{
		(Object.Instantiate(Resources.Load("GUI/TacBar_v" + inChar.myType_Character.subSkill_TacBar), inChar.transform.position, Quaternion.LookRotation(inChar.transform.position - Cam_Main.gameCam.transform.position)) as GameObject).GetComponent<Interface_Tacbar>().Init(inChar);
	}

	public void Init(Combatant_Base inChar)
	{
		myTransform = base.transform;
		myOwner = inChar;
		inChar.myPersonalInterface.myTacBarVisual = this;
		myColor1 = tacColors[inChar.myType_Character.subSkill_TacBar];
		myColor2 = Color.Lerp(myColor1, Color.white, 0.85f);
		myTransform.SetParent(inChar.myTransform);
		myTransform.localScale = Vector3.one * 1.75f;
		SetBarValues();
	}

	public void UpdateBar(float setFillToAmount)
	{
		lastHitTimer = (myOwner.amPlayer ? 120 : 45);
		// An overbright white flash, which SetBarValues eases back to the owner's colours.
		myFillUI.color = Color.white * 5f;
		myOutlineUI.color = Color.white * 5f;
		myFillUI.fillAmount = setFillToAmount;
		myAlpha = maxAlpha;
	}

	private void SetBarValues()
	{
		myTransform.position = myOwner.myTransform.position;
		// Offset 0.65 units from the owner toward where it is aiming.
		myTransform.position += (myOwner.aim_Intended - myOwner.myTransform.position).normalized * 0.65f;
		myTransform.rotation = Quaternion.LookRotation(myOwner.myTransform.up, myOwner.myTransform.position - myTransform.position);
		// Tilt toward the camera grows as the view levels out: 0 degrees looking straight down,
		// -35 degrees looking horizontally.
		myTransform.Rotate(Cam_Main.gameCam.myTransform.right, (1f - Vector3.Dot(Cam_Main.gameCam.myTransform.forward, Vector3.down)) * -35f, Space.World);
		float fillSpeed = (myOwner.myTacTrauma > 0f) ? 0.3f : 0.025f;
		// E.g. tacbar 60, trauma 20, max 100 gives 0.4. The hit layer eases to 0.6, showing the
		// chunk that trauma is taking.
		float targetFill = (myOwner.myData.myTacbar - myOwner.myTacTrauma) / myOwner.myData.myTacbarMax;
		myFillUI.fillAmount = Mathf.MoveTowards(myFillUI.fillAmount, targetFill, Game_Manager.timeReal * fillSpeed);
		myFillBG.fillAmount = 1f - myFillUI.fillAmount;
		myFillHit.fillAmount = Mathf.MoveTowards(myFillHit.fillAmount, myOwner.myData.myTacbar / myOwner.myData.myTacbarMax, Game_Manager.timeReal * 0.3f);
		// A dying owner fades the bar faster; trauma or a fill still moving brings it back, capped
		// at maxAlpha.
		if (myOwner.HaveRunKillMe || myOwner == null)
		{
			myAlpha -= Game_Manager.timeReal * 0.2f;
		}
		else if (myOwner.myTacTrauma > 0f || !myFillUI.fillAmount.Equals(targetFill))
		{
			myAlpha = Mathf.Min(maxAlpha, myAlpha + Game_Manager.timeReal * 0.1f);
		}
		else
		{
			myAlpha -= Game_Manager.timeReal * 0.05f;
		}
		if (myAlpha <= 0f)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		Color color = myColor1;
		color.a = myAlpha;
		myFillUI.color = Color.Lerp(myFillUI.color, color, Game_Manager.timeReal * 0.5f);
		color = myColor2;
		color.a = myAlpha * 2f;
		myOutlineUI.color = Color.Lerp(myOutlineUI.color, color, Game_Manager.timeReal * 0.5f);
		color = myFillBG.color;
		color.a = myAlpha;
		myFillBG.color = Color.Lerp(myFillBG.color, color, Game_Manager.timeReal * 0.5f);
		color = myFillHit.color;
		// The hit layer is visible only while trauma is active.
		color.a = ((myOwner.myTacTrauma > 0f) ? 1 : 0);
		myFillHit.color = color;
	}

	private void LateUpdate()
	{
		// The bar ends when its owner is gone or a newer bar has replaced it.
		if (!myOwner || myOwner.myPersonalInterface.myTacBarVisual != this)
		{
			EndMe();
			return;
		}
		lastHitTimer -= Game_Manager.timeReal;
		SetBarValues();
	}

	public void EndMe()
	{
		base.enabled = false;
		Object.Destroy(base.gameObject);
	}
}
