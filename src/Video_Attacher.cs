/*
 * Runs once: it creates a 1000 by 500 render texture, sends the video into it, shows it on the
 * image, and then removes this component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Video_Attacher : MonoBehaviour {

    public RawImage myImage;
    public VideoPlayer myVid;

    void Start() {
        myVid.targetTexture = new RenderTexture(1000, 500, 1);
        myImage.texture = myVid.targetTexture;
        Destroy(this);
    }
}
