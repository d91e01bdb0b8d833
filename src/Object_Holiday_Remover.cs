/*
 * Removes an object at scene load unless the holiday conditions hold: every required event must be
 * live and no forbidden event may be live. It runs from Awake or Start once a career exists, and
 * does its check only once per component.
 */
using UnityEngine;
using System.Collections.Generic;
public class Object_Holiday_Remover : Object_Remover {
    [Header("NOTE: This only updates between Scenes, NOT when World Change updates.")]


    [Space(15f)]
    [Tooltip("Ignore all conditions and let this object exist?")]
    public bool DebugModeOn = false;
    [Space(15f)]
    public List<HolidayEvents> RequiredHoliday = new List<HolidayEvents>();
    public List<HolidayEvents> ForbiddenHoliday = new List<HolidayEvents>();
    public bool DisableOnly;
    private bool alreadyChecked = false;

    private void Awake () {
        if(Game_Manager.currentCareer != null && this.enabled) RemoveMyObjects();
    }
    private void Start () {
        if(Game_Manager.currentCareer != null && this.enabled) RemoveMyObjects();
    }

    public void RemoveMyObjects () {
        // The debug bypass only takes effect in debug builds.
        if(alreadyChecked || (DebugModeOn && Debug.isDebugBuild)) return;


        if(ReturnDisabled()) {
            gameObject.SetActive(false);
            // Objects with a World_Object despawn through it whatever DisableOnly says; otherwise
            // DisableOnly leaves the object inactive instead of destroying it.
            World_Object worldObj = GetComponent<World_Object>();
            if(worldObj) {
                worldObj.DeSpawnImmediate();
            } else if(DisableOnly == false) DestroyImmediate(gameObject);
        }


        alreadyChecked = true;
    }


    bool ReturnDisabled () {
        for(int i = 0; i < RequiredHoliday.Count; i++) {
            if(HolidaySettings_SO.EventIsLive(RequiredHoliday[i]) == false) return true;
        }
        for(int i = 0; i < ForbiddenHoliday.Count; i++) {
            if(HolidaySettings_SO.EventIsLive(ForbiddenHoliday[i])) return true;
        }
        return false;
    }
}
