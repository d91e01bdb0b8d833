// Stand-in for the Xft weapon trail effect (nothing is drawn): holds its settings and whether it is on.
using UnityEngine;

namespace XftWeapon
{
	public partial class XWeaponTrail : MonoBehaviour
	{
		public Transform PointStart;
		public Transform PointEnd;
		public int MaxFrame = 14;
		public int Granularity = 60;
		public float Fps = 60f;
		public Material MyMaterial;

		/// <summary>The project's addition: the trail manager that drives this trail.</summary>
		public MonoBehaviour myManager;

		float fadeTime;

		public void Activate()
		{
			fadeTime = 0f;
			enabled = true;
		}

		public void StopSmoothly(float fadeTime)
		{
			this.fadeTime = fadeTime;
		}
	}
}
