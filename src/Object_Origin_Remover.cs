/*
 * Deletes its object depending on which origins the current career's first core character picked,
 * compared both as assets and by name. The check runs once, from Awake, or from Start if the
 * career first exists then.
 */
using UnityEngine;
using System.Collections.Generic;
public class Object_Origin_Remover : Object_Remover {
    public List<StatCard_Origin> RequiredOrigins = new List<StatCard_Origin>();
    public List<StatCard_Origin> ForbiddenOrigins = new List<StatCard_Origin>();
    public List<string> Required = new List<string>();
    public List<string> Forbidden = new List<string>();
    [Space(5f)]
    [Tooltip("Wizard Origin uses this to have certain things only happen the FIRST time you play them.")]
    [Space(-8f)]
    [Header("    ...Required WILL delete if you PLAYED it before.")]
    [Space(-8f)]
    [Header("    ...Forbidden WON'T delete if you PLAYED it before.")]
    [Space(-8f)]
    [Header("If TRUE:")]
    [Space(20f)]
    public bool InvertOnSecondPlay = false;

    protected bool alreadyFired;
    private void Awake () {
        if(ReturnDestroy() == false) return;
        Destroy(this);
        DestroyImmediate(this.gameObject);
    }
    private void Start () {
        if(ReturnDestroy() == false) return;
        Destroy(this);
        DestroyImmediate(this.gameObject);
    }


    public bool ReturnDestroy () {
        if(alreadyFired) return false;
        if(Game_Manager.currentCareer == null) return false;
        alreadyFired = true;
        List<StatCard_Origin> PickedOrigins = Game_Manager.currentCareer.chars_Core[0].myOrigins;
        // Lists are checked in order and the first matching entry decides: a required match keeps
        // the object and a forbidden match deletes it, so required wins over forbidden.
        for(int i = 0; i < RequiredOrigins.Count; i++) {
            if(PickedOrigins.Contains(RequiredOrigins[i].OrOverride())) {
                // With InvertOnSecondPlay, a match on an origin that was already played before is
                // skipped, as if it had not been picked.
                if(InvertOnSecondPlay && Game_Manager.currentCareer.ReturnPlayedOriginBefore(RequiredOrigins[i].OrOverride())) {
                } else {
                    return false;
                }
            }
        }
        for(int i = 0; i < ForbiddenOrigins.Count; i++) {
            if(PickedOrigins.Contains(ForbiddenOrigins[i].OrOverride())) {
                if(InvertOnSecondPlay && Game_Manager.currentCareer.ReturnPlayedOriginBefore(ForbiddenOrigins[i].OrOverride())) {
                } else {
                    return true;
                }
            }
        }
        for(int i = 0; i < Required.Count; i++) {
            // String entries are matched against the origin asset's name, under the same rules as
            // the asset lists.
            if(PickedOrigins.Find(o => o.name == Required[i]) != null) {
                if(InvertOnSecondPlay && Game_Manager.currentCareer.ReturnPlayedOriginBefore(Required[i])) {
                } else {
                    return false;
                }
            }
        }
        for(int i = 0; i < Forbidden.Count; i++) {
            if(PickedOrigins.Find(o => o.name == Forbidden[i]) != null) {
                if(InvertOnSecondPlay && Game_Manager.currentCareer.ReturnPlayedOriginBefore(Forbidden[i])) {
                } else {
                    return true;
                }
            }
        }
        // Reached with no deciding match, so listing any requirement means none was met and the
        // object is deleted; e.g. one required name that was not picked destroys, while all lists
        // empty keeps.
        if(RequiredOrigins.Count + Required.Count > 0) return true;
        return false;
    }
}
