/*
 * On Awake, hands a scene's VideoPlayer to a new slideshow built from the library proxy, set up as
 * a mod slideshow that moves to GoToScene, then removes this object. With no video or clip the
 * object only destroys itself.
 */
using UnityEngine;
using UnityEngine.Video;

public class Tool_MoviePlayer : MonoBehaviour
{
	public VideoPlayer TargetVideo;
    [Tooltip("It's highly recommended you send players to a Scene that is tied to one of your Hub stages (which are also included in the Hubs list on your Campaign MadCard).")]
    public string GoToScene;

    private void Awake()
	{
		if(!TargetVideo || !TargetVideo.clip)
		{
			Destroy(gameObject);
			return;
		}
		UI_Slideshow slideShow = Instantiate(LibraryStorageList.Library.Proxy_Slideshow, transform.position, transform.rotation, transform.parent);
		slideShow.AmMod = true;
		slideShow.transitionScene = GoToScene;
		TargetVideo.transform.SetParent(slideShow.transform);
		TargetVideo.targetCamera = slideShow.myCamera;
		// The controls are added to the video's own GameObject and set to follow the options
		// volume.
		slideShow.AllMovies.Add(TargetVideo.gameObject.AddComponent<Movie_Controls>());
		slideShow.AllMovies[0].thisVideo = TargetVideo;
		slideShow.AllMovies[0].UseOptionsVolume = true;
		Destroy(gameObject);
	}
}
