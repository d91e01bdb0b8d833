/*
 * Drives one health-block icon in the UI. It is cloned from a prefab and styled from the block's
 * card, then configured by ResetCorpusStatus, which sets its size, broken state and whether it is
 * enabled. While enabled, Update fades the hit flash, shakes the icon in proportion to the public
 * damagePercent field and runs the heal update chosen by SetUpdateType. FlashHitCorpus and
 * BreakEffect add the flash and the particle effects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SubClass
{
	public class CorpusBlockUI : MonoBehaviour
	{
		public static CorpusBlockUI CreateCorpusIcon(CorpusBlockUI inPrefab, Health_Manager.CorpusBlock inCorpus, int i)
		{
			CorpusBlockUI component = UnityEngine.Object.Instantiate<GameObject>(inPrefab.gameObject).GetComponent<CorpusBlockUI>();
			// The clone copies the prefab's layout.
			UI_Ref_Storage.MatchNewToOriginal(component.transform, inPrefab.transform);
			component.Init(inCorpus, i);
			return component;
		}

		public void Init(Health_Manager.CorpusBlock inCorpus, int i)
		{
			this.myFillImage.sprite = inCorpus.myCard.ReturnCorpusIcon(i);
			this.myBorderImage.color = inCorpus.myCard.BorderColor;
			this.myArrow.color = Color.Lerp(inCorpus.myCard.BorderColor, Color.white, 0.5f);
			this.linked_HitFX = inCorpus.myCard.HurtEffect;
			this.linked_BrokeFX = inCorpus.myCard.DestroyEffect;
			this.SetUpdateType(false);
			// Icons start disabled, and ResetCorpusStatus turns on only the active one.
			base.enabled = false;
		}

		public void FlashHitCorpus()
		{
			// RefreshMe toggles the object, which runs OnDisable and clears the flash. That is why
			// it must run before the flash colour is set.
			this.RefreshMe();
			// The colour is scaled in every channel, including alpha. For example, damage 0.5
			// gives white × 2.
			this.myFlashImage.color = Color.white * (1f + this.damagePercent * 2f);
			// A hit effect is spawned only while no earlier one still exists.
			if (!this.myHitFX && this.linked_HitFX)
			{
				this.myHitFX = UnityEngine.Object.Instantiate<ParticleSystem>(this.linked_HitFX, this.myRectTransform.position, this.myRectTransform.rotation, this.myRectTransform.parent).GetComponent<ParticleSystem>();
				ParticleSystem.MainModule main = this.myHitFX.main;
				main.startColor = this.myBorderImage.color;
			}
		}

		public void BreakEffect()
		{
			if (this.linked_BrokeFX)
			{
				this.myBrokeFX = UnityEngine.Object.Instantiate<ParticleSystem>(this.linked_BrokeFX, this.myRectTransform.position, this.myRectTransform.rotation, this.myRectTransform.parent).GetComponent<ParticleSystem>();
				ParticleSystem.MainModule main = this.myBrokeFX.main;
				main.startColor = this.myBorderImage.color;
			}
		}

		private void Update()
		{
			if (this.myFlashImage.color != CorpusBlockUI.InvisColor)
			{
				// The fade rate is at least 0.1, and is 0.2 at damage 0.8, scaled by real frame
				// time.
				this.myFlashImage.color = Color.Lerp(this.myFlashImage.color, CorpusBlockUI.InvisColor, Mathf.Max(0.25f * this.damagePercent, 0.1f) * Game_Manager.timeReal);
			}
			// For the focused character at half damage or more, a dark flash with alpha equal to
			// the damage restarts each time the previous one fades out.
			if (this.amFocusCharacter && this.damagePercent >= 0.5f && this.myFlashImage.color.a <= 0.05f)
			{
				this.myFlashImage.color = CorpusBlockUI.FlashColor * this.damagePercent;
			}
			// The sentinel equals Vector3.zero, so shaking applies only once a non-zero start
			// position has been captured. The amplitude is 1.25 × damage × scale at 10% damage or
			// more, and zero below that.
			if (this.myStartPos != Vector3.zero * 9999f)
			{
				this.myRectTransform.localPosition = this.myStartPos + ((this.damagePercent >= 0.1f) ? 1.25f : 0f) * this.damagePercent * this.myRectTransform.localScale.x * (Vector3.left * (float)PriteVan.randNum(-10, 10) / 10f + Vector3.up * (float)PriteVan.randNum(-10, 10) / 10f);
			}
			this.myUpdateMethod_Healing();
		}

		public void SetUpdateType(bool displayHealEffects)
		{
			this.myUpdateMethod_Healing = (displayHealEffects ? new CorpusBlockUI.UpdateMethod(this.Update_ActivePlayerCorpus) : new CorpusBlockUI.UpdateMethod(this.Update_OtherCorpus));
		}

		private void Update_ActivePlayerCorpus()
		{
			// Mathf.Lerp clamps its input, so healTimePercent 0.25 gives a fill of 0.55, and 0.5
			// or more gives 0.
			this.myTimerFill.fillAmount = ((this.damagePercent <= 0f) ? 0f : Mathf.Lerp(1.1f, 0f, this.healTimePercent * 2f));
			// A partial fill fades towards half-transparent black, and any other fill fades to
			// clear.
			this.myTimerFill.color = Color.Lerp(this.myTimerFill.color, (this.myTimerFill.fillAmount > 0f && this.myTimerFill.fillAmount < 1f) ? ((Color.black + Color.clear) / 2f) : Color.clear, 0.05f * Game_Manager.timeReal);
			// Arrow speed is 1 at half heal time, -4 at 0 and 6 at 1.
			this.myHealAnimator.SetFloat("ArrowSpeed", 1f + (this.healTimePercent - 0.5f) * 10f);
			this.myHealAnimator.SetBool("HealWait", this.healTimePercent > 0f && this.healTimePercent <= 0.5f);
			this.myHealAnimator.SetBool("AmInjured", this.damagePercent > 0f);
		}

		private void Update_OtherCorpus()
		{
		}

		private void OnDisable()
		{
			// Clearing the flash and restoring the position keeps a disabled icon from staying lit
			// or displaced.
			this.myFlashImage.color = Color.clear;
			this.myRectTransform.localPosition = this.myStartPos;
		}

		public void ResetCorpusStatus(bool amActive, bool amBroken, bool canBreakEffect)
		{
			if (!this.myFill)
			{
				return;
			}
			// The break effect plays only when a still-visible fill becomes broken.
			if (canBreakEffect && amBroken && this.myFill.gameObject.activeSelf)
			{
				this.BreakEffect();
			}
			this.damagePercent = 0f;
			this.healTimePercent = 0f;
			this.myFill.gameObject.SetActive(!amBroken);
			this.myFill.localScale = Vector3.one;
			// The active block is drawn at 1.05 scale and inactive blocks at 0.85.
			this.myRectTransform.localScale = (amActive ? (Vector3.one * 1.05f) : (Vector3.one * 0.85f));
			base.enabled = amActive;
			this.myHealAnimator.Play("Off");
			this.myHealAnimator.SetBool("AmInjured", false);
			this.myHealAnimator.SetBool("HealWait", false);
			this.myTimerFill.gameObject.SetActive(amActive && !amBroken);
			this.myTimerFill.fillAmount = 0f;
			this.RefreshMe();
		}

		private void RefreshMe()
		{
			// The start position is captured once, from the first refresh, and the shake offsets
			// from it.
			if (this.myStartPos == Vector3.zero * 9999f)
			{
				this.myStartPos = this.myRectTransform.localPosition;
			}
			base.gameObject.SetActive(false);
			base.gameObject.SetActive(true);
		}

		public RectTransform myRectTransform;

		public RectTransform myFill;

		public Image myBorderImage;

		public Image myFillImage;

		public Image myFlashImage;

		private ParticleSystem linked_HitFX;

		private ParticleSystem linked_BrokeFX;

		private ParticleSystem myHitFX;

		private ParticleSystem myBrokeFX;

		public Image myTimerFill;

		public Image myArrow;

		public Animator myHealAnimator;

		public float damagePercent;

		public float healTimePercent;

		public bool amFocusCharacter;

		public static Color FlashColor = Color.black;

		public static Color InvisColor = new Color(1f, 0f, 0f, 0f);

		/// <summary>
		/// This sentinel value still equals Vector3.zero.
		/// </summary>
		public Vector3 myStartPos = Vector3.zero * 9999f;

		private CorpusBlockUI.UpdateMethod myUpdateMethod_Healing;

		private delegate void UpdateMethod();
	}
}
