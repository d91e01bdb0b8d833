/*
 * Keeps a world-space canvas of buff icons floating above one combatant. NewBuffCanvas
 * instantiates a prefab from Resources, adds this component and calls Init to set its scale and
 * place it. Each frame, Update turns it to face along the camera's view line, moves it above the
 * character's top point and drops destroyed icons. It destroys itself when the character is gone
 * or no icons remain, so icons must be given before its first Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class BuffCanvas : MonoBehaviour
{
    public List<Image> myImages;

    public Combatant_Base myChar;

    public BuffCanvas Init(Combatant_Base inChar)
    {
        myImages = new List<Image>();
        myChar = inChar;
        // Scale grows with the character's scale, capped at 2: a MyScale of 1 gives 0.75, 1.5
        // gives 1.25, and 2.25 or more gives 2.
        base.transform.localScale = Vector3.one * Mathf.Min(0.75f + (inChar.MyScale - 1f), 2f);
        AdjustFacing();
        AdjustMove();
        return this;
    }

    private void Update()
    {
        if (!myChar || !base.transform)
        {
            EndMe();
            return;
        }
        AdjustFacing();
        AdjustMove();
        // Icons destroyed elsewhere compare equal to null in Unity, so this clears them without a
        // call to RemoveBuffIcon.
        myImages.RemoveAll((Image o) => o == null);
        if (myImages.Count == 0)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    public void AdjustMove()
    {
        base.transform.position = myChar.myAnimator.ReturnTopPoint().position + Vector3.up * 1.25f;
    }

    public void AdjustFacing()
    {
        // Forward points from the camera to the canvas, so the icons turn to face the viewer.
        base.transform.forward = base.transform.position - Cam_Main.gameCam.transform.position;
    }

    public static BuffCanvas NewBuffCanvas(Combatant_Base inChar)
    {
        return (UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Buffs/BuffCanvas")) as GameObject).AddComponent<BuffCanvas>().Init(inChar);
    }

    public void GiveBuffIcon(Image inImage)
    {
        myImages.Add(inImage);
        // Zeroed local position and rotation stack every icon at the canvas origin.
        inImage.rectTransform.SetParent(base.transform);
        inImage.transform.localScale = Vector3.one;
        inImage.transform.localPosition = Vector3.zero;
        inImage.transform.localRotation = default(Quaternion);
    }

    public void RemoveBuffIcon(Image inImage)
    {
        myImages.Remove(inImage);
    }

    public void EndMe()
    {
        base.enabled = false;
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
