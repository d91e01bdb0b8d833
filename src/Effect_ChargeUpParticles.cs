/*
 * Shows charge-up particles on a combatant while it is charging. NewParticle loads the prefab and
 * parents it at the combatant's origin with a tiny start size. Update grows the particles and
 * spawns a level burst whenever the combatant's charge level passes the bursts already shown. When
 * the combatant is gone or stops charging, the sound fades, the particles stop and the object is
 * destroyed after a delay.
 */
using UnityEngine;

public class Effect_ChargeUpParticles : MonoBehaviour
{
    public GameObject[] ChargeLevel = new GameObject[2];
    public ParticleSystem myParticles;
    private ParticleSystem.MainModule myParticleModule;
    private FMODUnity.StudioEventEmitter_Belvelia mySound;
    private Combatant_Base myCombatant;
    private int levelsBurst = 0;
    private float myFrame_Done = -1f;

    public static Effect_ChargeUpParticles NewParticle(Combatant_Base inCombatant)
    {
        GameObject myObj = Instantiate(Resources.Load("Effects/Effect_ChargeUp")) as GameObject;
        Effect_ChargeUpParticles _e = myObj.GetComponent<Effect_ChargeUpParticles>();
        _e.myCombatant = inCombatant;
        myObj.transform.parent = inCombatant.myTransform;
        myObj.transform.localScale = inCombatant.myTransform.localScale;
        myObj.transform.localPosition = Vector3.zero;
        _e.myParticleModule = _e.myParticles.main;
        _e.myParticleModule.startSize = new ParticleSystem.MinMaxCurve(0.01f, 0.01f);
        return _e;
    }


    // Use this for initialization
    void Start()
    {
        mySound = GetComponent<FMODUnity.StudioEventEmitter_Belvelia>();
    }

    // Update is called once per frame
    void Update()
    {
        // myFrame_Done is -1 while charging and is set once when charging ends; this check times
        // the destruction from that moment.
        if (PriteVan.ScaledTimerFrameReached(myFrame_Done, 60f))
        {
            Destroy(gameObject);
            Destroy(this);
            return;
        }

        if (!myCombatant || myCombatant.myState !=StateList.Charging)
        {
            if (mySound)
            {
                // Volume shrinks by a quarter each frame (1, 0.75, 0.5625…), fading out until the
                // object is destroyed.
                mySound.volumeMult *= 0.75f;
                mySound.ApplyVolume();
            }
            if (myFrame_Done == -1f)
            {
                myParticles.Stop();
                myFrame_Done = Game_Manager.timeInSceneScaled;
            }
            return;
        }
        // Size Increase
        myParticleModule.startSize = new ParticleSystem.MinMaxCurve(0f, Mathf.MoveTowards(myParticleModule.startSize.constantMax, 0.15f, Game_Manager.timeScaled * 0.005f));

        if(levelsBurst < myCombatant.ReturnChargeAttackInt())
        {
            CreateNewLevelBurst();
        }
    }



    public void CreateNewLevelBurst()
    {
        // Only two bursts are made, from ChargeLevel[0] and ChargeLevel[1]; higher charge levels
        // add none.
        if(levelsBurst > 1)
        {
            return;
        }
        Instantiate(ChargeLevel[levelsBurst], transform.position, transform.rotation);
        if(myCombatant.amPlayer)
        {
            Cam_Main.CamShake(6f, true);
        }
        levelsBurst++;
    }
}
