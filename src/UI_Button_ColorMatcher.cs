/*
 * Empty component: its Start and Update methods do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Button_ColorMatcher : MonoBehaviour {
   

    void Start () {
		
	}

    void Update () {
		
	}
}
