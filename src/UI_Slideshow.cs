/*
 * Plays a list of movie panels one after another and then loads a menu scene. Start hides every
 * movie and arms a startBuffer countdown, and Update counts it down, plays the current movie and
 * disables itself. The movie is given this object and calls MovieDone back, which advances the
 * index and re-arms Update with betweenBuffer, or calls Done after the last movie.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_Slideshow : MonoBehaviour
{
	public List<Movie_Controls> AllMovies;

	public bool AmMod
	{
		get;
		set;
	}

	private int currentPanel;

	private float startBuffer = 1f;

	private float betweenBuffer = 0.5f;

	public bool AmSplash;

	public string transitionScene = "0_MainMenu";

	public string transitionScene_NoMods = "0_MainMenu";

	public bool UseNoModScene;

	public Effect_FadeInOut myBlackPanel;

	private float timePass;

	public Camera myCamera;

	private void Start()
	{
		for (int i = 0; i < AllMovies.Count; i++)
		{
			AllMovies[i].gameObject.SetActive(value: false);
		}
		timePass = startBuffer;
		if (AmMod && Cam_Main.gameCam != null)
		{
			Cam_Main.gameCam.gameObject.SetActive(value: false);
			Cam_UI.currentCamUI.gameObject.SetActive(value: false);
		}
	}

	private void Update()
	{
		timePass -= Time.deltaTime;
		if (!(timePass <= 0f))
		{
			return;
		}
		// A splash slideshow started with the nosplash launch parameter skips every movie and goes
		// straight to the scene load.
		if (AmSplash && LaunchParameters_Manager.HaveParameter(LaunchParameters_Manager.Params.nosplash))
		{
			base.enabled = false;
			Done();
		}
		else
		{
			AllMovies[currentPanel].Play(this);
			base.enabled = false;
		}
	}

	public void MovieDone()
	{
		currentPanel++;
		if (currentPanel >= AllMovies.Count)
		{
			Done();
			return;
		}
		timePass = betweenBuffer;
		base.enabled = true;
	}

	private void Done()
	{
		base.enabled = false;
		// With mods enabled transitionScene is always used; otherwise transitionScene_NoMods is
		// used only when UseNoModScene is set.
		Game_Manager.GameTransitions.LoadScene(Game_Manager.ModsEnabled ? transitionScene : (UseNoModScene ? transitionScene_NoMods : transitionScene));
	}
}
