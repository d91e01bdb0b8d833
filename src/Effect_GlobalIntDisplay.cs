/*
 * Writes a named Event_Manager global int into a UI Text every frame, disabling itself if the Text
 * or the name is unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effect_GlobalIntDisplay : MonoBehaviour
{
    public Text DisplayTo;
    public string GlobalInt;

    void Awake()
    {
        if (DisplayTo == null || GlobalInt == "")
            this.enabled = false;
    }

    private void Update()
    {
        if (DisplayTo != null)
        {
            DisplayTo.text = Event_Manager.GetGlobalValue_Int(GlobalInt).ToString();
        }
    }
}
