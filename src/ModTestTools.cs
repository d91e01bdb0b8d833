using UnityEngine;

/// <summary>
/// Kept for the whole session once mods are loaded, so a modder testing a custom stage has it in every scene.
/// </summary>
public class ModTestTools : MonoBehaviour
{
	public static ModTestTools Instance { get; private set; }

	public static void CheckCreateModTestTools()
	{
		if (Instance || !Mod_Manager.ModsLoaded)
			return;

		Instance = new GameObject("MOD TEST TOOLS").AddComponent<ModTestTools>();
		DontDestroyOnLoad(Instance.gameObject);
	}
}
