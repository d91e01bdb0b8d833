/*
 * Keeps static, name-keyed registries of mod assets plus a registry of custom enum values. Assets
 * enter through the RegisterAsset overloads, where the first asset with a given name wins, and
 * come back by name through the Load methods, which return null when nothing matches; particle and
 * GameObject lookups fall back to the Effects library list. Custom enum values are minted from a
 * name hash and remembered per enum type so their names can be read back. Both registries hold
 * their contents until their Clear methods are called.
 */
using System.Collections.Generic;
using UnityEngine;

public class Storage_GameAssets {

	static Dictionary<string, GameObject> Assets_GameObjects = new Dictionary<string, GameObject>();
	static Dictionary<string, AnimationClip> Assets_Animations = new Dictionary<string, AnimationClip>();
	static Dictionary<string, Material> Assets_Materials = new Dictionary<string, Material>();
	/// <summary>
	/// Particles and textures are public, so code elsewhere can read or change these maps directly
	/// without the duplicate check.
	/// </summary>
	public static Dictionary<string, ParticleSystem> Assets_Particles = new Dictionary<string, ParticleSystem>();
	static Dictionary<string, Sprite> Assets_Sprites = new Dictionary<string, Sprite>();
	static Dictionary<string, Font> Assets_Font = new Dictionary<string, Font>();
	public static Dictionary<string, Texture2D> Assets_Textures = new Dictionary<string, Texture2D>();
	static Dictionary<string, Part_BodyPart> Assets_BodyParts = new Dictionary<string, Part_BodyPart>();


	/// <summary>
	/// Empties every asset map but leaves the custom enum names, which ClearAllCustomEnums resets
	/// separately.
	/// </summary>
	public static void ClearAllModdedObjects()
	{
		Assets_GameObjects.Clear();
		Assets_Animations.Clear();
		Assets_Materials.Clear();
		Assets_Particles.Clear();
		Assets_Sprites.Clear();
		Assets_Font.Clear();
		Assets_Textures.Clear();
		Assets_BodyParts.Clear();
	}

	
	/// <summary>
	/// Keyed by the object's name: a second asset with the same name is refused and false returned,
	/// leaving the first in place.
	/// </summary>
	public static bool RegisterAsset(GameObject inGO)
	{
		if (Assets_GameObjects.ContainsKey(inGO.name))
			return false;
		Assets_GameObjects.Add(inGO.name, inGO);
		return true;
	}

	/// Used for Spawners, as you can assign either a Prefab or ParticleSystem GO.
	public static GameObject LoadGameObject(string inName)
	{
		// A registered GameObject wins; otherwise the name is tried as a particle, so a
		// ParticleSystem's GameObject can stand in.
		if(inName != null && Assets_GameObjects.TryGetValue(inName, out GameObject Obj))
			return Obj;

		return LoadParticleAsGameObj(inName);
	}
	static GameObject LoadParticleAsGameObj(string inName)
	{
		ParticleSystem Par = LoadParticle(inName);
		if (Par)
			return Par.gameObject;
		return null;
	}


	public static bool RegisterAsset(AnimationClip inAC)
	{
		if (Assets_Animations.ContainsKey(inAC.name))
			return false;
		Assets_Animations.Add(inAC.name, inAC);
		return true;
	}
	public static AnimationClip LoadAnim(string inName)
	{
		return (inName != null && Assets_Animations.TryGetValue(inName, out AnimationClip Obj)) ? Obj : null;
	}


	public static bool RegisterAsset(Material inMat)
	{
		if (Assets_Materials.ContainsKey(inMat.name))
			return false;
		Assets_Materials.Add(inMat.name, inMat);
		return true;
	}
	public static Material LoadMaterial(string inName)
	{
		return (inName != null && Assets_Materials.TryGetValue(inName, out Material Obj)) ? Obj : null;
	}


	public static bool RegisterAsset(ParticleSystem inParticle)
	{
		if (Assets_Particles.ContainsKey(inParticle.name))
			return false;
		Assets_Particles.Add(inParticle.name, inParticle);
		return true;
	}
	public static ParticleSystem LoadParticle(string inName)
	{
		// Registered particles come first; on a miss the Effects library list is searched and the
		// ParticleSystem component taken from the matching GameObject.
		return (inName != null && Assets_Particles.TryGetValue(inName, out ParticleSystem Obj)) ? Obj : (CheckLibraryStorage(inName, LibraryStorageList.Library.Effects, out Obj, true) ? Obj : null);
	}


	public static bool RegisterAsset(Sprite inSprite)
	{
		if (Assets_Sprites.ContainsKey(inSprite.name))
			return false;
		Assets_Sprites.Add(inSprite.name, inSprite);
		return true;
	}
	public static Sprite LoadSprite(string inName)
	{
		return (inName != null && Assets_Sprites.TryGetValue(inName, out Sprite Obj)) ? Obj : null;
	}


	public static bool RegisterAsset(Texture2D inTex)
	{
		if (Assets_Textures.ContainsKey(inTex.name))
			return false;
		Assets_Textures.Add(inTex.name, inTex);
		return true;
	}
	public static Texture2D LoadTexture(string inName)
	{
		return (inName != null && Assets_Textures.TryGetValue(inName, out Texture2D Obj)) ? Obj : null;
	}


	public static bool RegisterAsset(Font inFont)
	{
		if (Assets_Font.ContainsKey(inFont.name))
			return false;
		Assets_Font.Add(inFont.name, inFont);
		return true;
	}
	public static Font LoadFont(string inName)
	{
		return (inName != null && Assets_Font.TryGetValue(inName, out Font Obj)) ? Obj : null;
	}


	// Assigns an external BodyPart Prefab (.bodypart) to the game.
	public static void RegisterAsset(Part_BodyPart inPart)
	{
		// Unlike the other overloads, a duplicate name is ignored silently and nothing is
		// returned.
		if (!Assets_BodyParts.ContainsKey(inPart.name))
			Assets_BodyParts.Add(inPart.name, inPart);
	}

	// Retrieves an external BodyPart from the game.
	public static Part_BodyPart LoadPart(string inName)
	{
		if (!Assets_BodyParts.TryGetValue(inName, out Part_BodyPart Obj))
			return null;
		return Obj;
	}


	/// <summary>
	/// Loads folder/name through Resources.Load, so the folder Particles gives the path
	/// Particles/name.
	/// </summary>
	static bool CheckResourcesFolder<T> (string inName, string inFolder, out T foundObj) where T : UnityEngine.Object 							// "Particles/" "Fonts/" etc.
	{
		foundObj = UnityEngine.Resources.Load<T>(inFolder + "/" + inName);
		return (foundObj != null);
	}

	static bool CheckLibraryStorage<T>(string inName, LibraryStorage inList, out T foundObj, bool getComponent=false) where T : UnityEngine.Object
	{
		// Linear search; the first entry whose name equals inName is used.
		Object Obj = inList.Storage.Find(o => o.name == inName);
		// With getComponent the match is cast to GameObject and its T component returned;
		// otherwise it is cast to T, giving null when the type differs.
		foundObj = (Obj != null) ? (getComponent ? ((GameObject)Obj).GetComponent<T>() : Obj as T) : (T)((object)null);
		return (foundObj != null);
	}


	/// <summary>
	/// Custom enum names are cut to this many characters before use.
	/// </summary>
	static readonly int MaxEnumNameLength = 15;
	static Dictionary<System.Type, Dictionary<int, string>> CustomEnumNamesByInt = new Dictionary<System.Type, Dictionary<int, string>>();

	public static void ClearAllCustomEnums()
	{
		CustomEnumNamesByInt.Clear();
	}

	public static bool RegisterAndReturnCustomEnum<T>(string inName, out T customEnum) where T : struct, System.IConvertible
	{
		// Value 0 is what the caller gets on every false return.
		customEnum = (T)System.Enum.ToObject(typeof(T), 0);
		if(string.IsNullOrEmpty(inName))
			return false;
		inName = inName.Trim();
		// Example: "  Very Long Custom Name " trims to 21 characters and is cut to "Very Long
		// Custo".
		if (inName.Length > MaxEnumNameLength)
			inName = inName.Substring(0, MaxEnumNameLength);
		if (System.Enum.IsDefined(typeof(T), inName))
			return false;						// Example: "PET" can't be ANOTHER pet type, since specific Mod support would break
		T[] AllVals = (T[])System.Enum.GetValues(typeof(T));
		// The new value is the lowercase name's hash plus the last value Enum.GetValues returns,
		// so the same name gives the same value within a run; a sum past int range wraps around
		// unless checked arithmetic is on.
		int LastVal = System.Convert.ToInt32(AllVals[AllVals.Length - 1]);
		int pseudoRandomHash = (inName.ToLower()).GetHashCode();
		int newValue = pseudoRandomHash + LastVal;

		customEnum = (T)System.Enum.ToObject(typeof(T), newValue);
		if(!CustomEnumNamesByInt.ContainsKey(typeof(T)))
			CustomEnumNamesByInt.Add(typeof(T), new Dictionary<int, string>());
		// Registering a name again returns true with the same value but logs nothing; if a
		// different name already holds the value, the first name stays.
		if (!CustomEnumNamesByInt[typeof(T)].ContainsKey(newValue))
		{
			CustomEnumNamesByInt[typeof(T)].Add(newValue, inName);
			Mod_Manager.AddToLog(" > CUSTENUM: " + inName + " to " + typeof(T).ToString() + " at index " + newValue, Mod_Manager.LogType.Standard);
		}
		return true;
	}

	/// <summary>
	/// Declared enum members are looked up first, then custom names for this type, else "Unknown".
	/// </summary>
	public static string ReturnEnumName<T>(int inVal) where T : struct, System.IConvertible
	{
		if (System.Enum.IsDefined(typeof(T), inVal))
			return System.Enum.ToObject(typeof(T), inVal).ToString();
		else if (CustomEnumNamesByInt.ContainsKey(typeof(T)) && CustomEnumNamesByInt[typeof(T)].ContainsKey(inVal))
			return CustomEnumNamesByInt[typeof(T)][inVal];
		return "Unknown";
	}
	public static bool ReturnAllCustomEnums<T>(out List<T> customEnums) where T : struct, System.IConvertible
	{
		customEnums = null;
		// False with a null list when no custom value of this type was ever registered; otherwise
		// the values follow the dictionary's key order.
		if (!CustomEnumNamesByInt.ContainsKey(typeof(T)))
			return false;
		customEnums = new List<T>();
		foreach(int index in CustomEnumNamesByInt[typeof(T)].Keys)
			customEnums.Add((T)System.Enum.ToObject(typeof(T), index));
		return true;
	}

}
