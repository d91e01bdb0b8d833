/*
 * A world object that shows a charging effect. Start registers it with the world and its room and
 * hides the Enabled object. DrawEnergy, which PlugIn also calls, shows that object and plays the
 * particle and charge sound. Done stops both.
 */
using UnityEngine;
using FMODUnity;
public class BossInteract_HiveBattery : World_Object
{
    public Animator myAnimator;
    public int SideOfStage = 0;
    public Path_Node myUseNode = null;
    public GameObject Enabled;
    public ParticleSystem Particle;
    [EventRef] public string ChargeSFX;

    private void Start()
    {
        Init_WorldObject();
        FindRoom();

        Enabled.gameObject.SetActive(false);
    }

    public void PlugIn()
    {
        DrawEnergy();
    }
    public void DrawEnergy()
    {
        // Turning the object off before turning it on makes a repeated call re-enable it, so its
        // enable-time behaviour runs again.
        Enabled.gameObject.SetActive(false);
        Enabled.gameObject.SetActive(true);
        Particle.Play();
        Audio_Manager.PlaySound(ChargeSFX, myTransform.position, 1f);
    }
    public void Done()
    {
        Particle.Stop();
        Enabled.gameObject.SetActive(false);
    }
}
