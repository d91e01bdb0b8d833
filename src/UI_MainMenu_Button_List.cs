/*
 * Adds lists of Text and Image references to a main menu button; it has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UI_MainMenu_Button_List : UI_MainMenu_Button
{
	public List< Text > myText = new List< Text >();
	public List< Image > myIcons = new List< Image >();


}
