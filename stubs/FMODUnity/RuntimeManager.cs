// Stand-in for FMOD for Unity's RuntimeManager (no sound is made), with the project's own additions to it.
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;

namespace FMODUnity
{
	public partial class RuntimeManager
	{
		static FMOD.Studio.System studioSystem;

		/// <summary>Set once the Studio system has been brought up, on first use as in FMOD for Unity.</summary>
		public static bool FMODInitialized { get; private set; }

		/// <summary>Banks loaded from mods (the project's addition).</summary>
		public static List<Bank> CUSTOM_ModdedBanks = new List<Bank>();

		public static FMOD.Studio.System StudioSystem
		{
			get
			{
				FMODInitialized = true;
				return studioSystem;
			}
		}

		/// <summary>The project's addition, called once at boot: brings up the Studio system.</summary>
		public static void DefineFMODParams()
		{
			FMODInitialized = true;
		}

		public static EventDescription GetEventDescription(string path)
		{
			if (StudioSystem.getEvent(path, out EventDescription description) != RESULT.OK)
			{
				throw new KeyNotFoundException("[FMOD] Event not found: " + path);
			}
			return description;
		}

		public static EventInstance CreateInstance(string path)
		{
			GetEventDescription(path).createInstance(out EventInstance instance);
			return instance;
		}

		/// <summary>The project's form of PlayOneShot: starts the event at the given volume and place and hands it back; an unknown path is warned about and gives an invalid instance.</summary>
		public static EventInstance PlayOneShot(string path, float volume, ATTRIBUTES_3D attributes)
		{
			EventInstance instance;
			try
			{
				instance = CreateInstance(path);
			}
			catch (KeyNotFoundException)
			{
				UnityEngine.Debug.LogWarning("[FMOD] Event not found: " + path);
				return default(EventInstance);
			}
			instance.set3DAttributes(attributes);
			instance.setVolume(volume);
			instance.start();
			instance.release();
			return instance;
		}

		public static void DetachInstanceFromGameObject(EventInstance instance)
		{
		}

		/// <summary>The project's addition: whether an event path is known to the Studio system.</summary>
		public static bool BELVELIA_DoesPathExist(string path)
		{
			return StudioSystem.getEvent(path, out EventDescription description) == RESULT.OK;
		}

		/// <summary>The project's addition: unloads the mods' banks.</summary>
		public static void CUSTOM_ClearBanks()
		{
			CUSTOM_ModdedBanks.Clear();
		}
	}
}
