/*
 * Holds inspector references to nine UI Toggle controls named for debug displays and the
 * player-one controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dev_Toggles : MonoBehaviour
{
    public Toggle toggleBeam;
    public Toggle toggleRayHitSpot;
    public Toggle toggleRayHitChars;
    public Toggle toggleFloorProxim;
    public Toggle toggleCrosshairProxim;
    public Toggle toggleTargetLock;
    public Toggle toggleCombatUI;
    public Toggle toggleStatsUI;
    public Toggle toggleP1COntroller;
    private void Start()
    {
    }
}
