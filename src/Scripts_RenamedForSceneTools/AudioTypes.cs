/*
 * Audio categories SFX 0, Music 1, Ambient 2, plus Any at 100.
 */
namespace Scripts_RenamedForSceneTools;

public enum AudioTypes
{
	SFX,
	Music,
	Ambient,
	Any = 100
}
