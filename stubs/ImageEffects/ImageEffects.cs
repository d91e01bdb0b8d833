// Stand-in for Unity's Standard Assets image effects (nothing is rendered): each effect holds its settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public partial class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;

		Material m_Material;

		protected Material material
		{
			get
			{
				if (m_Material == null)
				{
					// Unity's Standard Assets also give the new material HideAndDontSave; this
					// stub sets no hide flags.
					m_Material = new Material(shader);
				}
				return m_Material;
			}
		}
	}

	public partial class NoiseAndGrain : MonoBehaviour
	{
		public float intensityMultiplier = 0.25f;
	}

	public partial class ContrastEnhance : MonoBehaviour
	{
		public float intensity = 0.5f;
		public float blurSpread = 1.0f;
	}

	public partial class BlurOptimized : MonoBehaviour
	{
		public float blurSize = 3.0f;
	}

	public partial class ColorCorrectionCurves : MonoBehaviour
	{
		public float saturation = 1.0f;
	}

	public partial class DepthOfField : MonoBehaviour
	{
		public float aperture = 0.5f;
		public Transform focalTransform;
	}

	public partial class Bloom : MonoBehaviour
	{
	}

	public partial class GlobalFog : MonoBehaviour
	{
		public bool distanceFog = true;
		public bool excludeFarPixels = true;
		public bool useRadialDistance = false;
		public bool heightFog = true;
		public float height = 1.0f;
		public float heightDensity = 2.0f;
		public float startDistance = 0.0f;
	}
}
