/*
 * Narrows each projector's depth range by pushing its near plane out and pulling its far plane in,
 * by an amount proportional to the remaining FramesAlive, and destroys the object once FramesAlive
 * counts down to zero at half the scaled time rate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Effect_LightFade : MonoBehaviour
{
    public List<Projector> myProjector;

    public float FramesAlive = 2;

    bool justSpawned;

    void Start()
    {
        for (int i = 0; i < myProjector.Count; i++)
        {
            // Runs once at start, dividing each far plane by the object's x scale.
            myProjector[i].farClipPlane /= transform.lossyScale.x;
        }
    }

    void Update ()
    {
        FramesAlive -= Game_Manager.timeScaled * 0.5f;

        if (FramesAlive <= 0)
        {
            Destroy(gameObject);
        }

        if (justSpawned)
        {
            justSpawned = false;
            return;
        }

        for (int i = 0; i < myProjector.Count; i++)
        {
            myProjector[i].nearClipPlane += FramesAlive * 0.1f * Game_Manager.timeScaled;
            myProjector[i].farClipPlane -= FramesAlive * 0.1f * Game_Manager.timeScaled;
        }
    }
}
