/*
 * Shows the held weapon and its ammunition in a HUD bar. AttachWeapon links a weapon and its
 * owner, then builds a stripped, static copy of the weapon as the icon and rebuilds the magazine
 * icons. It also writes the ammo digits and names. UpdateAmmo and UpdateMags read the linked
 * weapon and character, so they need an attached weapon. They also need an owner: UpdateMags shows
 * no icons without one, and UpdateAmmo dereferences it. Each nested MagIcon reads the bar's
 * fractional magCount in its own Update to pick which fill image to show.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XInputDotNetPure;
using UnityEngine.SceneManagement;

public class UI_WeaponBar : MonoBehaviour
{
    public UI_Ref_Storage rectMagIcon;
    public GridLayoutGroup magLayoutGroup;
    public Text textAmmoPercent;
    public Text textAmmoType;
    public Text textWeaponName;
    public Text[] textAmmo = new Text[3];
    public GameObject placeholderWeapon;
    public GameObject placeholderMelee;

    public bool RotateObjectsPlacedHere = true;
    public bool ShowZeroValueAmmo = true;
    public Image TooManyMags;

    protected Item_Held myLinkedWeapon;
    protected Combatant_Base myLinkedChar;

    private GameObject myWeaponIcon;
    private static int maxMagsDisplayed = 8;

    private List<MagIcon> myMagIcons = new List<MagIcon>();
    private MagIcon myMagPlaceholder;
    protected float magCount;

    public Material[] ItemMaterials;
    public GameObject AmmoSplat;
    
    private string thisAmmo;
    private int totalAmmo;
    int lastMaterialIndex = 0;
    public void InitWeaponBar(Item_Held inWeapon)
    {
        // The placeholders stay as position and size templates for CreateWeapon. Only the cloned
        // icon is visible.
        placeholderWeapon.SetActive(false);
        placeholderMelee.SetActive(false);
        AttachWeapon(inWeapon);
    }
    public void AttachWeapon(Item_Held inWeapon)
    {
        // A missing weapon, or a weapon with no owner, hides the bar instead.
        if (!inWeapon || !inWeapon.myOwner)
        {
            DetatchWeapon();
            return;
        }
        // Re-attaching the same weapon returns early, so the icon is not rebuilt.
        if (inWeapon == myLinkedWeapon) { return; }

        if (myLinkedWeapon)
        {
            myLinkedWeapon.WeaponBar_DisconnectMe();
        }

        inWeapon.WeaponBar_ConnectMe(this);
        myLinkedWeapon = inWeapon;
        myLinkedChar = inWeapon.myOwner;

        gameObject.SetActive(true);
        myLinkedWeapon = inWeapon;

        // This order matters. CreateWeapon needs myLinkedChar for HaveAmmo, and the text methods
        // need both links set.
        CreateWeapon(inWeapon);
        ResetMags();
        UpdateAmmo();
        SetNames();

    }
    public void DetatchWeapon()
    {
        if (myLinkedWeapon)
        {
            myLinkedWeapon.WeaponBar_DisconnectMe();
        }

        myLinkedWeapon = null;
        myLinkedChar = null;
        // myLinkedChar is null by this point, so this always hides the bar.
        gameObject.SetActive(myLinkedChar);

    }
    public void UpdateAmmo()
    {

        int DigitCount = textAmmo.Length;
        float PercentFull = 1;
        bool HaveAmmo = myLinkedWeapon.HaveAmmo(myLinkedChar);

        // Melee shows a three-character percentage. For example, 0.07 becomes "7" and is padded to
        // "007". A negative maximum means no limit and shows "---".
        if (myLinkedWeapon.amRanged == false)
        {
            PercentFull = myLinkedWeapon.GetAmmoPercentFull();
            thisAmmo = Mathf.RoundToInt(PercentFull * 100).ToString();

            if (myLinkedWeapon.myMeleeAmmoMax < 0)
            {
                thisAmmo = "---";
                PercentFull = 1;
            }
            else
            {
                while (thisAmmo.Length < 3)
                {
                    thisAmmo = "0" + thisAmmo;
                }

            }
            totalAmmo = myLinkedWeapon.myMeleeAmmo;
            textAmmoPercent.gameObject.SetActive(myLinkedWeapon.myMeleeAmmoMax >= 0);

        }
        else        // if not melee, then ranged
        {

            // The cap is the largest number the digits can hold. With three Text fields, 0.99999 ×
            // 1000 floors to 999, so 1234 shows as 999.
            totalAmmo = Mathf.Min(myLinkedWeapon.amRanged.MyDisplayedAmmo(), Mathf.FloorToInt(0.99999f * Mathf.Pow(10, DigitCount)));
            thisAmmo = totalAmmo.ToString();

            while (thisAmmo.Length < DigitCount)
            {
                thisAmmo = "0" + thisAmmo;
            }
            thisAmmo = thisAmmo.Substring(0, DigitCount);
            textAmmoPercent.gameObject.SetActive(!ShowZeroValueAmmo);
        }

        // Digits are filled from the right, so textAmmo[0] is the ones place. "042" gives [0]="2",
        // [1]="4" and [2]="0".
        for (int i = 0; i < DigitCount; i++)
        {
            textAmmo[i].text = thisAmmo.Substring(DigitCount - i - 1, 1);
            if (myLinkedWeapon.myData.myWeaponTraits.Contains(WeaponTraits.CannotPickUp))
            {
                textAmmo[i].color = Color.red;
            }
            else
            {
                if (myLinkedWeapon.amRanged)
                {
                    textAmmo[i].color = !HaveAmmo && ShowZeroValueAmmo ? Color.red : ReturnColorByAmmo(totalAmmo, i);
                } else
                {
                    // Doubling the percentage keeps the text white from 50% full upward and fades
                    // it to red toward empty.
                    textAmmo[i].color = Color.Lerp(Color.red, Color.white, PercentFull * 2);
                }
            }
            
        }
        textWeaponName.color = Color.Lerp(textAmmo[0].color, Color.black + Color.white * 0.25f, 0.5f);
        textAmmoPercent.color = Color.Lerp(textAmmo[0].color, Color.black, 0.25f);

        // Material 0 is normal. Material 1 means no ammo (when zero ammo is shown) or a
        // CannotPickUp weapon. Material 2 means a ranged weapon whose myAmmo is 0 while HaveAmmo
        // is still true.
        int thisIndex = ((HaveAmmo || !ShowZeroValueAmmo) && !myLinkedWeapon.myData.myWeaponTraits.Contains(WeaponTraits.CannotPickUp) ? (!myLinkedWeapon.amRanged || myLinkedWeapon.amRanged.myAmmo > 0 ? 0 : 2) : 1);

        // The material and reticle refresh happen only when the index changes. The refresh runs
        // only for a player's hand 0 weapon.
        if (lastMaterialIndex != thisIndex)
        {
            Effects_ObjectVisuals.ApplyMaterial(gameObject, ItemMaterials[thisIndex], gameObject.layer, true);
            if (myLinkedChar.myController.AmType_Player() && myLinkedWeapon.heldHand == 0)
            {
                myLinkedChar.myController.myType_Player.myTargetReticle.RefreshSweetSpotVisible();
            }
        }
        lastMaterialIndex = thisIndex;
    }
    Color ReturnColorByAmmo(int inAmmo, int inTensSpot)
    {
        // Leading zeros turn gray. With ammo 42, place 2 is gray (42 < 100) and place 1 is white.
        // Zero ammo grays every digit.
        return inAmmo == 0 || (inTensSpot >= 0 && inAmmo < Mathf.Pow(10, inTensSpot)) ? Color.gray : Color.white;
    }
    void SetNames()
    {

        textWeaponName.text = myLinkedWeapon.myData.myNameShort.ToUpper();
        // The ammo type appears only when its short name differs from the weapon's.
        textAmmoType.text = (myLinkedWeapon.amRanged && myLinkedWeapon.amRanged.myData.myAmmoData.myNameShort != myLinkedWeapon.myData.myNameShort ? myLinkedWeapon.amRanged.myData.myAmmoData.myNameShort : "");
    }
    void CreateWeapon(Item_Held inWeapon)
    {
        if (myWeaponIcon) { Destroy(myWeaponIcon); }
        if (inWeapon.notAWeapon) { return; }

        // Melee and shield weapons use the melee placeholder, and all others use the weapon
        // placeholder.
        GameObject thisPlaceholder = inWeapon.myStats.WeaponCategory == WeaponCategories.Melee || inWeapon.myStats.WeaponCategory == WeaponCategories.Shield ? placeholderMelee : placeholderWeapon;

        Item_Held NewWeapon = Instantiate(inWeapon, thisPlaceholder.transform.position, thisPlaceholder.transform.rotation, thisPlaceholder.transform.parent).GetComponent<Item_Held>();
        NewWeapon.name = "UI_" + NewWeapon.name;
        NewWeapon.gameObject.SetActive(true);
        NewWeapon.transform.localScale = placeholderWeapon.transform.localScale;
        Animator myAnimator = NewWeapon.GetComponent<Animator>();


        if(myAnimator)
        {

            // The first state jumps to its end, and the animator advances 100 seconds so the pose
            // settles. The animator is then removed, which freezes that pose.
            myAnimator.Play(0,0,1);
            if(!NewWeapon.HaveAdvancedAnimator())
            {
                myAnimator.SetBool("amHeld", true);
            }
            myAnimator.Update(100);
            Destroy(myAnimator);

        } 

        Item_SpecialAddon IAS = NewWeapon.GetComponent<Item_SpecialAddon>();
        if(IAS && IAS.HideOnStow) { IAS.HideOnStow.SetActive(true); }

        NewWeapon.tag = "Placeholder";
        // Unity's Destroy is deferred to the end of the frame, so later calls on NewWeapon in this
        // method still run.
        foreach(MonoBehaviour iMB in NewWeapon.GetComponentsInChildren<MonoBehaviour>(true))
        {
            Destroy(iMB);
        }
        if (RotateObjectsPlacedHere)
        {
            if (inWeapon.myStats.WeaponCategory == WeaponCategories.Thrown)
            {
                NewWeapon.transform.Rotate(Vector3.right, 90);
            }
            else if (inWeapon.myStats.WeaponCategory == WeaponCategories.Shield)
            {
                NewWeapon.transform.Rotate(Vector3.up, -80);
            }
        }


        Vector3 collSize = thisPlaceholder.GetComponent<BoxCollider>().size;
        float LengthToUse = 0;
        LengthToUse = Mathf.Max(inWeapon.myStats.Length_Full, LengthToUse);

        if (inWeapon.myStats.WeaponCategory == WeaponCategories.Thrown)
        {
            LengthToUse += 0.4f;
        }

        // On the weapon placeholder, the icon shifts forward by the collider depth minus the
        // weapon length. For example, depth 2 and length 1.5 give 0.5. On the melee placeholder,
        // it shifts down by the midpoint between (height − length) and 1. The shift is scaled by
        // 10 below.
        Vector3 nudge = (thisPlaceholder.GetInstanceID() == placeholderWeapon.GetInstanceID() ? thisPlaceholder.transform.forward * (collSize.z - LengthToUse) : -thisPlaceholder.transform.up * Mathf.Lerp(collSize.y - LengthToUse, 1, 0.5f));
       
        NewWeapon.transform.localPosition += nudge * 10;

        NewWeapon.RemovePointRenderers();
        myWeaponIcon = NewWeapon.gameObject;

        Destroy(NewWeapon.myAnimator);
        Destroy(NewWeapon.GetComponent<Rigidbody>());

        foreach (Effect_Room iER in NewWeapon.GetComponentsInChildren<Effect_Room>())
        {
            Destroy(iER.gameObject);
        }
        foreach (ParticleSystem iPS in NewWeapon.GetComponentsInChildren<ParticleSystem>())
        {
            Destroy(iPS);
        }
        if (NewWeapon.amChain)
        {
            foreach (CharacterJoint iCJ in NewWeapon.GetComponentsInChildren<CharacterJoint>())
            {
                Destroy(iCJ);
            }
            foreach (Rigidbody iRB in NewWeapon.GetComponentsInChildren<Rigidbody>())
            {
                Destroy(iRB);
            }
        }

        // Strip other rendereres
        foreach (Renderer iMR in NewWeapon.GetComponentsInChildren<Renderer>())
        {
            // Only renderers whose shared material has an _Outline property survive.
            if (!iMR.sharedMaterial || !iMR.sharedMaterial.HasProperty("_Outline"))
            {
                Destroy(iMR);
            }
        }

        Effects_ObjectVisuals.ApplyMaterial(myWeaponIcon, ItemMaterials[inWeapon.HaveAmmo(myLinkedChar) ? 0 : 1], thisPlaceholder.gameObject.layer, true);

        Destroy(NewWeapon);
    }

    public void ResetMags()
    {
        // Without a rectMagIcon, the placeholder is null and no magazine icons are ever made.
        myMagPlaceholder = MagIcon.SetPlaceholerMag(rectMagIcon, this);
        if (!myMagPlaceholder) { return; }
        while (myMagIcons.Count > 0)
        {
            Destroy(myMagIcons[0].gameObject);
            myMagIcons.RemoveAt(0);
        }
        UpdateMags();
    }
    public void UpdateMags()
    {
        if (!myMagPlaceholder) { return; }
        magCount = ReturnMagCount();

        if (TooManyMags)
        {
            TooManyMags.enabled = magCount > maxMagsDisplayed;
        }

        // Counts above 8 are clamped and flagged through the TooManyMags image.
        magCount = Mathf.Min(magCount, maxMagsDisplayed);

        // Icons are trimmed to ceil(count) and then added up to it. For example, 2.5 mags gives
        // three icons. New icons are inserted at the front of the list.
        while (Mathf.Ceil(magCount) < myMagIcons.Count)
        {
            Destroy(myMagIcons[0].gameObject);
            myMagIcons.RemoveAt(0);
        }

        while (magCount > myMagIcons.Count)
        {
            myMagIcons.Insert(0, MagIcon.NewMag (myMagPlaceholder));
        }

    }

    public float ReturnMagCount()
    {
        // Returns 0 without a character, or for non-ranged or thrown weapons. The value can be
        // fractional.
        return (myLinkedChar && myLinkedWeapon && myLinkedWeapon.amRanged && !myLinkedWeapon.amThrown ? myLinkedWeapon.amRanged.myExtraMags : 0);
    }


    public class MagIcon : MonoBehaviour
    {
        public GameObject magPlaceholder;
        public UI_WeaponBar linkedWeaponBar;
        float prevPercent = -1f;

        public UI_Ref_Storage myRef;
        public Image[] MagSize;

        /// <summary>
        /// Reuses the MagIcon already on the placeholder, or adds one with MagSize taken from its
        /// stored Images. The placeholder is then deactivated and kept only as a template.
        /// </summary>
        public static MagIcon SetPlaceholerMag(UI_Ref_Storage inPlaceholder, UI_WeaponBar inWeaponBar)
        {

            if (!inPlaceholder)
            {
                return null;
            }
            MagIcon NewMag = inPlaceholder.GetComponent<MagIcon>();
            if (!NewMag)
            {

                NewMag = inPlaceholder.gameObject.AddComponent<MagIcon>();
                NewMag.MagSize = inPlaceholder.Images.ToArray();
                NewMag.gameObject.SetActive(false);

            }
            NewMag.linkedWeaponBar = inWeaponBar;
            inPlaceholder.gameObject.SetActive(false);
            NewMag.name = "Placeholder";
            return NewMag;
        }

        public static MagIcon NewMag(MagIcon inPlaceholder)
        {
            MagIcon NewMag = Instantiate(inPlaceholder.gameObject).GetComponent<MagIcon>();
            UI_Ref_Storage.MatchNewToOriginal(NewMag.transform, inPlaceholder.transform);
            return NewMag;
        }
        private void Update()
        {
           
            // Only the last icon in the list shows the fractional part. For 2.5 mags that is 0.5,
            // and every other icon stays full.
            float PercentToFill = linkedWeaponBar.magCount - Mathf.Floor(linkedWeaponBar.magCount);
            if (PercentToFill == 0 || this != linkedWeaponBar.myMagIcons[linkedWeaponBar.myMagIcons.Count - 1])
            {
                PercentToFill = 1;
            }

            // The cached prevPercent skips work when nothing has changed. It starts at −1 so the
            // first Update always applies.
            if (prevPercent == PercentToFill)
            {
                return;
            }
            // With five images and 0.5 fill, the index is floor(4 × 0.5) = 2. Only that image is
            // active.
            int ShowThis = Mathf.FloorToInt((MagSize.Length - 1) * PercentToFill);
            for(int i=0;i< MagSize.Length;i++)
            {
                MagSize[i].gameObject.SetActive(i == ShowThis);
            }
            prevPercent = PercentToFill;
            name = "Mag_" + ShowThis + "_" + PercentToFill + "%";

        }


    }

}
