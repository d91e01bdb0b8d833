/*
 * Releases frozen animators one at a time in shuffled order. Awake drops null entries, shuffles
 * the list and sets every speed to 0. After each random wait, Update gives the first remaining
 * animator a random speed and removes it, and it destroys this component once none are left.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect_AnimatorRandomStarter : MonoBehaviour
{
    public List<Animator> RandomAnimators;
    public Vector2 PlaySpeed = Vector2.one;
    public Vector2 SecondsBetweenPlay = Vector2.one;

    float lastAnim = -1f;
    float randWait;

    void Awake()
    {
        RandomAnimators.RemoveAll(o => !o);
        RandomAnimators.Sort((a, b) => PriteVan.RandomFiftyFifty() ? -1 : 1);

        for (int i = 0; i < RandomAnimators.Count; i++)
        {
            RandomAnimators[i].speed = 0f;
        }
    }
    void Update()
    {
        if (RandomAnimators.Count == 0)
        {
            Destroy(this);
            return;
        }
        // lastAnim stays -1 until the first release, so that release happens immediately.
        if (lastAnim > -1f && !PriteVan.ScaledTimerFrameReached(lastAnim + (randWait * 60f)))
        {
            return;
        }
        RandomAnimators[0].speed = PriteVan.randNum(PlaySpeed.x, PlaySpeed.y);
        RandomAnimators.RemoveAt(0);
        lastAnim = Game_Manager.timeInSceneScaled;
        randWait = PriteVan.randNum(SecondsBetweenPlay.x, SecondsBetweenPlay.y);
        if(RandomAnimators.Count == 0)
        {
            Destroy(this);
        }
    }
}
