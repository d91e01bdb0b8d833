/*
 * Shows a counter in a Text, prefixed by FakeAddition, that rises by ValuePerTick every
 * SecondsBetweenTick; the value is floored and comma-formatted.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effect_NumberTicker : MonoBehaviour
{
    [Space(10)]
    public Text TargetText;
    public string FakeAddition = "";
    public float StarterValue = 100, SecondsBetweenTick = 1, ValuePerTick = 1;


    float timer;

	void Start ()
    {
        TargetText.text = FakeAddition + TextFormatter.ConvertToCommas(Mathf.FloorToInt(StarterValue));
	}
	
	void Update ()
    {
        timer += Game_Manager.timeScaled;

        // Seconds times 60 matches timeScaled's units; time past the threshold is dropped when the
        // timer resets to 0.
        if(timer < (SecondsBetweenTick * 60f))
        {
            return;
        }
        timer = 0;
        StarterValue += ValuePerTick;

        TargetText.text = FakeAddition + TextFormatter.ConvertToCommas(Mathf.FloorToInt(StarterValue));
	}
}
