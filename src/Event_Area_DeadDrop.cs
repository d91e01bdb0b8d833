/*
 * A fall or kill zone. It damages or kills characters that enter it and then either drops them
 * through a linked entrance or kills or removes them on the spot. Weapons that enter are handled
 * by DisableWeapon when DisableWeapons is set. Characters already in a repository, or in a
 * different room from the zone, are ignored.
 */
using UnityEngine;

public class Event_Area_DeadDrop : OffLimitZone {

    [Space (15)]
    [Header ("	DEAD DROP VARS")]
    public AffectCharacters SendToEntrance = AffectCharacters.Everyone;
    public bool NoDoorsForDeadMen = false,
                AffectAutomatons = true;
    [Space(10)]
    public AffectCharacters DealDamage = AffectCharacters.Everyone,
                            AutoKill = AffectCharacters.None;
    public int CorpusDamage = 1;
    public bool RemoveFromGameOnDeath;
    public float TraumaDamage;
    public StatCard_DoT ApplyDoT;

    void Start() {
        // Null entrances are stripped; if none remain, one null entry is added so the list is
        // never empty.
        linkedEntrances.RemoveAll(o => o == null);

        if (linkedEntrances.Count == 0) linkedEntrances.Add(null);
    }

    public override bool TriggerEnter(Collider inCollider)  {    
        if (!base.TriggerEnter  (inCollider)) return false;             

        if (inCollider.tag == "Weapon") {
            if (DisableWeapons) DisableWeapon(inCollider, RemoveFromGameOnDeath);
        } else if (inCollider.tag == "Character") {
            thisDude = inCollider.GetComponent<Combatant_Base>();
            if (!thisDude) {
                // A character with no Combatant_Base is despawned when it is an automaton and
                // AffectAutomatons is set, and is rejected either way.
                if (AffectAutomatons) inCollider.GetComponent<Automaton_Base>()?.DeSpawn();
                return false;
            }
            if (thisDude.currentRepository || (myRoom && thisDude.myRoom != myRoom)) return false;

            CharacterEntersMe(thisDude);
        }
        return true;
    }

    public Combatant_Base.FallIntensity CharacterEntersMe (Combatant_Base thisDude) {
        Combatant_Base.FallIntensity fallIntensity = Combatant_Base.FallIntensity.SafeFall;
           // Characters with the NoDeadZoneDamage trait skip every kind of damage but are still
           // routed below.
           if (!thisDude.HaveTrait(TraitList.NoDeadZoneDamage)) {
            // AutoKill takes priority over DealDamage.
            if (CheckMatch(thisDude, AutoKill)) Health_Manager.BreakAllCorpus(thisDude);
            else if (CheckMatch(thisDude, DealDamage)) {
                Health_Manager.ApplyDamage(thisDude, TraumaDamage, false, true, false, DamageType.Blunt, DamageSource.Terrain, false);
                int dmg = CorpusDamage;
                // One corpus break is forgiven when the character lost a corpus no earlier than 30
                // frames before ragdolling. For example, ragdolled at frame 500 and a corpus lost
                // at frame 480 gives 480 >= 470, so a CorpusDamage of 1 becomes 0.
                if (thisDude.amRagdoll && thisDude.myFrame_Ragdolled > -1 && thisDude.myFrame_LostCorpus >= thisDude.myFrame_Ragdolled - 30) --dmg; //AN Act of desperation!
                for (int i = 0; i < dmg; ++i) Combat_Manager.BreakCurrentCorpus(thisDude, KillSource.Fall);
                if (ApplyDoT) DoT_Manager.AssignDoT(thisDude, ApplyDoT);
            }
        }
        // A dead character is marked for Removal when RemoveFromGameOnDeath is set and decay
        // allows condemning it; otherwise it is marked Death. A survivor keeps SafeFall.
        if (Health_Manager.ReturnCharacterDead(thisDude)) fallIntensity = RemoveFromGameOnDeath && Decay_Manager.ReturnCanCondemnCharacter(thisDude) ? Combatant_Base.FallIntensity.Removal : Combatant_Base.FallIntensity.Death;         
        
        
        // Cleared so that a target left over from an earlier character is never reused.
        targetEntrance = null;
        // Dead characters skip the entrance when NoDoorsForDeadMen is set; characters not matched
        // by SendToEntrance skip it too.
        if ((!NoDoorsForDeadMen || !thisDude.AmDead()) && CheckMatch(thisDude, SendToEntrance)) {
            FindValidEntrance(thisDude);
            thisDude.FallToDeath(fallIntensity, targetEntrance);
        } else {
            // Without an entrance, a surviving character (SafeFall) is left where it is.
            if      (fallIntensity == Combatant_Base.FallIntensity.Death)   thisDude.KillMe (KillSource.Fall);
            else if (fallIntensity == Combatant_Base.FallIntensity.Removal) {
                thisDude.SetMyKillSource (KillSource.Fall);
                thisDude.RemoveFromGame();
            }
        }
        
        return fallIntensity;
    }
}
