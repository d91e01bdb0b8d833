// Stand-in for FMOD's low-level API (not the sound engine): result codes and 3D attribute structs.
namespace FMOD
{
	public enum RESULT
	{
		OK,
		ERR_FILE_NOTFOUND,
		ERR_INVALID_HANDLE,
		ERR_INVALID_PARAM,
		ERR_EVENT_NOTFOUND
	}

	public partial struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}

	public partial struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR velocity;
		public VECTOR forward;
		public VECTOR up;
	}
}
