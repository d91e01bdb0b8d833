// Stand-in for FMOD Studio's API (no sound is made): events, instances and banks hold what is set on them.
using System.Collections.Generic;
using System.IO;

namespace FMOD.Studio
{
	public enum PLAYBACK_STATE
	{
		PLAYING,
		STOPPED
	}

	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE
	}

	public enum LOADING_STATE
	{
		UNLOADED,
		LOADING,
		LOADED,
		ERROR
	}

	public enum LOAD_BANK_FLAGS
	{
		NORMAL = 0
	}

	public enum EVENT_PROPERTY
	{
		MINIMUM_DISTANCE = 3,
		MAXIMUM_DISTANCE = 4
	}

	/// <summary>A parameter handle; the game only declares one.</summary>
	public partial struct ParameterInstance
	{
	}

	/// <summary>What an event description holds. Without bank data every event is a looping 2D event of length 0.</summary>
	internal sealed class EventData
	{
		public string path;
		public LOADING_STATE sampleState = LOADING_STATE.UNLOADED;
	}

	/// <summary>What an event instance holds.</summary>
	internal sealed class InstanceData
	{
		public EventData description;
		public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
		public bool paused;
		public bool released;
		public float volume = 1f;
		public int timelinePosition;
		public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		public readonly Dictionary<int, float> parametersByIndex = new Dictionary<int, float>();
		public readonly Dictionary<EVENT_PROPERTY, float> properties = new Dictionary<EVENT_PROPERTY, float>();
		public ATTRIBUTES_3D attributes;
	}

	public partial struct EventDescription
	{
		internal EventData data;

		internal EventDescription(EventData inData)
		{
			data = inData;
		}

		public bool isValid()
		{
			return data != null;
		}

		RESULT Check()
		{
			return data == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT getPath(out string path)
		{
			path = data?.path;
			return Check();
		}

		public RESULT isOneshot(out bool oneshot)
		{
			oneshot = false;
			return Check();
		}

		public RESULT is3D(out bool is3D)
		{
			is3D = false;
			return Check();
		}

		public RESULT getLength(out int length)
		{
			length = 0;
			return Check();
		}

		public RESULT createInstance(out EventInstance instance)
		{
			instance = data == null ? default(EventInstance) : new EventInstance(new InstanceData { description = data });
			return Check();
		}

		public RESULT loadSampleData()
		{
			if (data == null) return RESULT.ERR_INVALID_HANDLE;
			data.sampleState = LOADING_STATE.LOADED;
			return RESULT.OK;
		}

		public RESULT unloadSampleData()
		{
			if (data == null) return RESULT.ERR_INVALID_HANDLE;
			data.sampleState = LOADING_STATE.UNLOADED;
			return RESULT.OK;
		}

		public RESULT getSampleLoadingState(out LOADING_STATE state)
		{
			state = data == null ? LOADING_STATE.ERROR : data.sampleState;
			return Check();
		}
	}

	/// <summary>
	/// A handle to an instance. A released instance stays valid until it is stopped, as in FMOD; a
	/// cleared handle is invalid. Nothing plays, so a started instance stays PLAYING until stopped.
	/// </summary>
	public partial struct EventInstance
	{
		internal InstanceData data;

		internal EventInstance(InstanceData inData)
		{
			data = inData;
		}

		public bool isValid()
		{
			return data != null && !(data.released && data.state == PLAYBACK_STATE.STOPPED);
		}

		public void clearHandle()
		{
			data = null;
		}

		RESULT Check()
		{
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT start()
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.state = PLAYBACK_STATE.PLAYING;
			data.timelinePosition = 0;
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.state = PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		/// <summary>The project's own addition: stops at once, whatever the event's fade-out.</summary>
		public RESULT HardStop_Belvelia()
		{
			return stop(STOP_MODE.IMMEDIATE);
		}

		public RESULT release()
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.released = true;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			state = isValid() ? data.state : PLAYBACK_STATE.STOPPED;
			return Check();
		}

		public RESULT setPaused(bool paused)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.paused = paused;
			return RESULT.OK;
		}

		public RESULT getPaused(out bool paused)
		{
			paused = isValid() && data.paused;
			return Check();
		}

		public RESULT setVolume(float volume)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.volume = volume;
			return RESULT.OK;
		}

		public RESULT getVolume(out float volume, out float finalvolume)
		{
			volume = isValid() ? data.volume : 0f;
			finalvolume = volume;
			return Check();
		}

		public RESULT setParameterValue(string name, float value)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			if (name == null) return RESULT.ERR_INVALID_PARAM;
			data.parameters[name] = value;
			return RESULT.OK;
		}

		public RESULT setParameterValueByIndex(int index, float value)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			if (index < 0) return RESULT.ERR_INVALID_PARAM;
			data.parametersByIndex[index] = value;
			return RESULT.OK;
		}

		public RESULT setProperty(EVENT_PROPERTY index, float value)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.properties[index] = value;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.attributes = attributes;
			return RESULT.OK;
		}

		public RESULT setTimelinePosition(int position)
		{
			if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
			data.timelinePosition = position;
			return RESULT.OK;
		}

		public RESULT getTimelinePosition(out int position)
		{
			position = isValid() ? data.timelinePosition : 0;
			return Check();
		}

		public RESULT getDescription(out EventDescription description)
		{
			description = isValid() ? new EventDescription(data.description) : default(EventDescription);
			return Check();
		}
	}

	/// <summary>A loaded bank file. The stand-in cannot read FMOD's bank format, so a bank lists no events.</summary>
	public partial struct Bank
	{
		internal string path;

		public RESULT getEventList(out EventDescription[] array)
		{
			array = new EventDescription[0];
			return path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
	}

	/// <summary>The Studio system: finds event descriptions by path and loads bank files.</summary>
	public partial struct System
	{
		static readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();

		/// <summary>
		/// Without bank data every well-formed event or snapshot path counts as present, so the game's
		/// own paths resolve; anything else is not found.
		/// </summary>
		internal static bool PathExists(string path)
		{
			return path != null && (path.StartsWith("event:/") || path.StartsWith("snapshot:/"));
		}

		internal RESULT getEvent(string path, out EventDescription description)
		{
			description = default(EventDescription);
			if (!PathExists(path)) return RESULT.ERR_EVENT_NOTFOUND;
			if (!events.TryGetValue(path, out EventData data))
			{
				data = new EventData { path = path };
				events.Add(path, data);
			}
			description = new EventDescription(data);
			return RESULT.OK;
		}

		public RESULT loadBankFile(string filename, LOAD_BANK_FLAGS flags, out Bank bank)
		{
			bank = default(Bank);
			if (!File.Exists(filename)) return RESULT.ERR_FILE_NOTFOUND;
			bank.path = filename;
			return RESULT.OK;
		}

		public RESULT update()
		{
			return RESULT.OK;
		}
	}
}
