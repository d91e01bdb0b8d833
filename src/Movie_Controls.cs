/*
 * Plays a video for a slideshow and reports back when it ends. Play must come before Done, because
 * Done calls back the slideshow that Play stores.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class Movie_Controls : MonoBehaviour
  {
  public VideoPlayer thisVideo;
  UI_Slideshow mySlideshow;
  public bool UseOptionsVolume;
  public float framesTilSkip = 120;

  void Start ()
      {
      }

  public void Play(UI_Slideshow inSlideshow)
    {
    mySlideshow = inSlideshow;
    this.gameObject.SetActive(true);
    if (thisVideo)
      {
      thisVideo.Play();
      if (UseOptionsVolume)
        {
        // Volume is multiplied rather than set, so each Play scales the current level by the
        // options SFX multiplier again.
        thisVideo.GetTargetAudioSource(0).volume *= Audio_Manager.VolumeMult_SFX;

        if (!Audio_Manager.SFX_On)
          {
          thisVideo.GetTargetAudioSource(0).mute = true;
          }
        }
      }
      }

  public void Done()
    {
    if (thisVideo)
      {
      thisVideo.Stop();
      }
    Debug.Log("VIDEO COMPLETE: " + this.name + " -- " + (mySlideshow != null));
    mySlideshow.MovieDone();
    this.gameObject.SetActive(false);
    }

  void Update()
    {
    // This counts down at 60 per unscaled second, so the default of 120 permits skipping after two
    // real seconds, even while the game is paused.
    framesTilSkip -= 60 * Time.unscaledDeltaTime;
    if ((thisVideo && thisVideo.clockTime >= thisVideo.length) || (framesTilSkip <= 0 && Input.anyKeyDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1)))
      {
      Done();
      }
    }
  }
