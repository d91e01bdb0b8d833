/*
 * Shows a shared wave-counter string on a UI text and sets a random placeholder at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Deet_WaveCounter : MonoBehaviour
{
    public Text myText;
    /// <summary>
    /// Static, so one UpdateWaveCounters call updates every counter on its next frame.
    /// </summary>
    static string currentWaveCounter = "";

    // Use this for initialization
    void Start()
    {
        myText.text = PriteVan.RandomElement(new string[] { "PLEASE HOLD", "LOADING", "GET READY", "HOLD TIGHT" });
    }

    // Update is called once per frame
    void Update()
    {
        myText.text = currentWaveCounter;
    }

    public static void UpdateWaveCounters(string inText)
    {
        currentWaveCounter = inText;   
    }
}
