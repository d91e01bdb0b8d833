// Stand-in for FMOD for Unity's RuntimeUtils: vector conversion.
using UnityEngine;

namespace FMODUnity
{
	public static partial class RuntimeUtils
	{
		public static FMOD.VECTOR ToFMODVector(this Vector3 vec)
		{
			FMOD.VECTOR temp;
			temp.x = vec.x;
			temp.y = vec.y;
			temp.z = vec.z;
			return temp;
		}

		/// <summary>FMOD for Unity loads its native libraries here; the stand-in has none.</summary>
		public static void EnforceLibraryOrder()
		{
		}
	}
}
