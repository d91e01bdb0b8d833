/*
 * Gives a video player that has no target texture a 1600 by 900 RenderTexture and shows it on the
 * RawImage.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class Movie_ToRenderTexture : MonoBehaviour
  {
  public VideoPlayer thisVideo;
  public RawImage thisImage;


  void Start()
    {
    if (!thisVideo.targetTexture)
      {
      thisImage.texture = thisVideo.targetTexture = new RenderTexture(1600,900,1);
      }
    }


  }
