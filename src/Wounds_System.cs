/*
 * Produces the visible and audible results of hits and deaths on characters: blood painted into
 * textures on cloned materials, guts objects, gibs, sprays, surface splats, pools, impact effects
 * and hit sounds, plus scripted head and body destruction and elemental deaths.
 * DefineWoundsAndDeath has to run first, because the static cards, prefab dictionaries and
 * death-animation cards it fills are read throughout, for example GibCard by GenerateGibs and
 * Default_ImpactPows by GenerateImpactPow. A typical hit goes through SimulateHit to ApplyGore,
 * which fans out to PaintBlood, GenerateGuts, GenerateGibs and ApplyBloodSprays. Sounds and the
 * impact effect follow only when the victim's room is the camera's current room. Blood marks live
 * in one texture per PaintBlood call, shared by every material with a _BloodTex slot that the call
 * touches, and FadeBlood later lowers its alpha. Elemental deaths attach a GoreDeathEffect
 * subclass component that drives timed flashes and ends itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Everything here is static apart from the nested component classes; deriving from MonoBehaviour
/// gives the static methods direct access to Instantiate and Destroy.
/// </summary>
public class Wounds_System : MonoBehaviour
{
	#region Setup

	/// <summary>
	/// Prefix for shader paths passed to Resources.Load; Disintegrate_Nexus appends a shader name
	/// to it.
	/// </summary>
	public static string shaderPath = "Code/Shaders/";

	/// <summary>
	/// Assigned by DefineWoundsAndDeath. GenerateGibs falls back to its Objects1 list, and the
	/// destruction code uses its Objects2 when a victim has no gib card of its own.
	/// </summary>
	public static StatCard_Textures GibCard;
	public static StatCard_Textures SprayCard;
	/// <summary>
	/// Supplies the splat textures that the public PaintBlood overload picks by damage, and the
	/// Materials3 list that BloodyExplosion hands to CreateLiquidPool.
	/// </summary>
	public static StatCard_Textures SplatCard;
	public static StatCard_Textures FootprintCard;
	/// <summary>
	/// Its Textures1 provide the texture that DestroyBody paints through ReplaceBloodTexture.
	/// </summary>
	public static StatCard_Textures ApplecoreCard;
	/// <summary>
	/// Passed as the card for the pool splat in CreateLiquidPool.
	/// </summary>
	public static StatCard_Textures PoolCard;
	public static StatCard_Textures PuffCard;
	/// <summary>
	/// Holds one prefab per ModelParts value, loaded by DefineWoundsAndDeath. Add throws on a
	/// duplicate key, so that method can only fill these dictionaries once. A missing resource is
	/// stored as a null entry rather than failing at load.
	/// </summary>
	public static Dictionary<ModelParts, GameObject> Default_Applecores = new Dictionary<ModelParts, GameObject>();
	/// <summary>
	/// Indexed directly by GenerateImpactPow. The crit flash is instantiated without a null check,
	/// while the damage-type defaults return early when their entry is null.
	/// </summary>
	public static Dictionary<ImpactPows, GameObject> Default_ImpactPows = new Dictionary<ImpactPows, GameObject>();
	public static Effect_RagdollStars Default_LostCorpusStars;
	/// <summary>
	/// PaintOnBloodTexture and ReplaceBloodTexture share this signature, so the protected
	/// PaintBlood can either draw a splat into an existing blood texture or swap in a new one. The
	/// first argument is the texture produced earlier in the same call, which is always null on the
	/// single invocation PaintBlood makes.
	/// </summary>
	protected delegate Texture2D PaintBloodMethod(Texture2D bloodTexture, Texture2D inOriginalSplat, Material inMat, Color inBlood, float inHoleThresh, SkinnedMeshRenderer hitPart, ModelParts inPartType, Vector3 inHitCoords, Vector3 inNormal);
	/// <summary>
	/// ShockToDeath and DeResToDeath assign these to the victim's ReplaceDeathAnimation.
	/// </summary>
	static StatCard_Animation DeathType_Electrocuted, DeathType_DeRes;

	private static ModelParts[] ModelPartByUnarmedSlot = new ModelParts[] { ModelParts.Hand_R, ModelParts.Hand_L, ModelParts.Foot_L, ModelParts.Foot_R, ModelParts.Head };
	/// <summary>
	/// Wound-color overrides for four damage types. ReturnBloodColorByDamageType uses the victim's
	/// own blood for every other type, and FreezeToDeath reads the Cold entry directly. Color
	/// components above 1 are allowed by Color and are kept.
	/// </summary>
	private static Dictionary<DamageType, Color> WoundColorByDamageType = new Dictionary<DamageType, Color>()
	{
		{ DamageType.Burn, new Color(.2f, 0, .5f) },
		{ DamageType.Caustic, new Color(.2f, 1, .1f) },
		{ DamageType.Cold, new Color(.8f, .8f, 2) },
		{ DamageType.Negative, new Color(.2f, 0, .3f) },
	};

	/// <summary>
	/// Must run before any hit code, and only once, since both dictionaries use Add. It resolves
	/// the cards by name and walks every enum value, building each resource path from the enum
	/// name.
	/// </summary>
	public static void DefineWoundsAndDeath()
	{   // BLOOD PART

		GibCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Blood_Gibs");
		SprayCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Blood_Sprays");
		SplatCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Blood_Splats");
		FootprintCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Blood_Footprints");
		ApplecoreCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Blood_Applecores");
		PoolCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Blood_Pools");
		// The path is built from the enum name, so ModelParts.Head loads
		// Characters/Gore/Guts_Char_Head1.
		foreach (ModelParts p in System.Enum.GetValues(typeof(ModelParts)))
			Default_Applecores.Add(p, Resources.Load("Characters/Gore/Guts_Char_" + p.ToString() + "1") as GameObject);

		foreach (ImpactPows i in System.Enum.GetValues(typeof(ImpactPows)))
			Default_ImpactPows.Add(i, Resources.Load("Effects/Hit_" + i.ToString()) as GameObject);
		Default_LostCorpusStars = Resources.Load<Effect_RagdollStars>("Effects/Effect_Knockout");

		// DEATH PART



		DeathType_Electrocuted = StatCard_Animation.ReturnCardByName("Death_Shock");
		DeathType_DeRes = StatCard_Animation.ReturnCardByName("Death_DeRes");
	}

	/// <summary>
	/// Keys for Default_ImpactPows. Each name is appended to Effects/Hit_ at load time, so renaming
	/// a value changes which prefab is loaded.
	/// </summary>
	public enum ImpactPows { Pow, Slash, Shock, CritHit, Pierce, Block, BlockPerfect, BlockBad, Burn }

	#endregion
	#region Material & Texture Utility
	/// <summary>
	/// Picks a random material from the heaviest tier the damage reaches that has entries, and
	/// falls through to lighter tiers. For example, damage 5 with an empty Materials3 drops to
	/// Materials2, while damage 0.5 checks only Materials. Returns null when every tier it may
	/// reach is empty.
	/// </summary>
	public static Material ReturnSprayByDamage_Material(float inDmg, StatCard_Textures inCard)
	{
		if (inDmg >= 3 && inCard.Materials3.Count > 0)
			return PriteVan.RandomElement(inCard.Materials3);
		else if (inDmg >= 1 && inCard.Materials2.Count > 0)
			return PriteVan.RandomElement(inCard.Materials2);
		else if (inCard.Materials.Count > 0)
			return PriteVan.RandomElement(inCard.Materials);
		else
			return null;
	}
	/// <summary>
	/// Uses the same tiering on textures, with thresholds 15 and 2. DestroyBody paints with damage
	/// 20+5d at scale 5, and d is clamped to 6–25. PaintBlood passes (20+5d)/25 here, which is 2 to
	/// 5.8, so that splat comes from Textures2.
	/// </summary>
	public static Texture2D ReturnSplatByDamage_Texture(float inDmg, StatCard_Textures inCard)
	{
		if (inDmg >= 15 && inCard.Textures3.Count > 0)
			return PriteVan.RandomElement(inCard.Textures3);
		else if (inDmg >= 2 && inCard.Textures2.Count > 0)
			return PriteVan.RandomElement(inCard.Textures2);
		else if (inCard.Textures1.Count > 0)
			return PriteVan.RandomElement(inCard.Textures1);
		else
			return null;
	}

	/// <summary>
	/// Stain a victim's body with blood.
	/// </summary>
	/// <param name="inHitCoords">The center of where they'll be blood at.</param>
	/// <param name="inNormal">Normal vector of the surface he's bleeding from.</param>
	/// <param name="inScale">Scale of the victim.</param>
	/// <param name="holeThreshold">Can be decreased to indicate more damage and closeness to death.</param>
	public static void PaintBlood(float inDmg, DamageType inDmgType, List<SkinnedMeshRenderer> inPartsHit,
		Vector3 inHitCoords, Color inColor, Vector3 inNormal, float inScale, float holeThreshold, ModelParts inPartType)
	{
		// The lookup divides damage by scale squared, so 16 damage on a scale-2 victim becomes 4
		// and selects Textures2. An empty card yields a null texture, and the protected overload
		// then returns without painting.
		PaintBlood(inDmg, inDmgType, inPartsHit, inHitCoords, inColor, inNormal, inScale, holeThreshold, inPartType, ReturnSplatByDamage_Texture(inDmg / (inScale * inScale), SplatCard), PaintOnBloodTexture);
	}
	/// <summary>
	/// Paints one splat for the whole call. The first material with a _BloodTex property, across
	/// all hit renderers in list order, generates splatMap through inPaintBloodMethod. Every later
	/// matching material then receives that same texture. Each matching material is replaced in the
	/// array by Effects_ObjectVisuals.ReturnMaterialCloned before it is written, and the array is
	/// assigned back to sharedMaterials.
	/// </summary>
	protected static void PaintBlood(float inDmg, DamageType inDmgType, List<SkinnedMeshRenderer> inPartsHit,
		Vector3 inHitCoords, Color inBlood, Vector3 inNormal, float inScale, float holeThreshold, ModelParts inPartType, Texture2D inSplatTexture, PaintBloodMethod inPaintBloodMethod)
	{
		// Nothing is painted when blood is turned off or no splat texture was found.
		if (!Game_Manager.gameOptions.Game_Blood_On || inSplatTexture == null)
			return;

		// A threshold of 1 keeps PaintOnBloodTexture's hole term at 1 for every alpha, so with
		// gore off the splat only tints and never blackens pixels.
		if (!Game_Manager.gameOptions.Game_Gore_On)
			holeThreshold = 1;

		// COLORING BETWEEN TYPES
		Texture2D splatMap = null;
		// Limits the paint method to one run per call, even when many materials qualify.
		bool splatDone = false;
		// Negative damage always paints a fixed purple and ignores inBlood. Burn and DeRes darken
		// inBlood through BurnColor. Every other type paints inBlood unchanged.
		Color splatColor = inDmgType == DamageType.Negative ? new Color(.24f, 0, .30f, 1) :
			(inDmgType == DamageType.Burn || inDmgType == DamageType.DeRes ? BurnColor(inBlood) : inBlood);


		// EXECUTIONS
		SkinnedMeshRenderer hitPart = null;
		for (int p = 0; p < inPartsHit.Count; p++)
		{
			hitPart = inPartsHit[p];
			// Null entries in the list are skipped without affecting the others.
			if (hitPart)
			{   // for equipment and body parts compatible to blood application, paint proper blood marks
				Material[] mats = hitPart.sharedMaterials;
				for (int i = 0; i < mats.Length; i++)
				{
					// Materials without a _BloodTex slot keep their current entry in the array
					// untouched.
					if (mats[i] && mats[i].HasProperty("_BloodTex"))
					{
						mats[i] = Effects_ObjectVisuals.ReturnMaterialCloned(mats[i]);
						if (!splatDone)
						{   // this paints the same splat (and generates the materials individually, if the same splat needs to be made)
							// splatMap is still null here, so PaintOnBloodTexture finds or creates
							// the texture from this material through ConfirmBloodTexture, while
							// ReplaceBloodTexture builds a fresh one.
							splatMap = inPaintBloodMethod(splatMap, inSplatTexture, mats[i], splatColor, holeThreshold, inPartsHit[p], inPartType, inHitCoords, inNormal);
							splatDone = true;
						}
						// Every qualifying material, including those on later renderers such as
						// armor, points at the same texture, so later painting or fading of it
						// shows on all of them.
						mats[i].SetTexture("_BloodTex", splatMap);
						// This is a reference comparison, so it matches the first renderer and any
						// repeat of it in the list. The 0.65 factor scales only rgb and keeps
						// alpha, turning (1, .2, .2) into (.65, .13, .13).
						if (inPartsHit[p] == inPartsHit[0])     // Blood on the body should appear a little darker, since it is initial, big highlight
							if (mats[i].HasProperty("_BloodColor"))
								mats[i].SetColor("_BloodColor", new Color(inBlood.r * .65f, inBlood.g * .65f, inBlood.b * .65f, inBlood.a));
					}
				}
				// set materials to ensure they actual are updated, because I have to set a custom material sometimes
				hitPart.sharedMaterials = mats;
			}
		}
	}

	/// <summary>
	/// Alpha-composites the splat into the blood texture, centred on the hit's UV position and
	/// clipped to the texture's bounds. Where splat alpha is high compared with inHoleThresh, it
	/// blackens pixels instead. It returns null only when no blood texture can be found or made.
	/// </summary>
	public static Texture2D PaintOnBloodTexture(Texture2D bloodTexture, Texture2D inOriginalSplat, Material inMat, Color inBlood, float inHoleThresh, SkinnedMeshRenderer hitPart,
		ModelParts inPartType, Vector3 inHitCoords, Vector3 inNormal)
	{
		// Takes, in order, the texture from an earlier material in this call, this material's
		// existing _BloodTex, or a blank mask sized from _MainTex.
		bloodTexture = ConfirmBloodTexture(bloodTexture, inMat);
		if (bloodTexture == null)
			return null;

		Vector2 hitPos;
		// ModelParts.NONE places the splat at a random UV. Other parts project the world hit onto
		// a hidden tester mesh posed like the hit renderer.
		hitPos = inPartType == ModelParts.NONE ? PriteVan.randVect2(0, 1) : ReturnTexturePoints(ReturnTesterMesh(hitPart, inPartType), inHitCoords, inNormal);
		// Converts the UV in 0..1 into a pixel position on the blood texture.
		hitPos.x *= bloodTexture.width; hitPos.y *= bloodTexture.height;

		// These are the lower-left corners of a splat centred on the hit. With a 256x256 texture,
		// a 64x64 splat and UV (0.05, 0.5), hitPos is (12.8, 128), so startX is floor(-19.2) = -20
		// and startY is 96.
		int startX = Mathf.FloorToInt(hitPos.x - inOriginalSplat.width / 2.0f);
		int startY = Mathf.FloorToInt(hitPos.y - inOriginalSplat.height / 2.0f);

		// A negative start becomes an offset into the splat. In the example, inStartX is 20, so
		// the copy begins at texture column 0 and reads splat columns from 20.
		int inStartX = -Mathf.Min(0, startX);
		int inStartY = -Mathf.Min(0, startY);

		startX += inStartX; startY += inStartY;

		// Clips on the right and top edges as well. In the example, newWidth is min(256, 64-20) =
		// 44. A hit at x 250 gives startX 218 and width min(38, 64) = 38.
		int newWidth = Mathf.Min(bloodTexture.width - startX, inOriginalSplat.width - inStartX);
		int newHeight = Mathf.Min(bloodTexture.height - startY, inOriginalSplat.height - inStartY);

		// Both reads cover the same rectangle size in row order, so index i addresses matching
		// pixels in the two arrays.
		Color[] originalPixels = inOriginalSplat.GetPixels(inStartX, inStartY, newWidth, newHeight);
		Color[] currentPixels = bloodTexture.GetPixels(startX, startY, newWidth, newHeight);

		Color newColor;
		float newGlow;
		for (int i = 0; i < originalPixels.Length; i++)
		{
			// Splat alpha is the blend weight: alpha 1 replaces the pixel with the blood color,
			// and alpha 0 keeps the current pixel.
			newColor = Color.Lerp(currentPixels[i], inBlood, originalPixels[i].a);
			// RoundToInt(min(1, 1 − alpha + thresh)) drops to 0 once alpha reaches about thresh +
			// 0.5. With threshold 0.2, pixels with alpha of roughly 0.7 and above turn black; a
			// threshold of 1 never produces 0.
			newGlow = Mathf.RoundToInt(Mathf.Min(1, 1f - originalPixels[i].a + inHoleThresh));
			// The ceiling of the current pixel's mean rgb is 1 for any stored pixel that isn't
			// black and 0 for a black one. Holes therefore stay black under later splats.
			newGlow *= Mathf.CeilToInt((currentPixels[i].r + currentPixels[i].g + currentPixels[i].b) / 3f);
			newColor *= newGlow;
			// Alpha only ever grows here, so overlapping splats never fade earlier marks; only
			// FadeBlood lowers it.
			newColor.a = Mathf.Max(originalPixels[i].a, currentPixels[i].a);
			// The splat array doubles as the output buffer written back by SetPixels.
			originalPixels[i] = newColor;
		}


		bloodTexture.SetPixels(startX, startY, newWidth, newHeight, originalPixels);
		// Apply uploads the edits, including the initial fill of a mask that NewBloodTexture has
		// just created.
		bloodTexture.Apply();
		return bloodTexture;
	}

	/// <summary>
	/// Returns a new texture the size of the splat, holding the splat tinted by inBlood. The
	/// position, mesh, material and threshold arguments are not used. Called through PaintBlood,
	/// the incoming texture is null, so nothing is destroyed there.
	/// </summary>
	public static Texture2D ReplaceBloodTexture(Texture2D bloodTexture, Texture2D inOriginalSplat, Material inMat, Color inBlood,
		float inHoleThresh, SkinnedMeshRenderer hitPart, ModelParts inPartType, Vector3 inHitCoords, Vector3 inNormal)
	{
		if (bloodTexture)
			Destroy(bloodTexture);

		bloodTexture = new Texture2D(inOriginalSplat.width, inOriginalSplat.height, TextureFormat.ARGB32, false);

		Color[] colors = inOriginalSplat.GetPixels();
		for (int i = 0; i < colors.Length; i++)
			colors[i] *= inBlood;

		bloodTexture.SetPixels(colors);
		bloodTexture.Apply();
		return bloodTexture;
	}

	/// <summary>
	/// The ?? operator tests plain C# null, not Unity's destroyed state. The as cast yields null
	/// when the property holds a texture that is not a Texture2D, which moves on to the next
	/// fallback.
	/// </summary>
	private static Texture2D ConfirmBloodTexture(Texture2D inBloodTexture, Material inMat)
	{
		return inBloodTexture ?? inMat.GetTexture("_BloodTex") as Texture2D ?? NewBloodTexture(inMat.GetTexture("_MainTex") as Texture2D);
	}

	/// <summary>
	/// Height is fixed at 256, and the width multiplier is the integer quotient of the base's width
	/// over its height. A 1024x512 base gives a 512x256 mask, and a square one gives 256x256.
	/// </summary>
	private static Texture2D NewBloodTexture(Texture2D baseOnTexture)
	{
		return NewBloodTexture(256, baseOnTexture.width / baseOnTexture.height);
	}
	private static Texture2D NewBloodTexture(int dimensions, int inWidthScale)
	{
		Texture2D newBloodMask = new Texture2D(inWidthScale * dimensions, dimensions, TextureFormat.ARGB32, false);
		// The fill has zero alpha, so the new mask shows nothing until painted. Its nonzero rgb
		// makes PaintOnBloodTexture's hole test treat untouched pixels as not black. Red is
		// clamped to 1 when stored in ARGB32.
		Color newColor = new Color(1.25f, .25f, .25f, 0);
		Color[] colors = new Color[newBloodMask.width * newBloodMask.height];
		for (int i = 0; i < colors.Length; i++) colors[i] = newColor;
		// There is no Apply here; the only path to this method goes through PaintOnBloodTexture,
		// whose final Apply uploads the pixels.
		newBloodMask.SetPixels(0, 0, newBloodMask.width, newBloodMask.height, colors);

		newBloodMask.name = "BloodTexture_" + Game_Manager.timeInSceneScaled + "______________________________BLOOD";
		return newBloodMask;
	}

	/// <summary>
	/// Fades every roster member's combatant. FadeBlood on a Target_Object returns early for null.
	/// </summary>
	public static void FadeBlood(Squad_Main inSquad, float inAmount)
	{
		foreach (Char_Data d in inSquad.myRoster)
			FadeBlood(d.ReturnMyCombatant(), inAmount);
	}
	/// <summary>
	/// Characters with the Mushy trait or the MajorDamage death flag keep their marks. Only the
	/// first renderer of head, body, right foot and each hand is faded, and only the head slot is
	/// also checked for a null part.
	/// </summary>
	public static void FadeBlood(Target_Object inDude, float inAmount)
	{
		if (inDude == null || Stats_Manager.HaveTrait(inDude, TraitList.Mushy) || inDude.HasDeathFlag(DeathFlags.MajorDamage))
			return;

		Dictionary<ModelParts, Part_BodyPart> bodyPartsBySlot = inDude.myBodyPartsBySlot;
		if (bodyPartsBySlot.ContainsKey(ModelParts.Head) && bodyPartsBySlot[ModelParts.Head])
			FadeBlood(bodyPartsBySlot[ModelParts.Head].mySMRs[0], inAmount);
		if (bodyPartsBySlot.ContainsKey(ModelParts.Body))
			FadeBlood(bodyPartsBySlot[ModelParts.Body].mySMRs[0], inAmount);
		if (bodyPartsBySlot.ContainsKey(ModelParts.Foot_R))
			FadeBlood(bodyPartsBySlot[ModelParts.Foot_R].mySMRs[0], inAmount);
		if (bodyPartsBySlot.ContainsKey(ModelParts.Hand_R))
			FadeBlood(bodyPartsBySlot[ModelParts.Hand_R].mySMRs[0], inAmount);
		if (bodyPartsBySlot.ContainsKey(ModelParts.Hand_L))
			FadeBlood(bodyPartsBySlot[ModelParts.Hand_L].mySMRs[0], inAmount);
	}

	/// <summary>
	/// Finds the first material that Effects_ObjectVisuals.MaterialIsCloned reports as cloned and
	/// that has a _BloodTex texture. It lowers every pixel's alpha in that texture by inAmount,
	/// clamped at 0, and then returns. For example, 0.25 takes alpha 0.9 to 0.65 and 0.1 to 0.
	/// Because painted materials share one texture, a single pass fades all of them.
	/// </summary>
	public static void FadeBlood(SkinnedMeshRenderer inCorePartRenderer, float inAmount)
	{
		Texture2D outputTexture = null;
		Color[] colors;
		Material[] corePartMats = inCorePartRenderer.sharedMaterials;
		for (int m = 0; m < corePartMats.Length; m++)
		{
			if (Effects_ObjectVisuals.MaterialIsCloned(corePartMats[m]))
			{
				outputTexture = (outputTexture == null && corePartMats[m].HasProperty("_BloodTex") ? corePartMats[m].GetTexture("_BloodTex") as Texture2D : outputTexture);
				if (outputTexture)
				{
					colors = outputTexture.GetPixels(0, 0, outputTexture.width, outputTexture.height);
					for (int c = 0; c < colors.Length; c++)
						colors[c].a = Mathf.Clamp01(colors[c].a - inAmount);
					outputTexture.SetPixels(0, 0, outputTexture.width, outputTexture.height, colors);
					outputTexture.Apply();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Hidden helper renderers created on first use, one for heads and one for every other part.
	/// They are shared by all callers and re-posed on each call.
	/// </summary>
	private static SkinnedMeshRenderer uvTest_Head;
	private static SkinnedMeshRenderer uvTest_Body;
	/// <summary>
	/// Copies the hit renderer's position, rotation, world scale, root bone and bone array onto the
	/// matching tester, which ReturnTexturePoints then uses to map world hits into local space. The
	/// ! test also rebuilds a tester that has been destroyed. Because testers are shared, each one
	/// reflects only the most recent call.
	/// </summary>
	public static SkinnedMeshRenderer ReturnTesterMesh(SkinnedMeshRenderer inMesh, ModelParts inPart)
	{
		SkinnedMeshRenderer toReturn;
		if (inPart == ModelParts.Head)
		{
			if (!uvTest_Head)
			{
				uvTest_Head = (Instantiate(Resources.Load(@"Characters/UV_TestParts/Head_UV_Tester")) as GameObject).GetComponent<SkinnedMeshRenderer>();
				uvTest_Head.gameObject.SetActive(false);
				uvTest_Head.name = "UV Test - Head";
			}
			toReturn = uvTest_Head;
		}
		else
		{
			if (!uvTest_Body)
			{
				uvTest_Body = (Instantiate(Resources.Load(@"Characters/UV_TestParts/Body_UV_Tester")) as GameObject).GetComponent<SkinnedMeshRenderer>();
				uvTest_Body.gameObject.SetActive(false);
				uvTest_Body.name = "UV Test - Body";
			}
			toReturn = uvTest_Body;
		}
		toReturn.transform.position = inMesh.transform.position;
		toReturn.transform.rotation = inMesh.transform.rotation;
		// The tester was instantiated without a parent, so writing lossyScale into localScale
		// reproduces the hit renderer's world scale.
		toReturn.transform.localScale = inMesh.transform.lossyScale;
		toReturn.rootBone = inMesh.rootBone;
		toReturn.bones = inMesh.bones;

		return toReturn;
	}

	/// <summary>
	/// Converts a world hit into a UV on the mesh. It takes the nearest vertex in local space,
	/// offsets that vertex's UV by the hit's displacement measured along a side axis and an up axis
	/// built from the normal, and wraps the result into [0,1).
	/// </summary>
	public static Vector2 ReturnTexturePoints(SkinnedMeshRenderer inMesh, Vector3 inHitCoords, Vector3 inNormal)
	{
		// https://answers.unity.com/questions/1056687/calculate-pixel-coordinates-from-contact-with-mesh.html
		inHitCoords = inMesh.transform.InverseTransformPoint(inHitCoords);
		Vector3[] verts = inMesh.sharedMesh.vertices;
		// l starts at 999, so when no vertex lies within squared distance 999 of the hit, vertex 0
		// is used.
		int cur = 0; float l = 999, d; // checks distance based on $inHitCoords
		for (int i = 0; i < verts.Length; i++)
		{
			d = (inHitCoords - inMesh.sharedMesh.vertices[i]).sqrMagnitude;
			if (d < l)
			{
				l = d; cur = i;
				// The search stops at the first vertex within squared distance 0.1, even if a
				// closer one comes later.
				if (d <= .10f)
					break;
			}
		}
		Vector3 org = verts[cur];
		// forward points into the surface. OrthoNormalize normalizes it and makes up perpendicular
		// to it, and the cross product then gives the sideways axis of this frame.
		Vector3 forward = -inNormal; Vector3 up = Vector3.up;
		Vector3.OrthoNormalize(ref forward, ref up);
		Vector3 wid = Vector3.Cross(forward, up);
		Vector2 uv = inMesh.sharedMesh.uv[cur];
		Vector2 loc;
		// Dot products of the offset from the vertex with the side and up axes give the hit's
		// position within that plane.
		loc.x = (inHitCoords.x - org.x) * wid.x + (inHitCoords.y - org.y) * wid.y + (inHitCoords.z - org.z) * wid.z;
		loc.y = (inHitCoords.x - org.x) * up.x + (inHitCoords.y - org.y) * up.y + (inHitCoords.z - org.z) * up.z;
		// Local-space distances are added straight to the UV, so one local unit moves the result
		// by a full texture width. A vertex UV of (0.95, 0.3) with an offset of (0.1, −0.05)
		// becomes (1.05, 0.25).
		uv += loc;
		// Subtracting the floor wraps each coordinate into [0,1): 1.05 becomes 0.05 and −0.2
		// becomes 0.8.
		uv.x -= Mathf.FloorToInt(uv.x);
		uv.y -= Mathf.FloorToInt(uv.y);
		return uv;
	}

	#endregion
	#region Gibs & Guts
	/// <summary>
	/// Spawns a guts object for a part and records it in myGutsParts, which also prevents a second
	/// spawn. Stage 0 is normal guts. totalDestruction picks a random ruined prefab at stage 1 and
	/// replaces existing stage-0 guts, but not stage-1 ones. With an empty ruined list it uses the
	/// normal prefab, still marked stage 1, unless guts already exist.
	/// </summary>
	public static void GenerateGuts(Combatant_Base inChar, ModelParts inPart, bool totalDestruction)
	{
		if (!Game_Manager.gameOptions.Game_Gore_On)
			return;

		Dictionary<ModelParts, Part_BodyPart> combatantBodyByPart = inChar.myBodyPartsBySlot;
		// A head already flagged HeadDestroyed gets no more guts, and parts missing from the body
		// dictionary are skipped.
		if ((inPart == ModelParts.Head && inChar.HasDeathFlag(DeathFlags.HeadDestroyed)) || !combatantBodyByPart.ContainsKey(inPart))
			return;

		if (inChar.myGutsParts == null)
			inChar.myGutsParts = new Dictionary<ModelParts, SubClass.GutsPart>();

		GameObject gutsObjectPrefab = combatantBodyByPart[inPart].myGutsRef;

		if (totalDestruction && combatantBodyByPart[inPart].myGutsRuined.Length > 0)
		{
			if (inChar.myGutsParts.ContainsKey(inPart))
			{
				// A stage above 0 means ruined guts already exist, so repeated total destruction
				// does nothing.
				if (inChar.myGutsParts[inPart].myStage > 0)
					return;
				// The old object and its key are removed so the Add at the end can't hit a
				// duplicate key.
				Destroy(inChar.myGutsParts[inPart].gameObject);
				inChar.myGutsParts.Remove(inPart);
			}

			gutsObjectPrefab = PriteVan.RandomElement(combatantBodyByPart[inPart].myGutsRuined);
		}

		else if (inChar.myGutsParts.ContainsKey(inPart) || gutsObjectPrefab == null)
			return;

		SubClass.GutsPart guts = GenerateGutsObject(gutsObjectPrefab, combatantBodyByPart[inPart], inChar.MyBlood);
		guts.myStage = totalDestruction ? 1 : 0;
		// Both branches above leave the key absent at this point, so Add doesn't throw.
		inChar.myGutsParts.Add(inPart, guts);
	}

	/// <summary>
	/// Instantiates the guts at the part's pose and on its layer. Its SkinnedMeshRenderer gets the
	/// original part's root bone and bone array so it deforms with the same skeleton. The object is
	/// then parented beside the original part. Both the prefab and the part need a
	/// SkinnedMeshRenderer.
	/// </summary>
	private static SubClass.GutsPart GenerateGutsObject(GameObject inGuts, Part_BodyPart inOriginalPart, Color inBlood)
	{
		GameObject gutsObj = Instantiate(inGuts, inOriginalPart.transform.position, inOriginalPart.transform.rotation);
		SubClass.GutsPart gutsPart = gutsObj.AddComponent<SubClass.GutsPart>();
		gutsPart.gameObject.SetActive(true);
		gutsObj.layer = inOriginalPart.gameObject.layer;

		SkinnedMeshRenderer parentSMR = inOriginalPart.GetComponent<SkinnedMeshRenderer>();
		// Apply bones to drop some limbs their correct way
		gutsPart.mySkinnedMeshRenderer = gutsPart.GetComponent<SkinnedMeshRenderer>();
		gutsPart.mySkinnedMeshRenderer.rootBone = parentSMR.rootBone;
		gutsPart.mySkinnedMeshRenderer.bones = parentSMR.bones;

		ApplyBloodColor_GPU_Instancing(gutsPart.GetComponent<Renderer>(), inBlood);
		gutsPart.myBlood = inBlood;
		gutsObj.transform.parent = inOriginalPart.transform.parent;

		return gutsPart;
	}

	/// <summary>
	/// Sets _BloodColor through a MaterialPropertyBlock, which changes this renderer's value
	/// without touching its materials. The new block replaces whatever block the renderer already
	/// had.
	/// </summary>
	public static void ApplyBloodColor_GPU_Instancing(Renderer inRenderer, Color inBlood)
	{
		MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
		propBlock.SetColor("_BloodColor", inBlood);
		inRenderer.SetPropertyBlock(propBlock);
	}
	#endregion
	#region Specialized Effects

	/// <summary>
	/// Averages the blood with grey, then moves 80% of the way to black. Red (1,0,0,1) averages to
	/// (0.75, 0.25, 0.25, 1) and ends at (0.15, 0.05, 0.05, 1); alpha stays 1 because black's alpha
	/// is 1.
	/// </summary>
	private static Color BurnColor(Color inBlood)
	{
		return Color.Lerp((inBlood + Color.grey) / 2, Color.black, .8f);
	}

	#endregion
	#region Specialized Attack
	/// <summary>
	/// Paints a wound on the head (25% chance) or the body. The hit point sits 0.25×scale to the
	/// part's right, shifted up to ±1 unit along its forward and up axes, and the normal points
	/// from the part out through that point. canDismember lowers the threshold to 0.3 so holes can
	/// appear, and adds guts. The part must have at least one renderer.
	/// </summary>
	public static void ApplyRandomStarterWounds(Combatant_Base inChar, float inDmg, DamageType inDmgType, bool canDismember)
	{
		ModelParts partHit = (PriteVan.RandomChance(.25f) ? ModelParts.Head : ModelParts.Body);
		List<SkinnedMeshRenderer> smrs = ReturnPartRenderers(inChar, partHit);
		Transform hitTo = smrs[0].transform;

		Vector3 startPos = hitTo.position + hitTo.right * .25f * inChar.myData.myScale;
		startPos += hitTo.forward * (PriteVan.randNum(-100, 100) / 100f);
		startPos += hitTo.up * (PriteVan.randNum(-100, 100) / 100f);
		Vector3 hitNormal = (hitTo.position - startPos).normalized;

		PaintBlood(inDmg, inDmgType, smrs, startPos, inChar.MyBlood, -hitNormal, inChar.myData.myScale, (canDismember ? .3f : 1f), partHit);
		if (canDismember)
			GenerateGuts(inChar, partHit, false);
	}
	#endregion
	#region Sounds
	public static void PlaySounds_WeaponHit(Target_Object inVictim, PartLogger inPart, Weapon_Stats inWeapon, float inDmg, Vector3 inHitLocation, DamageType inDmgType, DamageSource inDmgSource, Combat_CharacterHit.HitSeverity inSeverity, bool lostCorpus, bool inHeavy)
	{
		if (inSeverity == Combat_CharacterHit.HitSeverity.Miss)
			return;
		// Volume factor of 0.5 plus 0.025 per damage, reaching 1 at 20 damage. Ranged weapons that
		// aren't thrown scale it by 0.35, so a 10-damage bullet plays at 0.75×0.35 ≈ 0.26.
		float levelDown = .5f + Mathf.Min(.5f, inDmg * .025f);
		if (inWeapon != null && inWeapon.AmRanged && inWeapon.WeaponCategory != WeaponCategories.Thrown)
			levelDown *= .35f;

		if (inSeverity == Combat_CharacterHit.HitSeverity.Crit)
		{
			Audio_Manager.PlaySound(Audio_Manager.HitSounds.Crit, inHitLocation);
			Audio_Manager.PlaySound(Audio_Manager.HitSounds.Crunch, inHitLocation);
		}

		// Ammo flagged noSFXonHit skips every severity sound below, but the crit sounds above and
		// the bite sound at the end still play.
		if (inWeapon == null || !inWeapon.AmRanged || !inWeapon.AmmoData.noSFXonHit)
		{
			// A block counts only when inVictim.AmHoldItem(0) is true. Stopped and ally hits
			// always use this branch.
			if ((inSeverity == Combat_CharacterHit.HitSeverity.Blocked && inVictim.AmHoldItem(0)) || inSeverity == Combat_CharacterHit.HitSeverity.Stopped || inSeverity == Combat_CharacterHit.HitSeverity.Ally)
			{
				// Temporarily invincible victims make no block sound, except on ally hits.
				if (!inVictim.ReturnAmInvincible_Temporary() || inSeverity == Combat_CharacterHit.HitSeverity.Ally)
				{
					// Ranged hits ricochet at volume 2. A blocking victim also plays its used
					// weapon's block sound, from slot 1 when it holds item 1 and slot 0 otherwise.
					if (inDmgSource == DamageSource.Ranged)
					{
						Audio_Manager.PlaySound(Audio_Manager.ArmorSounds.Ricochet, inHitLocation, 2f);
						if (inVictim.AmBlocking())
							Weapon_Stats.PlaySound(inVictim.ReturnUsedWeapon(inVictim.AmHoldItem(1) ? 1 : 0), WeaponSounds.Block);
					}
					else if (inWeapon == null || !Weapon_Stats.PlaySound(inWeapon, WeaponSounds.Block, inHitLocation))
						if (inDmgSource == DamageSource.Melee)
							Audio_Manager.PlaySound(Audio_Manager.HitSounds.Block_Blade_Mid, inHitLocation);
					// Hit sound index 2 is used for stopped and ally hits on parts with custom hit
					// sounds.
					if ((inSeverity == Combat_CharacterHit.HitSeverity.Stopped || inSeverity == Combat_CharacterHit.HitSeverity.Ally) && inPart.UseCustomHitSound)
						inVictim.PlayHitSound(2, inHitLocation);
				}
			}
			else if (inSeverity == Combat_CharacterHit.HitSeverity.Graze)
			{
				// Grazes play a quiet pierce sound and hit sound index 0.
				Audio_Manager.PlaySound(Audio_Manager.HitSounds.Pierce, inHitLocation, levelDown);
				if (inPart.UseCustomHitSound)
					inVictim.PlayHitSound(0, inHitLocation, levelDown);
			}
			else
			{
				if (lostCorpus)
				{   // the hit zone landed where it counts - this method is being called for the dude who is hit
					Audio_Manager.PlaySound(Audio_Manager.HitSounds.Crunch, inHitLocation);
					Audio_Manager.PlaySound(Audio_Manager.HitSounds.Squirt, inHitLocation, .5f);
				}
				// inHeavy picks Hit over HitLight. The damage-type fallback runs only when there
				// is no weapon or its PlaySound returned false, and types without a case play
				// nothing there.
				if (inWeapon == null || !Weapon_Stats.PlaySound(inWeapon, (inHeavy ? WeaponSounds.Hit : WeaponSounds.HitLight), inHitLocation, levelDown))
				{
					switch (inDmgType)
					{
						case DamageType.Slashing: Audio_Manager.PlaySound(Audio_Manager.HitSounds.Slash_Light, inHitLocation, levelDown); break;
						case DamageType.Blunt: Audio_Manager.PlaySound(Audio_Manager.HitSounds.Blunt_Tiny, inHitLocation, levelDown); break;
						case DamageType.Ballistic: Audio_Manager.PlaySound(Audio_Manager.HitSounds.Blunt_Light, inHitLocation, levelDown); break;
						case DamageType.Piercing: Audio_Manager.PlaySound(Audio_Manager.HitSounds.Pierce, inHitLocation, levelDown); break;
						case DamageType.Biting: Audio_Manager.PlaySound(Audio_Manager.HitSounds.Pierce, inHitLocation, levelDown); break;
						case DamageType.Shock: Audio_Manager.PlaySound(Audio_Manager.HitSounds.Shock, inHitLocation, levelDown); break;
					}
				}
				// Hit sound index 1 is used for full hits.
				if (inPart.UseCustomHitSound)
					inVictim.PlayHitSound(1, inHitLocation, levelDown);
			}
		}
		// Biting adds a bite sound whatever the severity branch did.
		if (inDmgType == DamageType.Biting)
			Audio_Manager.PlaySound(Audio_Manager.HitSounds.Bite, inHitLocation, levelDown);
	}
	#endregion
	#region New Wound Methods

	public static void ApplyMeleeSprayToAttacker(Target_Object inChar, int inHand, DamageSource inSource, Target_Object inTarget)
	{

	}
	#endregion
	#region Damage Visuals Variant

	#region Miscellaneous Gore Utility

	/// <summary>
	/// Only the listed types are non-physical; every other value counts as physical.
	/// </summary>
	public static bool IsPhysicalDamage(DamageType inDmgType)
	{
		switch (inDmgType)
		{
			case DamageType.Burn: return false;
			case DamageType.Stun: return false;
			case DamageType.Negative: return false;
			case DamageType.Shock: return false;
			case DamageType.DeRes: return false;
			case DamageType.Caustic: return false;
			case DamageType.Cold: return false;
			default: return true;
		}
	}
	/// <summary>
	/// Dismemberment needs a gibbable victim, but Mushy victims always dismember. So false on a
	/// Mushy victim returns true, and true on a non-gibbable, non-Mushy victim returns false.
	/// </summary>
	public static bool ShouldDismember(Combatant_Base inVictim, bool amDismembering)
	{   // force both of these states if they're true (that covers the original state being true)
		amDismembering &= inVictim.ReturnCanBeGibbed();
		amDismembering |= Stats_Manager.HaveTrait(inVictim, TraitList.Mushy);
		return amDismembering;
	}

	/// <summary>
	/// Scales damage by the part's GoreMultiplier. When dismembering while HaveRunKillMe is false,
	/// a 0.75 factor is also applied. Once HaveRunKillMe is true, the multiplier is raised to at
	/// least 1. For example, 20 damage with multiplier 2 on a victim not yet killed gives 20×0.75×2
	/// = 30, and multiplier 0.5 after KillMe gives 20.
	/// </summary>
	public static float DamageMultipliers(Target_Object inVictim, float inDmg, PartLogger inPart, bool dismemberBody)
	{   // limbs that aren't dismembered take less splatter, except in special cases
		if (dismemberBody)
		{
			if (!inVictim.HaveRunKillMe)
			{
				inDmg *= .75f;  // this results in loss of massive amounts of blood
				inDmg *= inPart.GoreMultiplier;
			}
			else
				inDmg *= Mathf.Max(1, inPart.GoreMultiplier);
		}
		else
			inDmg *= inPart.GoreMultiplier;

		return inDmg;
	}

	#endregion 
	#region Gore Application
	/// <summary>
	/// Much goretastic, such gibstuff, big xoxoox, I love guts.
	/// </summary>
	/// <param name="amCrit">is a critcal, increases chance of extra gore and other weird stuffs</param>
	/// <param name="lostACorpus">This means the location holder makes this character appear to look as injured as possible.</param>
	public static void ApplyGore(Automaton_Base inVictim, float inDmg, Vector3 inHitLocation, Vector3 inHitDir, Vector3 inNormal, DamageType inDmgType,
		DamageSource inDmgSource, PartLogger inPart, bool lostACorpus, bool dismemberBody, bool amCrit)
	{
		// The automaton overload ignores NoGore, gibbability and the camera room. It produces only
		// sprays, plus a surface splat when dismembering, and only for physical damage with a lost
		// corpus. A part whose multiplier is 0 or less does nothing unless the corpus was lost.
		if (!lostACorpus && inPart.GoreMultiplier <= 0)
			return;

		// A part multiplier of 2 or more counts as a crit, which strengthens the sprays.
		amCrit |= inPart.GoreMultiplier >= 2f;
		lostACorpus &= IsPhysicalDamage(inDmgType);
		inDmg = DamageMultipliers(inVictim, inDmg, inPart, dismemberBody);
		if (lostACorpus)
		{
			ApplyBloodSprays(inVictim, inPart, inDmg, inHitLocation, inHitDir, inNormal, inDmgType, dismemberBody, amCrit);
			if (dismemberBody)
				CreateSurfaceSplat(inVictim, inHitLocation, 8, inHitDir, inDmg * .075f, inDmg * .1f);

		}
	}

	/// <summary>
	/// Without dismemberment, paints a mark at 70% of the scaled damage with threshold 1, so no
	/// holes. With dismemberment, paints a larger holed mark and spawns guts, plus gibs and a
	/// surface splat for a lost corpus. Sprays, a trickle and the exit spray follow only for a lost
	/// corpus of physical damage in the camera's current room. NoGore victims, and zero-multiplier
	/// parts without a lost corpus, get nothing.
	/// </summary>
	public static void ApplyGore(Combatant_Base inVictim, float inDmg, Vector3 inHitLocation, Vector3 inHitDir, Vector3 inNormal, DamageType inDmgType,
		DamageSource inDmgSource, PartLogger inPart, bool lostACorpus = false, bool dismemberBody = false, bool amCrit = false)
	{
		if (Stats_Manager.HaveTrait(inVictim, TraitList.NoGore) || (!lostACorpus && inPart.GoreMultiplier <= 0))
			return;

		amCrit |= inPart.GoreMultiplier >= 2f;
		dismemberBody = ShouldDismember(inVictim, dismemberBody);
		lostACorpus &= IsPhysicalDamage(inDmgType);
		inDmg = DamageMultipliers(inVictim, inDmg, inPart, dismemberBody);
		if (!dismemberBody)
		{
			PaintBlood(inDmg * .7f, inDmgType, ReturnPartRenderers(inVictim, inPart.PartType), inHitLocation, ReturnBloodColorByDamageType(inVictim, inDmgType), inNormal,
			inVictim.myData.myScale, 1, inPart.PartType);
		}
		else
		{   // cut off - gib goresplat
			// Damage is split over the corpus track length and boosted. With 20 damage and 4
			// entries, a normal hit gives 20/4×3+10 = 25 and a crit gives 20/4×12+10 = 70, both
			// above the top splat threshold at scale 1. The threshold is random from 0 to 0.25.
			PaintBlood(inDmg / inVictim.MyCorpusTrack.Length * (amCrit ? 12 : 3) + 10, inDmgType, ReturnPartRenderers(inVictim, inPart.PartType),
				inHitLocation, ReturnBloodColorByDamageType(inVictim, inDmgType), inNormal, inVictim.MyScale, PriteVan.randNum(0, 250) / 1000f, inPart.PartType);

			GenerateGuts(inVictim, inPart.PartType, false);

			if (lostACorpus)
			{
				// ReduceGibCount is on while HaveRunKillMe is false, which divides the gib count;
				// up to 4 gibs either way.
				GenerateGibs(inHitLocation, inHitDir, inDmg, amCrit, inVictim, !inVictim.HaveRunKillMe, 4, .2f);
				CreateSurfaceSplat(inVictim, inHitLocation, 8, inHitDir, inDmg * .075f, inDmg * .1f);
			}
		}
		if (lostACorpus && Cam_Main.IsCurrentRoom(inVictim.myRoom))
		{
			ApplyBloodSprays(inVictim, inPart, inDmg, inHitLocation, inHitDir, inNormal, inDmgType, dismemberBody, amCrit);
			// The trickle strength is eight times the scaled damage.
			SubClass.BloodTrickleEffect.NewBloodTrickle(inVictim, inDmg * 8);
			CreateExitSpray(inVictim, inDmg, inHitLocation, inHitDir, inDmgType, lostACorpus);
		}
	}

	/// <summary>
	/// For example, Cold damage paints (0.8, 0.8, 2) whatever the victim's blood, while Slashing
	/// uses the victim's MyBlood.
	/// </summary>
	private static Color ReturnBloodColorByDamageType(Combatant_Base inVictim, DamageType inType)
	{
		return WoundColorByDamageType.ContainsKey(inType) ? WoundColorByDamageType[inType] : inVictim.MyBlood;
	}
	#endregion
	#region BloodSpray Effects

	/// <summary>
	/// Only blunt damage on victims without NoGore makes an exit spray, placed past the hit along
	/// inHitDir at scale/1.5. Its size goes from 0.5 at 0 damage to 1.5 at 15 and above, because
	/// Mathf.Lerp clamps t.
	/// </summary>
	public static void CreateExitSpray(Combatant_Base inVictim, float inDmg, Vector3 inHitLocation, Vector3 inHitDir, DamageType inDmgType, bool lostACorpus)
	{
		if (inDmgType != DamageType.Blunt || inVictim.HaveTrait(TraitList.NoGore))
			return;
		Spray_ExitWound.CreateSpray(inHitLocation + (inHitDir * inVictim.MyScale / 1.5f), inHitDir, inVictim.MyBlood, Mathf.Lerp(.5f, 1.5f, inDmg / 15), inVictim.myRoom);
	}

    /// <summary>
    /// Spawns the victim's own spurt prefab at the hit, facing the normal and parented to the hit
    /// collider so it follows the part. It recolors every child particle system to the victim's
    /// blood and sizes the prefab with the same 0.5–1.5 curve over 0–15 damage.
    /// </summary>
    public static void BloodPuffOnHit(Target_Object inVictim, float inDmg, Vector3 inHitLocation, Vector3 inNormal, Transform inHitCollider)
    {
        if (!Game_Manager.gameOptions.Game_Blood_On || inVictim.MyBloodSpurt == null)
            return;

        Transform newPuff = Instantiate(inVictim.MyBloodSpurt).transform;
        newPuff.position = inHitLocation;
        newPuff.forward = inNormal;
        newPuff.localScale = Vector3.one * Mathf.Lerp(.5f, 1.5f, inDmg / 15);
        newPuff.parent = inHitCollider;
        testParticles = newPuff.GetComponentsInChildren<ParticleSystem>();
        for (int p = 0; p < testParticles.Length; p++)
        {
            // MainModule is a struct that forwards to its particle system, so setting startColor
            // on this copy changes the system itself.
            testParticleModule = testParticles[p].main;
            testParticleModule.startColor = inVictim.MyBlood;
        }
    }
    /// <summary>
    /// Scratch fields reused by BloodPuffOnHit; after it returns they still hold the last puff's
    /// systems.
    /// </summary>
    static ParticleSystem[] testParticles;
	static ParticleSystem.MainModule testParticleModule;
	#endregion
	#endregion
	#region Hit Visuals
	/// <summary>
	/// Grazes and non-physical damage never spray blood.
	/// </summary>
	public static bool ReturnBloodShouldSpray(Combat_CharacterHit.HitSeverity inSeverity, DamageType inType)
	{
		return inSeverity != Combat_CharacterHit.HitSeverity.Graze && IsPhysicalDamage(inType);
	}

	/// <summary>
	/// Gore and the blood puff depend only on severity and damage type, so they run in any room.
	/// Sounds, the impact effect and the pain voice are limited to the room the camera shows. The
	/// pain voice is skipped once HaveRunKillMe is set.
	/// </summary>
	public static void SimulateHit(Combatant_Base inVictim, Weapon_Stats inWeapon, float inDmg, Vector3 inHitLocation, Vector3 inHitDir, Vector3 inNormal,
		DamageType inDmgType, DamageSource inDmgSource, Combat_CharacterHit.HitSeverity inSeverity, PartLogger inPart, bool dismemberBody, bool lostCorpus, bool amHeavy)
	{
		if (ReturnBloodShouldSpray(inSeverity, inDmgType))
		{
			// Only HitSeverity.Crit sets ApplyGore's crit flag.
			ApplyGore(inVictim, inDmg, inHitLocation, inHitDir, inNormal, inDmgType, inDmgSource, inPart, lostCorpus, dismemberBody, inSeverity == Combat_CharacterHit.HitSeverity.Crit);
            BloodPuffOnHit(inVictim, inDmg, inHitLocation, inNormal, inPart.myTransform);
		}		
		if (inVictim.myRoom != Cam_Main.currentRoom)
			return;
			
		PlaySounds_WeaponHit(inVictim, inPart, inWeapon, inDmg, inHitLocation, inDmgType, inDmgSource, inSeverity, lostCorpus, amHeavy);
        GenerateImpactPow(inWeapon, inHitLocation, inHitDir, inDmg, inDmgType, inDmgSource, lostCorpus, inSeverity, inVictim.myRoom);
        if (!inVictim.HaveRunKillMe)
            inVictim.PlayVoice(VoiceTypes.Pain, .25f);
	}

	public static List<SkinnedMeshRenderer> ReturnPartRenderers(Target_Object inDude, ModelParts inHitPart) { return ReturnPartRenderers(inDude, inHitPart, false); }
	/// <summary>
	/// Gathers the hit part's renderers first, then the armor worn in that area, and optionally the
	/// part's guts. A head slot holding a null part returns an empty list with no armor. Feet adds
	/// whichever feet exist plus foot armor. Unlisted or missing parts give an empty list. Because
	/// part renderers come first, PaintBlood's darker tint lands on the part's own first renderer.
	/// </summary>
	public static List<SkinnedMeshRenderer> ReturnPartRenderers(Target_Object inDude, ModelParts inHitPart, bool includeGuts)
	{
		List<SkinnedMeshRenderer> partHolder = new List<SkinnedMeshRenderer>();
		List<Catalog_Armor.ArmorSlots> armorSlotsToLookAt = null;
		Dictionary<ModelParts, Part_BodyPart> bodyPartsBySlot = inDude.myBodyPartsBySlot;
		if (inHitPart == ModelParts.Head && bodyPartsBySlot.ContainsKey(ModelParts.Head))
		{
            if (!bodyPartsBySlot[ModelParts.Head])
                return partHolder;
			partHolder.AddRange(bodyPartsBySlot[ModelParts.Head].mySMRs);
            armorSlotsToLookAt = Combat_CharacterHit.HeadSlots;
		}
		else if (inHitPart == ModelParts.Hand_R && bodyPartsBySlot.ContainsKey(ModelParts.Hand_R))
		{
			partHolder.AddRange(bodyPartsBySlot[ModelParts.Hand_R].mySMRs);
			armorSlotsToLookAt = Combat_CharacterHit.HandSlots;
		}
		else if (inHitPart == ModelParts.Hand_L && bodyPartsBySlot.ContainsKey(ModelParts.Hand_L))
		{
            partHolder.AddRange(bodyPartsBySlot[ModelParts.Hand_L].mySMRs);
            armorSlotsToLookAt = Combat_CharacterHit.HandSlots;
		}
		else if (inHitPart == ModelParts.Feet)
		{
			if (bodyPartsBySlot.ContainsKey(ModelParts.Foot_R))
				partHolder.AddRange(bodyPartsBySlot[ModelParts.Foot_R].mySMRs);
			if (bodyPartsBySlot.ContainsKey(ModelParts.Foot_L))
				partHolder.AddRange(bodyPartsBySlot[ModelParts.Foot_L].mySMRs);
			armorSlotsToLookAt = Combat_CharacterHit.FootSlots;
		}
		else if (inHitPart == ModelParts.Body && bodyPartsBySlot.ContainsKey(ModelParts.Body))
		{
			partHolder.AddRange(bodyPartsBySlot[ModelParts.Body].mySMRs);
			armorSlotsToLookAt = Combat_CharacterHit.BodySlots;
		}
		if (armorSlotsToLookAt != null)
		{
			for (int i = 0; i < armorSlotsToLookAt.Count; i++)
			{
				if (inDude.ReturnArmor(armorSlotsToLookAt[i]))
					partHolder.AddRange(inDude.ReturnArmor(armorSlotsToLookAt[i]).mySMRs);
			}
		}
		// Guts are looked up under the requested part key; Decapitate uses this so the head's guts
		// move with the severed head.
		if (includeGuts && inDude.myType_Combatant && inDude.myType_Combatant.myGutsParts != null && inDude.myType_Combatant.myGutsParts.ContainsKey(inHitPart))
			partHolder.Add(inDude.myType_Combatant.myGutsParts[inHitPart].mySkinnedMeshRenderer);

		return partHolder;
	}

	/// <summary>
	/// Replays a hit without a physics contact. Damage and type come from the weapon's melee stats,
	/// or are 10 Slashing without a weapon. The direction runs from the spot toward the part, the
	/// normal runs the other way, and the hit always counts as a lost-corpus heavy hit that doesn't
	/// dismember.
	/// </summary>
	public static void CreateGoreFromAnimation(Combatant_Base inChar, Weapon_Stats inWeapon, Vector3 hitSpot, PartLogger inPart, DamageSource inSource)
	{
		SimulateHit(inChar, inWeapon, inWeapon != null ? inWeapon.MeleeDamage : 10, hitSpot, (inPart.myTransform.position - hitSpot).normalized,
			(hitSpot - inPart.myTransform.position).normalized, inWeapon != null ? inWeapon.MeleeDamageType : DamageType.Slashing, inSource, Combat_CharacterHit.HitSeverity.Hit, inPart, false, true, true);
	}
	#endregion
	#region Blood Spray Effects
	/// <summary>
	/// A part keeps at most one spurt: nothing happens when it already has one, and the result,
	/// possibly null, is stored on the part. It uses the owner's room and spray card.
	/// </summary>
	public static void ApplyBloodSpraySpurt(PartLogger inPart, Vector3 inPoint, Vector3 inDir, float inStrength, Color inColor, float inFrameLength)
	{
		if (inPart && !inPart.myBloodSpurt)
			inPart.myBloodSpurt = ApplyBloodSpraySpurt(inPart.myTransform, inPoint, inDir, inStrength, inColor, inFrameLength, inPart.myOwner.myRoom, inPart.myOwner.MyBloodSpray);
	}
	/// <summary>
	/// Adds a SpraySpurt to the attach object, or to a new empty GameObject when none is given, and
	/// tells Init whether it is detached. Nothing is created with blood off, outside the camera's
	/// current room, or without a spray card.
	/// </summary>
	public static SpraySpurt ApplyBloodSpraySpurt(Transform inAttachObj, Vector3 inPoint, Vector3 inDir, float inStrength, Color inColor, float inFrameLength, Room_Main inRoom, StatCard_Textures inSprayCard)
	{
		if (!Game_Manager.gameOptions.Game_Blood_On || inRoom != Cam_Main.currentRoom || !inSprayCard)
			return null;
		return (inAttachObj ? inAttachObj.gameObject.AddComponent<SpraySpurt>() : new GameObject().AddComponent<SpraySpurt>()).
			Init(inPoint, inDir, inStrength, inColor, inFrameLength, inRoom, (inAttachObj == null), inSprayCard);
	}


	/// <summary>
	/// Fires a halving series of sprays. The budget starts at the damage, ×1.5 on a crit. Each
	/// spray uses 75% of the current budget before the budget halves, and the series stops at 1 or
	/// less. With 10 damage and no crit, the budgets are 10, 5, 2.5 and 1.25, giving sprays of 7.5,
	/// 3.75, 1.875 and 0.9375.
	/// </summary>
	public static void ApplyBloodSprays(Target_Object inVictim, PartLogger inPart, float inDmg, Vector3 inHitLocation, Vector3 inHitDir, Vector3 inNormal, DamageType inDmgType, bool dismemberBody = false, bool amCrit = false)
	{
		if (!Game_Manager.gameOptions.Game_Blood_On)
			return;
		float blodLeft = inDmg * (amCrit ? 1.50f : 1);
		// A sideways drift that grows with damage and is reversed when randNum returns 1. Only its
		// world x part is kept, and it is shared by every spray in the series.
		Vector3 randDir = PriteVan.randVect(50, 100) * (.001f * inDmg);
		if (PriteVan.randNum(0, 1) == 1)
			randDir *= -1;
		randDir.y = randDir.z = 0;
		for (; blodLeft > 1; blodLeft *= .5f)
			Splat_Spray.CreateSpray(inVictim, inHitLocation, inVictim.myRoom, inVictim.MyBlood, blodLeft * .75f, randDir + (inHitDir * 4));

		// Crits and all non-blunt damage add a spurt, but only if the part has none yet.
		if (amCrit || inDmgType != DamageType.Blunt)
		{
			if (inPart.myBloodSpurt == null)
			{
				bool critLimb = (amCrit && dismemberBody && !Stats_Manager.HaveTrait(inVictim, TraitList.Mushy));
				// A lerp of 0.9 lands 90% of the way from the damage to the target. For 20 damage
				// that is 20 + (0.4 − 20)×0.9 = 2.36, or 3.35 for a crit limb, which also lasts 70
				// instead of 30.
				blodLeft = Mathf.Lerp(inDmg, critLimb ? 1.5f : .4f, .9f);
				ApplyBloodSpraySpurt(inPart, inHitLocation, inNormal, blodLeft, inVictim.MyBlood, critLimb ? 70 : 30);
			}
		}
	}
	#endregion
	#region Surface Blood
	/// <summary>
	/// Accepts a hit on a collider without a rigidbody, or on a kinematic rigidbody whose transform
	/// has zero local scale. Any other rigidbody rejects the splat.
	/// </summary>
	private static bool ReturnSurfaceSplatCheck(Vector3 inPoint, Vector3 inFacing, float inDist, int layer, out RaycastHit outHit)
	{
		return (Physics.Raycast(inPoint, inFacing, out outHit, inDist, layer) && (outHit.rigidbody == null || (outHit.rigidbody.isKinematic && outHit.transform.localScale == Vector3.zero)));
	}
	/// <summary>
	/// Raycasts along inFacing against the Terrain, TerrainObstacle and Obstacle layers and places
	/// a splat just off the surface, parented to the hit transform. The lift is 0.001 plus up to
	/// 0.01 at random, which varies the depth of overlapping splats. With DistanceAffectSize, each
	/// unit of distance adds 0.1 to a 0.75 base, so a hit 5 units away scales by 1.25.
	/// </summary>
	public static void CreateSurfaceSplat(Target_Object inChar, Vector3 inPoint, float inDist, Vector3 inFacing, float inStartScale, float inEndScale, bool DistanceAffectSize = true)
	{
		RaycastHit hit;
		if (!ReturnSurfaceSplatCheck(inPoint, inFacing, inDist,
			(1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("TerrainObstacle")) | (1 << LayerMask.NameToLayer("Obstacle")), out hit))
			return;

		float plus = .001f + (PriteVan.randNum(1, 1000) / 100000f);
		float scanner = DistanceAffectSize ? .75f + ((inPoint - hit.point).magnitude * .1f) : 1;
		Splat_Blood.CreateSplat(inChar.myRoom, hit.point + hit.normal * plus, hit.normal, inChar.MyBlood, hit.transform, inStartScale * scanner, inEndScale * scanner);
	}

	/// <summary>
	/// The splat grows from 10% to 20% of damage, followed by the blunt-only exit spray; NoGore
	/// victims get neither.
	/// </summary>
	public static void BloodyDestructionSpray(Combatant_Base inVictim, Vector3 inPoint, float inDist, Vector3 inFacing, float inDmg, DamageType inDmgType, bool lostCorpus)
	{
		if (Stats_Manager.HaveTrait(inVictim, TraitList.NoGore))
			return;

		CreateSurfaceSplat(inVictim, inPoint, inDist, inFacing, inDmg * .1f, inDmg * .2f);
		CreateExitSpray(inVictim, inDmg, inPoint, inFacing, inDmgType, lostCorpus);
	}

	#region Liquid Pool
	/// <summary>
	/// Casts 4 units straight down onto the Terrain layer only. The pool splat uses PoolCard and a
	/// random material from inMats, and a Liquid_Pool on the result is initialised with the blood
	/// color. Any exception inside is caught and logged, so the caller carries on.
	/// </summary>
	public static void CreateLiquidPool(Target_Object inChar, Vector3 inPoint, float inStartScale, float inEndScale, bool DistanceAffectSize, List<Material> inMats)
	{
		try
		{
			if (!inChar || inChar.HaveTrait(TraitList.NoGore) || !Game_Manager.gameOptions.Game_Blood_On)
				return;
			RaycastHit hit;
			if (!ReturnSurfaceSplatCheck(inPoint, Vector3.down, 4, (1 << LayerMask.NameToLayer("Terrain")), out hit))
				return;

			float plus = .001f + (PriteVan.randNum(1, 1000) / 100000f);

			// There are nine points per unit of end scale, and the second Init value is half of
			// that by integer division. An end scale of 5 gives 45 and 22.
			int pointsForFurthestSpace = Mathf.RoundToInt(inEndScale * 9);

			Splat_Blood parent = Splat_Blood.CreateSplat(inChar.myRoom, hit.point + hit.normal * plus, Quaternion.LookRotation(hit.normal, PriteVan.randVect()), inChar.MyBlood,
				hit.transform, inStartScale, inEndScale, PoolCard, PriteVan.RandomElement(inMats));
			if (parent)
            {
                parent.GetComponent<Liquid_Pool>()?.Init(pointsForFurthestSpace, pointsForFurthestSpace / 2, inChar.MyBlood);
			}
		}
		catch { Debug.Log("Liquid Pool Error (caught with try/catch)"); }
	}
	#endregion
	#endregion
	#region Gibs
	public static bool IsGibbingDamageType(DamageType inType)
	{
		return inType == DamageType.Ballistic || inType == DamageType.Blunt || inType == DamageType.Slashing || inType == DamageType.Explosive;
	}
	/// <summary>
	/// Gib scale grows by 0.1 per damage up to 1 at 10 damage, and this overload uses GibCard's
	/// first object list; DefineWoundsAndDeath must have run.
	/// </summary>
	public static void GenerateGibs(Vector3 inPoint, Vector3 inDir,
		float inDmg, bool inHitCrit, Target_Object inSource, bool ReduceGibCount, int maxGibs, float randomizeDirAmount)
	{   // default gib types
		GenerateGibs(inPoint, inDir, inDmg, inHitCrit, inSource, ReduceGibCount, maxGibs, randomizeDirAmount, Mathf.Clamp01(.1f * inDmg), GibCard.Objects1);
	}
	/// <summary>
	/// Non-crit hits halve the damage. The launch vector is inDir times randNum(10,20)×0.1 times
	/// damage/3, capped at 10, plus the source rigidbody's velocity. Each gib starts up to half a
	/// unit off per axis. Its velocity blends toward a random direction of the same speed by
	/// randomizeDirAmount and is then scaled by 0.75–1.
	/// </summary>
	public static void GenerateGibs(Vector3 inPoint, Vector3 inDir, 
		float inDmg, bool inHitCrit, Target_Object inSource, bool ReduceGibCount, int maxGibs, float randomizeDirAmount, float inScale, List<GameObject> inGibList)
	{
		if (!Game_Manager.gameOptions.Game_Gore_On || inGibList.Count == 0)
			return;
		if (!inHitCrit)
			inDmg *= .5f;
		inDir *= PriteVan.randNum(10, 20) * .1f; inDir *= Mathf.Min((inDmg / 3), 10);
		inDir += inSource.myRigidbody.velocity;
		float speed = inDir.magnitude;
        // For example, a crit with 30 damage, maxGibs 4 and no reduction gives i = 4, and j takes
        // 0.5, 1.5, 2.5 and 3.5, so 4 gibs. A non-crit with 12 damage gives i = 1.2 and one gib,
        // and 4 damage gives none.
        for (float i = Mathf.Min(inDmg / 5, maxGibs) / (!ReduceGibCount ? 1 : PriteVan.randNum(2, 5)), j = .5f; i > j; j++)
		{   // gib count is damage / 5, capped at maxGibs, and further divided when ReduceGibCount is set
			Splat_GibHit gib = Splat_GibHit.CreateGib(inSource.myRoom, inPoint + (PriteVan.randVect(-1, 1) * .5f),
				Vector3.Lerp(inDir, PriteVan.randVect(speed), randomizeDirAmount) * PriteVan.randNum(.75f, 1f), inSource.MyBlood, inGibList);
			gib.myTransform.localScale *= inScale;
			// Mass moves only 30% of the way toward inScale, so inScale 0.5 multiplies mass by
			// 0.85.
			gib.myRigidbody.mass *= Mathf.Lerp(1, inScale, .3f);
		}
	}
	#endregion
	#region Impact Pows

	/// <summary>
	/// Terrain damage and misses produce nothing. The weapon's own effect, if non-null, is placed
	/// 0.2 back along the hit facing back toward the attacker, and the method ends there. That
	/// effect is WallHit for ally hits, the ammo ricochet or WallHit for blocked or stopped hits,
	/// or the ammo's hit-character effect. Otherwise the damage type picks a default that faces
	/// away from the camera, is spun randomly and is halved without a lost corpus.
	/// </summary>
	public static void GenerateImpactPow(Weapon_Stats inWeapon, Vector3 inPoint, Vector3 inHitDir, float inDmg, DamageType inDmgType, DamageSource inDmgSource, bool inLostCorpus, Combat_CharacterHit.HitSeverity inSeverity, Room_Main inRoom)
	{
		if (inDmgSource == DamageSource.Terrain || inSeverity == Combat_CharacterHit.HitSeverity.Miss)
			return;
        GameObject impactPow = null;
		// Crits always add the crit flash, and it is shrunk to 0.3 for ranged hits.
		if (inSeverity == Combat_CharacterHit.HitSeverity.Crit)
			CreateEffect(Default_ImpactPows[ImpactPows.CritHit], inPoint, inPoint - Cam_Main.gameCam.myTransform.position, inRoom).transform.localScale = Vector3.one * (inDmgSource == DamageSource.Ranged ? .3f : 1);

		if (inWeapon != null)
		{
            if (inSeverity == Combat_CharacterHit.HitSeverity.Ally)
                impactPow = (inWeapon.StatCard as StatCard_Weapon).WallHit;
            else if (inSeverity == Combat_CharacterHit.HitSeverity.Blocked || inSeverity == Combat_CharacterHit.HitSeverity.Stopped)
                impactPow = inDmgSource == DamageSource.Ranged && inWeapon.Data.AmType_Ranged() ? ((inWeapon.Data as Item_Data_RangedWeapon).myAmmoData.myRicochet) : (inWeapon.StatCard as StatCard_Weapon).WallHit;
            else if (inWeapon.AmRanged && inWeapon.AmmoData.myHitCharEffect)
                impactPow = inWeapon.AmmoData.myHitCharEffect;

            if (impactPow)
            {
                CreateEffect(impactPow, inPoint - inHitDir * .2f, -inHitDir, inRoom);
                return;
            }
		}
		// Types without a case, such as Cold or Negative, leave impactPow null, and the method
		// returns with no effect.
		switch (inDmgType)
		{
			case DamageType.Blunt: impactPow = Default_ImpactPows[ImpactPows.Pow]; break;
			case DamageType.Ballistic: impactPow = Default_ImpactPows[ImpactPows.Pow]; break;
			case DamageType.Slashing: impactPow = Default_ImpactPows[ImpactPows.Slash]; break;
			case DamageType.Shock: impactPow = Default_ImpactPows[ImpactPows.Shock]; break;
			case DamageType.Piercing: impactPow = Default_ImpactPows[ImpactPows.Pierce]; break;
			case DamageType.Burn: impactPow = Default_ImpactPows[ImpactPows.Burn]; break;
			case DamageType.Prime: impactPow = Default_ImpactPows[ImpactPows.Pow]; break;
		}
		if (!impactPow)
			return;

		Transform fx = CreateEffect(impactPow, inPoint - inHitDir * .2f, (inPoint - Cam_Main.gameCam.myTransform.position), inRoom).transform;
		// A random spin about the effect's own facing axis, so repeated hits don't look identical.
		fx.Rotate(Vector3.forward, PriteVan.randNum(0, 360), Space.Self);
		if (!inLostCorpus) fx.localScale *= .5f;
	}
	/// <summary>
	/// Spawned under the room's allDebris container, facing inFacing.
	/// </summary>
	public static GameObject CreateEffect(GameObject inEffect, Vector3 inPoint, Vector3 inFacing, Room_Main inRoom)
	{
		return Instantiate(inEffect, inPoint, Quaternion.LookRotation(inFacing), inRoom.allDebris);
	}
	#endregion
	#region Body Part Destruction
	/// <summary>
	/// A part can be wrecked only when gore is on, the victim is gibbable without NoGore, the part
	/// is present and non-null, and no stage-1 guts exist on it. The stage-1 body guts that
	/// DestroyBody creates through GenerateGuts make later wrecks of that body fail here.
	/// </summary>
	private static bool CheckCanBeWrecked(Combatant_Base inVictim, ModelParts inPart)
	{
		return
			Game_Manager.gameOptions.Game_Gore_On && inVictim.ReturnCanBeGibbed() &&
			!Stats_Manager.HaveTrait(inVictim, TraitList.NoGore) &&
			inVictim.myBodyPartsBySlot.ContainsKey(inPart) && inVictim.myBodyPartsBySlot[inPart] != null &&
			(inVictim.myGutsParts == null || !inVictim.myGutsParts.ContainsKey(inPart) || !(inVictim.myGutsParts[inPart].myStage > 0));
	}
	/// <summary>
	/// Shared gate for DestroyHead and Decapitate. On success it sets the head death flags, cancels
	/// flashing and drops stuck items before any visuals are built.
	/// </summary>
	private static bool HandleHeadBeingWrecked(Combatant_Base inVictim)
	{   // valuation checker and gut apply
		if (!CheckCanBeWrecked(inVictim, ModelParts.Head))
			return false;

		inVictim.GiveDeathFlag(DeathFlags.Headshot);
		inVictim.GiveDeathFlag(DeathFlags.HeadDestroyed);
		inVictim.GiveDeathFlag(DeathFlags.MajorDamage);
		inVictim.CancelFlash();
		inVictim.DropItemsStuckInMe();
		return true;
	}
	/// <summary>
	/// Hides the head and its guts, and knocks off or hides the head armor. It then fills the space
	/// with a spurt, gibs, and either a prefab chunk set or extra gibs. Gib damage is half the hit
	/// plus 10, capped at 30, so 16 gives 18 and 50 gives 30.
	/// </summary>
	public static void DestroyHead(Combatant_Base inVictim, Vector3 inDir, float inDamage, DamageType inDmgType)
	{
		if (!HandleHeadBeingWrecked(inVictim))
			return;

		float hitDamage = Mathf.Min((inDamage / 2) + 10, 30);
		// Slashing and Blunt chunks are scaled to 0.95, and every other type to 0.6.
		float objectScale = (inDmgType == DamageType.Slashing || inDmgType == DamageType.Blunt) ? .95f : .6f;

		Dictionary<ModelParts, Part_BodyPart> bodyPartSlot = inVictim.myBodyPartsBySlot;

		Transform ourHead = inVictim.myAnimator.ReturnTopPoint();
		CapsuleCollider headCapsule = ourHead.GetComponent<CapsuleCollider>();
		Vector3 hitPosition = ourHead.position;
		// TransformDirection rotates the capsule centre into world space without applying scale.
		hitPosition += headCapsule ? ourHead.TransformDirection(headCapsule.center) : Vector3.zero;

		foreach (Catalog_Armor.ArmorSlots s in Combat_CharacterHit.HeadSlots)
		{   // try to clip head gear off onto the ground
			// Armor that can't become debris is simply hidden.
			if (!inVictim.TurnArmorToDebris(s))
				inVictim.myArmorSlots[s].gameObject.SetActive(false);
		}

		bodyPartSlot[ModelParts.Head].gameObject.SetActive(false);
		if (inVictim.myGutsParts != null && inVictim.myGutsParts.ContainsKey(ModelParts.Head))
			inVictim.myGutsParts[ModelParts.Head].gameObject.SetActive(false);

		ApplyBloodSpraySpurt(inVictim.ReturnPartByType_REDUNDANT(ModelParts.Head), hitPosition, -ourHead.right, 20, inVictim.MyBlood, 180);
		GenerateGibs(hitPosition, -ourHead.right * 3, hitDamage, true, inVictim, false, 8, .5f);

		// Slashing uses the slashing chunk list when it has entries. All other types, and slashing
		// with an empty list, use the bashing list.
		List<Gore_PartChunks> gorePool = inDmgType == DamageType.Slashing && bodyPartSlot[ModelParts.Head].myGore_Slashing.Count > 0 ? bodyPartSlot[ModelParts.Head].myGore_Slashing : bodyPartSlot[ModelParts.Head].myGore_Bashing;

		if (gorePool == null || gorePool.Count == 0)
        {   // this is the secondary bash result
            // Without chunks there are two bursts instead. The first is at triple damage, capped
            // at 2 half-size gibs from the victim's own gib card or GibCard's second list. The
            // second is a default burst of up to 8.
            GenerateGibs(hitPosition, inDir, hitDamage * 3, true, inVictim, false, 2, .5f, .5f, inVictim.myGibs != null ? inVictim.myGibs.Objects1 : GibCard.Objects2);
            GenerateGibs(hitPosition, inDir, hitDamage * 3, true, inVictim, false, 8, .5f);
        }
		else
			Gore_PartChunks.GenerateGore(PriteVan.RandomElement(gorePool), inVictim,
				ModelParts.Head, inDir, hitDamage, objectScale, inVictim.MyScale);

		Audio_Manager.PlaySound(Audio_Manager.HitSounds.Slosh, hitPosition, 1.5f);
		Audio_Manager.PlaySound(Audio_Manager.HitSounds.DismemberWet, hitPosition, 1.5f);
	}
	#endregion
	#region Body Destruction
	/// <summary>
	/// Same gate as for the head, with the body death flags; it also deselects the victim.
	/// </summary>
	private static bool HandleBodyBeingWrecked(Combatant_Base inVictim)
	{   // valuation checker and gut apply
		if (!CheckCanBeWrecked(inVictim, ModelParts.Body))
			return false;

		inVictim.GiveDeathFlag(DeathFlags.BodyDestroyed);
		inVictim.GiveDeathFlag(DeathFlags.MajorDamage);
		inVictim.CancelFlash();
		inVictim.DeselectObject();
		inVictim.DropItemsStuckInMe();
		return true;
	}

	public static bool DestroyBody(Combatant_Base inVictim, Vector3 inDir, float inDamage) { return DestroyBody(inVictim, inDir, inDamage, true); }
	/// <summary>
	/// Returns false, with no effects, when the body can't be wrecked. Damage gets +3 and is
	/// clamped to 6–25, so 1 becomes 6 and 30 becomes 25. It then makes ruined body guts, two gib
	/// bursts and two paints, the second of which swaps the body's blood texture for an applecore
	/// texture.
	/// </summary>
	public static bool DestroyBody(Combatant_Base inVictim, Vector3 inDir, float inDamage, bool createSpray)
	{
		if (!HandleBodyBeingWrecked(inVictim))
			return false;

		inDamage += 3;
		inDamage = Mathf.Clamp(inDamage, 6, 25);
		inVictim.GiveDeathFlag(DeathFlags.MajorDamage);
		inVictim.GiveDeathFlag(DeathFlags.BodyDestroyed);
		GenerateGuts(inVictim, ModelParts.Body, true);

		Vector3 hitPosition = inVictim.myAnimator.ReturnAimAtPoint().position;
		GenerateGibs(hitPosition, inDir * 2, inDamage, true, inVictim, false, 2, .5f, .5f, inVictim.myGibs != null ? inVictim.myGibs.Objects1 : GibCard.Objects2);
		// SplitBody passes false because it adds its own spurts to both halves.
		if (createSpray)
			ApplyBloodSpraySpurt(inVictim.ReturnPartByType_REDUNDANT(ModelParts.Body), hitPosition, inDir, 20, inVictim.MyBlood, 180);

		// Painted at scale 5, so the splat lookup sees (20+5d)/25. The clamped d of 6–25 maps to
		// 2–5.8, which is Textures2.
		PaintBlood(20 + inDamage * 5, DamageType.Ballistic, ReturnPartRenderers(inVictim, ModelParts.Body), hitPosition, inVictim.MyBlood, -inDir, 5, .2f, ModelParts.Body);

		hitPosition = inVictim.myAnimator.ReturnCentralPoint().position;
		GenerateGibs(hitPosition, inDir * 3, inDamage, true, inVictim, false, 8, .5f);
		// Goes through ReplaceBloodTexture, so the body's materials get a fresh texture that shows
		// only the blood-tinted applecore, and the 0.2 threshold has no effect.
		PaintBlood(20 + inDamage * 5, DamageType.Ballistic, ReturnPartRenderers(inVictim, ModelParts.Body), hitPosition + (inDir * .5f),
			inVictim.MyBlood, inDir, 5, .2f, ModelParts.Body, PriteVan.RandomElement(ApplecoreCard.Textures1), ReplaceBloodTexture);

		Audio_Manager.PlaySound(Audio_Manager.HitSounds.Slosh, hitPosition, 1.5f);
		Audio_Manager.PlaySound(Audio_Manager.HitSounds.DismemberWet, hitPosition, 1.5f);
		return true;
	}

	/// <summary>
	/// Needs DestroyBody to succeed first. A stripped copy of the whole character keeps the hips
	/// and legs as debris, while the original keeps the upper body under new hips. The copy is
	/// built after EndRagdoll and DisableRagdollJoints, so it starts from the state those calls
	/// leave.
	/// </summary>
	public static void SplitBody(Combatant_Base inVictim, Vector3 inDir, float inDamage)
	{   // complete two told dismemberment
		if (!DestroyBody(inVictim, inDir, inDamage, false))
			return;

		inVictim.GiveDeathFlag(DeathFlags.Obliterated);
		inVictim.DropAllHeld();
		inVictim.DropThrowable();
		// Ragdolls use the core rigidbody's velocity, synched characters use their last hip
		// velocity times 50, and all others use previousVelocity.
		Vector3 pushVelocity = inVictim.amRagdoll ? inVictim.myAnimator_Character.coreRigidbody.velocity :
			(inVictim.amSynched ? inVictim.myAnimator_Character.lastVelocity_Hips * 50 : inVictim.previousVelocity);
		// The ragdoll velocity and state are read before EndRagdoll, which clears the state.
		bool originalCharWasInRagdoll = inVictim.amRagdoll;
		inVictim.EndRagdoll();
		inVictim.myAnimator_Character.DisableRagdollJoints();

		// Placed in the room's armature container at the victim's position and rotation.
		GameObject newGO = Instantiate(inVictim.gameObject, inVictim.Position, inVictim.myTransform.rotation, inVictim.myRoom.allArmatures);
		newGO.name = "BodyPartAndArmorContainer";

		Combatant_Base newVictim = newGO.GetComponent<Combatant_Base>();
		newVictim.myData.myCard = inVictim.myData.myCard;

		newVictim.myAnimator_Character.InitArmIKValues();
		newVictim.myAnimator_Character.ApplyRagdollJoints(true);
		newGO.transform.SetParent(newVictim.myAnimator_Character.myHips);
		newGO = newVictim.myAnimator_Character.myHips.gameObject;

		// Removes the upper body from the copy by hiding the chest, making it kinematic, scaling
		// it to zero, moving it to the abdomen, and destroying its joint and colliders.
		Transform removeThis = newVictim.myAnimator_Character.myChest;
		removeThis.gameObject.SetActive(false);
		removeThis.GetComponent<Rigidbody>().isKinematic = true;
		removeThis.localScale = Vector3.zero;
		removeThis.position = newVictim.myAnimator_Character.myAbdomen.position;
		Destroy(removeThis.GetComponent<Joint>());
		Collider[] cols = removeThis.GetComponents<Collider>(); for (int i = 0; i < cols.Length; i++) Destroy(cols[i]);
		// The copy's root collider, rigidbody and animator go, so only the hip ragdoll simulates.
		Destroy(newVictim.myCollider); Destroy(newVictim.myRigidbody); Destroy(newVictim.myAnimator);
		Rigidbody[] rbs = newGO.GetComponentsInChildren<Rigidbody>();
		for (int i = 0; i < rbs.Length; i++)
		{
			// The remaining rigidbodies become untagged debris.
			rbs[i].gameObject.layer = LayerMask.NameToLayer("Debris");
			rbs[i].tag = "Untagged";
		}

		SubClass.GutsPart guts = newGO.GetComponentInChildren<SubClass.GutsPart>();
		if (guts)
		{   // gutsparts need more attention, because I'm applying my own GPU instancing
			ApplyBloodColor_GPU_Instancing(guts.mySkinnedMeshRenderer, inVictim.MyBlood);
		}

		// Every MonoBehaviour under the hips is destroyed, leaving physics pieces that the
		// Splat_GibHit added next drives.
		MonoBehaviour[] scripts = newGO.GetComponentsInChildren<MonoBehaviour>();
		for (int i = 0; i < scripts.Length; i++) { Destroy(scripts[i]); }
		Splat_GibHit newHips = newGO.AddComponent<Splat_GibHit>();
		newHips.ColorMe = false;
		newHips.InitGibs(inVictim.myRoom, inVictim.MyBlood, inVictim.myData.myScale * 10, Audio_Manager.HitSounds.Blunt_Mid);

		inVictim.ApplyRagdoll();
		Transform oldHips = inVictim.myAnimator_Character.myHips;
		oldHips.name = "OldHips";
		// A fresh hips transform takes the old hips' pose and parent, and the abdomen, with the
		// upper body, moves under it.
		Transform newHips2 = new GameObject("Hips").transform;
		newHips2.position = oldHips.position; newHips2.rotation = oldHips.rotation;
		newHips2.SetParent(oldHips.parent); inVictim.myAnimator_Character.myAbdomen.SetParent(newHips2);
		// In a ragdoll, the abdomen's joint to the old hips is removed so it can fly free.
		if (originalCharWasInRagdoll)
			Destroy(inVictim.myAnimator_Character.myAbdomen.GetComponent<Joint>());

		// The old hips are made kinematic, shrunk to zero under the abdomen, and placed halfway
		// between abdomen and chest. The repositioner pins that local position for one LateUpdate
		// and then deactivates the hips.
		oldHips.GetComponent<Rigidbody>().isKinematic = true;
		oldHips.SetParent(inVictim.myAnimator_Character.myAbdomen);
		oldHips.localScale = Vector3.zero;
		oldHips.position = (inVictim.myAnimator_Character.myAbdomen.position + inVictim.myAnimator_Character.myChest.position) / 2f;
		oldHips.gameObject.AddComponent<FixUnityScrewUp_HipsRePositioner>().Init(oldHips.localPosition);

		// myHips now points at the new transform, so later code works with the upper body.
		inVictim.myAnimator_Character.myHips = newHips2;
		Rigidbody newRB = inVictim.myAnimator_Character.myAbdomen.GetComponent<Rigidbody>();
		// inDamage here is SplitBody's unclamped argument. The upper half gets an upward push of
		// 10, the pre-split velocity and damage/5 along inDir, so 20 damage adds 4. Its spin is
		// damage×5 about inDir.
		newRB.velocity += Vector3.up * 10 + pushVelocity + inDir * (inDamage / 5);
		newRB.angularVelocity += inDir * (inDamage * 5);

		Rigidbody newRB2 = newVictim.myAnimator_Character.myAbdomen.GetComponent<Rigidbody>();
		// The lower half keeps a third of the pre-split velocity and the same spin.
		newRB2.velocity += pushVelocity / 3;
		newRB2.angularVelocity += inDir * (inDamage * 5);

		ApplyBloodSpraySpurt(inVictim.myAnimator_Character.myAbdomen.GetComponent<PartLogger>(), inVictim.myAnimator_Character.myAbdomen.position, inVictim.myAnimator_Character.myAbdomen.right, 30, inVictim.MyBlood, 180);
		ApplyBloodSpraySpurt(newVictim.myAnimator_Character.myAbdomen.GetComponent<PartLogger>(), newVictim.myAnimator_Character.myAbdomen.position, -inVictim.myAnimator_Character.myAbdomen.right, 30, inVictim.MyBlood, 180);
	}

	/// <summary>
	/// Severs the head into a free physics object. The head bone is cloned into the room's
	/// character container and the original is hidden. The clone loses its PartLogger, spurt and
	/// joint, goes to the Debris layer and becomes a Splat_GibHit. The head's renderers, armor and
	/// guts are then rebound so that every bone is the clone, which makes them rigid with it.
	/// </summary>
	public static void Decapitate(Combatant_Base inVictim, Vector3 inDir, float inDamage)
	{   // complete two told dismemberment
		if (!HandleHeadBeingWrecked(inVictim))
			return;

		Transform originalHead = inVictim.myAnimator.ReturnTopPoint();
		// Instantiate copies the head bone's children along with it.
		Transform newHead = Instantiate(originalHead);
		newHead.parent = inVictim.myRoom.allCharacters.transform;
		newHead.transform.position = originalHead.transform.position;
		newHead.transform.rotation = originalHead.transform.rotation;
		newHead.transform.localScale = inVictim.myTransform.localScale;
		originalHead.gameObject.SetActive(false);

		PartLogger pl = newHead.GetComponent<PartLogger>();
		if (pl.myBloodSpurt)
			Destroy(pl.myBloodSpurt);
		Destroy(pl);

		CharacterJoint newJoint = newHead.GetComponent<CharacterJoint>();
		if (newJoint)
		{
			newJoint.breakForce = 0;
			Destroy(newJoint);
		}
		newHead.gameObject.layer = LayerMask.NameToLayer("Debris");
		Splat_GibHit splatG = newHead.gameObject.AddComponent<Splat_GibHit>();
		splatG.ColorMe = false;
		splatG.InitGibs(inVictim.myRoom, inVictim.MyBlood, inVictim.myData.myScale * 10, Audio_Manager.HitSounds.Blunt_Mid);
		splatG.name = "Head (" + inVictim.name + ")";

		// includeGuts is true so that head guts travel with the head. The bone count comes from
		// the first renderer, and every slot points at the clone.
		List<SkinnedMeshRenderer> headParts = ReturnPartRenderers(inVictim, ModelParts.Head, true);
		Transform[] newBones = new Transform[headParts[0].bones.Length];
		for (int z = 0; z < newBones.Length; z++) newBones[z] = newHead;
		for (int z = 0; z < headParts.Count; z++)
		{
			headParts[z].rootBone = newHead.transform;
			headParts[z].bones = newBones;
			headParts[z].transform.parent = newHead;
			headParts[z].transform.localPosition = Vector3.zero;
		}

		splatG.RefreshAngularVelocity();
		splatG.myRigidbody.isKinematic = false;
		// Launch speed is (inDir + up) times (10 + damage/5), so 25 damage gives a factor of 15.
		splatG.myRigidbody.velocity = (inDir + Vector3.up) * (10 + inDamage / 5);
		splatG.myRigidbody.AddTorque(PriteVan.randVect(inDir.y * 20 + inDamage / 5), ForceMode.Impulse);

		CapsuleCollider col = newHead.GetComponent<CapsuleCollider>();
		Vector3 hitPosition = newHead.position;
		hitPosition += col ? newHead.TransformDirection(col.center) : Vector3.zero;

		// DeRezTarget calls this with 0, which skips all blood.
		if (inDamage > 0)
		{   // only add blood splat and spray if the character isn't being vanished
			ApplyBloodSpraySpurt(newHead, hitPosition, newHead.right, 10, inVictim.MyBlood, 120, inVictim.myRoom, inVictim.MyBloodSpray);
			ApplyBloodSpraySpurt(inVictim.myAnimator.ReturnCentralPoint().GetComponent<PartLogger>(), newHead.position, -newHead.right, 20, inVictim.MyBlood, 180);
			PaintBlood(30, DamageType.Slashing, headParts, hitPosition, inVictim.MyBlood, newHead.right, 1, .2f, ModelParts.Head);
		}
		Effects_ObjectVisuals.ApplyColor(newHead.gameObject, ColorCategories.None, true);
	}

	/// <summary>
	/// Blows a character apart with two gib bursts from the central point, a large detached spray,
	/// a ring of sprays and a liquid pool. With NoGore, gibs happen only if the character has its
	/// own gib card, the spray is skipped, only 3 sprays are made at 20% strength, and
	/// CreateLiquidPool returns early. Nothing happens with blood off.
	/// </summary>
	public static void BloodyExplosion(Combatant_Base inChar)
	{
		if (!Game_Manager.gameOptions.Game_Blood_On)
			return;

		if (!inChar.HaveTrait(TraitList.NoGore) || inChar.myGibs)
		{
			List<GameObject> gibsOne = inChar.myGibs != null ? inChar.myGibs.Objects1 : GibCard.Objects1;
			List<GameObject> gibsTwo = inChar.myGibs != null ? inChar.myGibs.Objects2 : GibCard.Objects2;
			Vector3 inPoint = inChar.myAnimator.ReturnCentralPoint().position;

			// Both bursts are crits, so damage isn't halved. At scale 1, the first burst has 100
			// damage and a cap of 30, giving 20 gibs; the second has 60 damage capped to 4 gibs
			// from the heavier list.
			GenerateGibs(inPoint + PriteVan.randVect(inChar.MyScale), Vector3.up * 3, 80 + (20 * inChar.MyScale), true, inChar, false,
				20 + Mathf.RoundToInt(10 * inChar.MyScale), .5f, inChar.MyScale, gibsOne);
			GenerateGibs(inPoint + PriteVan.randVect(inChar.MyScale), Vector3.up * 2, 50 + (10 * inChar.MyScale), true, inChar, false,
				Mathf.RoundToInt(4 * inChar.MyScale), .5f, inChar.MyScale, gibsTwo);
		}
		if (!inChar.HaveTrait(TraitList.NoGore))
			ApplyBloodSpraySpurt(null, inChar.myPosition, Vector3.up, 900, inChar.myData.myBlood, 70 * inChar.MyScale, inChar.myRoom, inChar.MyBloodSpray);

		float bloodScale = inChar.HaveTrait(TraitList.NoGore) ? .2f : 1;
		// The loop runs while i < 15×bloodScale, so 15 sprays normally and 3 with NoGore.
		for (int i = 0; i < 15 * bloodScale; i++)
			Splat_Spray.CreateSpray(inChar, inChar.myAnimator.ReturnCentralPoint().position + PriteVan.randVect(inChar.MyScale), inChar.myRoom, inChar.myData.myBlood,
				bloodScale * (100 + (20 * inChar.MyScale)), (Vector3.up * 3 + PriteVan.randVect(6)) * bloodScale);

		// The pool grows from 3+scale to 4+scale using SplatCard's heaviest materials.
		CreateLiquidPool(inChar, inChar.myPosition, 3 + inChar.MyScale, 4 + inChar.MyScale, false, SplatCard.Materials3);
	}
	#endregion
	#region Special Character Destruction
	#region Deresolution Methods

	#region Disintegration
	/// <summary>
	/// Common gate for both disintegrations: only characters without NoElementalDeath pass. It sets
	/// four death flags and destroys every Effect_Room object under the victim, including inactive
	/// ones.
	/// </summary>
	private static bool ApplyDisintegrate(Combatant_Base inVictim)
	{   // All character destructions begin
		if (inVictim.myType_Character == null ||inVictim.HaveTrait(TraitList.NoElementalDeath))
			return false;

		inVictim.GiveDeathFlag(DeathFlags.Headshot);
		inVictim.GiveDeathFlag(DeathFlags.MajorDamage);
		inVictim.GiveDeathFlag(DeathFlags.Obliterated);
		inVictim.GiveDeathFlag(DeathFlags.Nega);

		Effect_Room[] effectsToRemove = inVictim.GetComponentsInChildren<Effect_Room>(true);
		for (int i = 0; i < effectsToRemove.Length; i++) Destroy(effectsToRemove[i].gameObject);
		if (inVictim.myType_Turret == null)                                 // turrets don't drop weapons for some reason
			inVictim.DropAllHeld();
		return true;                                                            // All character destructions end
	}

	/// <summary>
	/// Makes the victim a floating, spring-held ragdoll and blacks out every renderer. Materials
	/// with _Transparent get it set to 0; all others switch to the unlit shader with all four
	/// colors black. A particle effect is parented to the central point with Effects_DeParent
	/// attached, and scaleDownOnDeath is set.
	/// </summary>
	public static bool Disintegrate_Nexus(Combatant_Base inVictim)
	{   // Everything before method begins
		if (!ApplyDisintegrate(inVictim))
			return false;

		inVictim.myData.myTraits.Add(TraitList.VanishDeactivate);
		inVictim.ApplyRagdoll(); inVictim.ApplyFloating(true); inVictim.ApplyRagdollSpring(true, true);
		Shader nexusUnlit = Resources.Load(shaderPath + "Shader_Mad_CharMenuUnlit") as Shader;
		Renderer[] myParts = inVictim.GetComponentsInChildren<Renderer>();
		for (int r = 0; r < myParts.Length; r++)
		{
			Material[] mats = myParts[r].sharedMaterials;
			for (int m = 0; m < mats.Length; m++)
			{
				if (mats[m])
				{
					// Each material is swapped for the result of ReturnMaterialCloned before
					// editing, and the array is written back afterwards.
					mats[m] = Effects_ObjectVisuals.ReturnMaterialCloned(mats[m]);
					if (mats[m].HasProperty("_Transparent"))
						mats[m].SetFloat("_Transparent", 0);
					else
					{
						mats[m].shader = nexusUnlit;
						mats[m].SetColor("_UnlitColor", Color.black);
						mats[m].SetColor("_TintColor", Color.black);
						mats[m].SetColor("_GlowColor", Color.black);
						mats[m].SetColor("_OutlineColor", Color.black);
					}
				}
			}
			myParts[r].sharedMaterials = mats;
		}
		inVictim.scaleDownOnDeath = true;
		Transform effectNexus = (Instantiate(Resources.Load("Effects/Effect_NexusDots Death")) as GameObject).transform;
		effectNexus.SetParent(inVictim.myAnimator.ReturnCentralPoint());
		effectNexus.localPosition = Vector3.zero;
		effectNexus.gameObject.AddComponent<Effects_DeParent>().Init(inVictim.myRoom);
		Audio_Manager.PlaySound("event:/Combat/Powers/Nexus/NexusBoltDeath", inVictim.myPosition);
		return true; // Everything after method ends
	}

	/// <summary>
	/// Adds VanishDeath, ragdolls the victim and emits cubes at the central point, facing the hit
	/// and scaled to the victim. The cubes use the outfit's first renderer material, or the body
	/// renderer's material without an outfit. Unless the head was destroyed, face, hat and mouth
	/// armor fly off.
	/// </summary>
	public static bool Disintegrate_Clockwork(Combatant_Base inVictim, Vector3 inHitDir)
	{   // Everything before method begins
		if (!ApplyDisintegrate(inVictim))
			return false;

		inVictim.myData.myTraits.Add(TraitList.VanishDeath);
		inVictim.ApplyRagdoll();
		ParticleSystem newCubes = (Instantiate(Resources.Load("Effects/Effect_DeathCube"), inVictim.myAnimator.ReturnCentralPoint().position,
			Quaternion.LookRotation(inHitDir), inVictim.myRoom.allDebris)
			as GameObject).GetComponent<ParticleSystem>();
		newCubes.transform.localScale = Vector3.one * inVictim.MyScale;
		newCubes.GetComponent<ParticleSystemRenderer>().sharedMaterial =
			(inVictim.myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Outfit) ? inVictim.ReturnArmor(Catalog_Armor.ArmorSlots.Outfit).mySMRs[0] : inVictim.myBodyPartsBySlot[ModelParts.Body].myRenderer).sharedMaterial;

		if (!inVictim.myDeathFlags.Contains(DeathFlags.HeadDestroyed))
		{
			inHitDir.Normalize();
			// The normalized direction is tilted upward by one unit, so a hit along (1,0,0) throws
			// the armor along (1,1,0). Each speed is a random 10–20 plus up to 2 of random spread.
			inHitDir += Vector3.up * 1;
			inVictim.TurnArmorToDebris(Catalog_Armor.ArmorSlots.Face, inHitDir * PriteVan.randNum(10, 20) + (PriteVan.randVect() * 2));
			inVictim.TurnArmorToDebris(Catalog_Armor.ArmorSlots.Hat, inHitDir * PriteVan.randNum(10, 20) + (PriteVan.randVect() * 2));
			inVictim.TurnArmorToDebris(Catalog_Armor.ArmorSlots.Mouth, inHitDir * PriteVan.randNum(10, 20) + (PriteVan.randVect() * 2));
		}
        return true;
		// Everything after method ends
	}
	#endregion

	#region Death Effects (non-destructive)

	/// <summary>
	/// Only Burn, Shock and Cold have deaths here; DeResToDeath isn't dispatched from this switch.
	/// </summary>
	public static void ApplyDeathByDamageType(DamageType inType, Combatant_Base inTarget)
	{
		switch (inType)
		{
			case DamageType.Burn: BurnToDeath(inTarget); break;
			case DamageType.Shock: ShockToDeath(inTarget); break;
			case DamageType.Cold: FreezeToDeath(inTarget); break;
		}
	}

	/// <summary>
	/// Requires a gibbable character without VanishDeath or NoElementalDeath. The Burned flag and
	/// death voice happen even when BurnTarget declines because another death effect is attached.
	/// </summary>
	public static void BurnToDeath(Combatant_Base inVictim)
	{   // Everything before method begins	(parentheses here to add multiple paths if necessary)
		if (!inVictim || inVictim.myType_Character == null || inVictim.HaveTrait(TraitList.VanishDeath) || inVictim.HaveTrait(TraitList.NoElementalDeath) || !inVictim.ReturnCanBeGibbed())
			return;

		inVictim.GiveDeathFlag(DeathFlags.Burned);
		inVictim.PlayVoice(VoiceTypes.Death, 999, true);
		BurnTarget.AttachToVictim(inVictim);
		// Everything after method ends
	}

	/// <summary>
	/// Swaps the death animation for the electrocution card, flashes black and plays a spark sound.
	/// </summary>
	public static void ShockToDeath(Combatant_Base inVictim)
	{   // Everything before method begins	(parentheses here to add multiple paths if necessary)
		if (inVictim.myType_Character == null || inVictim.HaveTrait(TraitList.VanishDeath) || inVictim.HaveTrait(TraitList.NoElementalDeath))
			return;

		inVictim.GiveDeathFlag(DeathFlags.Electrocuted);
		inVictim.ReplaceDeathAnimation = DeathType_Electrocuted;
		inVictim.FlashColor(Color.black, 10, 20);
		Audio_Manager.PlaySound("event:/MechanicalFoley/Sparks/Electrocution", inVictim.myPosition, .5f);
		// Everything after method ends
	}

	/// <summary>
	/// Sets both Burned and Electrocuted, uses the de-res death animation, and attaches
	/// DeRezTarget.
	/// </summary>
	public static void DeResToDeath(Combatant_Base inVictim)
	{   // Everything before method begins	(parentheses here to add multiple paths if necessary)
		if (inVictim.myType_Character == null || inVictim.HaveTrait(TraitList.VanishDeath) || inVictim.HaveTrait(TraitList.NoElementalDeath))
			return;

		inVictim.GiveDeathFlag(DeathFlags.Burned);
		inVictim.GiveDeathFlag(DeathFlags.Electrocuted);
		inVictim.ReplaceDeathAnimation = DeathType_DeRes;
		DeRezTarget.AttachToVictim(inVictim);
		// Everything after method ends
	}

	/// <summary>
	/// Puts frost effects at the head and abdomen colliders, which both must exist. It then paints
	/// the Cold color four times, on the front and back of the body and head. Damage 99999 at scale
	/// 10 still reaches the splat lookup as 999.99, so the largest non-empty tier is used, and
	/// threshold 1 prevents holes.
	/// </summary>
	public static void FreezeToDeath(Combatant_Base inVictim)
	{   // Everything before method begins	(parentheses here to add multiple paths if necessary)
		if (inVictim == null || inVictim.myType_Character == null || inVictim.HaveTrait(TraitList.VanishDeath) || inVictim.HaveTrait(TraitList.NoElementalDeath) || !inVictim.ReturnCanBeGibbed())
			return;

		inVictim.GiveDeathFlag(DeathFlags.Frozen);
		inVictim.StopVoice();
		Collider[] bloodPoints = new Collider[] { inVictim.myAnimator_Character.myHead.GetComponent<Collider>(),inVictim.myAnimator_Character.myAbdomen.GetComponent<Collider>() };
		for (int i = 0; i < bloodPoints.Length; i++)
			Instantiate(Resources.Load("Effects/Effect_Death_Cryo"), bloodPoints[i].bounds.center, Quaternion.LookRotation(-bloodPoints[i].transform.right), bloodPoints[i].transform);

		Color wrecktColor = WoundColorByDamageType[DamageType.Cold];
		PaintBlood(99999, DamageType.Cold, ReturnPartRenderers(inVictim, ModelParts.Body), bloodPoints[1].bounds.center + PriteVan.randFacingVect(), wrecktColor, inVictim.myTransform.forward, 10, 1, ModelParts.Body);
		PaintBlood(99999, DamageType.Cold, ReturnPartRenderers(inVictim, ModelParts.Head), bloodPoints[0].bounds.center + PriteVan.randFacingVect(), wrecktColor, inVictim.myTransform.forward, 10, 1, ModelParts.Head);
		PaintBlood(99999, DamageType.Cold, ReturnPartRenderers(inVictim, ModelParts.Body), bloodPoints[1].bounds.center + PriteVan.randFacingVect(), wrecktColor, -inVictim.myTransform.forward, 10, 1, ModelParts.Body);
		PaintBlood(99999, DamageType.Cold, ReturnPartRenderers(inVictim, ModelParts.Head), bloodPoints[0].bounds.center + PriteVan.randFacingVect(), wrecktColor, -inVictim.myTransform.forward, 10, 1, ModelParts.Head);

		Audio_Manager.PlaySound("event:/Combat/Executions/ExecutionRipping", inVictim.myPosition);
		Audio_Manager.PlaySound("event:/MechanicalFoley/Pnumatic/SteamRelease", inVictim.myPosition, .3f);
		// Everything after method ends
	}
	#endregion


	/// <summary>
	/// An abstract which is attached only to objects undergoing active, onscreen death from things like heat or electricity.
	/// THIS IS NOT for the simple process of body disintegration (after death), which is much faster, and all-encompasing
	/// </summary>
    public class GoreDeathEffect : MonoBehaviour
    {
		#region Core
		/// <summary>
		/// The particle systems spawned by ApplyEffects; CancelEffect stops and forgets them.
		/// </summary>
		protected List<ParticleSystem> allEffects = new List<ParticleSystem>();
		protected Combatant_Base myVictim;

		/// <summary>
		/// CreateDeathEffect sets both fields to the same scaled time, so frame_LastFlash ==
		/// frame_Born means no flash has happened yet.
		/// </summary>
		protected float frame_Born, frame_LastFlash = 1;
		/// <summary>
		/// Makes the final death step run at most once.
		/// </summary>
		protected bool finalDeath;

		/// <summary>
		/// Adds the component and registers it as the victim's myGoreDeathEffect. Both
		/// AttachToVictim methods check that field first, so a victim carries one such effect at a
		/// time.
		/// </summary>
		protected static T CreateDeathEffect<T>(Combatant_Base inVictim) where T : GoreDeathEffect
		{
			T thisGlow = inVictim.gameObject.AddComponent<T>();
			thisGlow.myVictim = inVictim;
			inVictim.myGoreDeathEffect = thisGlow;
			thisGlow.frame_LastFlash = thisGlow.frame_Born = Game_Manager.timeInSceneScaled;
			return thisGlow;
		}
		/// <summary>
		/// Spawns one effect per collider at its bounds centre, facing against the collider's right
		/// axis and parented to it, and keeps its ParticleSystem.
		/// </summary>
		protected void ApplyEffects(Collider[] inLocations, string inEffectPath)
		{
			for (int i = 0; i < inLocations.Length; i++)
				allEffects.Add((Instantiate(Resources.Load(inEffectPath), inLocations[i].bounds.center, Quaternion.LookRotation(-inLocations[i].transform.right), inLocations[i].transform) as GameObject).GetComponent<ParticleSystem>());
		}

		/// <summary>
		/// Asks for stage-0 guts on head and body, which GenerateGuts skips when they exist or gore
		/// is off, and tints whichever guts exist with inColor.
		/// </summary>
		protected void ApplyGuts(Color inColor)
		{
			GenerateGuts(myVictim, ModelParts.Head, false);
			GenerateGuts(myVictim, ModelParts.Body, false);
			if (myVictim.myGutsParts != null)
			{
				if (myVictim.myGutsParts.ContainsKey(ModelParts.Head) && myVictim.myGutsParts[ModelParts.Head])
					ApplyBloodColor_GPU_Instancing(myVictim.myGutsParts[ModelParts.Head].GetComponent<Renderer>(), inColor);
				if (myVictim.myGutsParts.ContainsKey(ModelParts.Body) && myVictim.myGutsParts[ModelParts.Body])
					ApplyBloodColor_GPU_Instancing(myVictim.myGutsParts[ModelParts.Body].GetComponent<Renderer>(), inColor);
			}
		}
		#endregion

		#region Update
		private void Update() { UpdateMethod(); }
		/// <summary>
		/// The effect ends as soon as the victim is despawning or is no longer in the Dead state.
		/// Subclasses call this first and stop when enabled has turned false.
		/// </summary>
		protected virtual void UpdateMethod()
		{
			if (myVictim.AmDespawning || myVictim.myState != StateList.Dead)
				CancelEffect();
		}
		/// <summary>
		/// The finalDeath guard keeps DeathByEffect from running twice.
		/// </summary>
		protected void Event_DeathEffect_End()
		{
			if (!finalDeath)
				DeathByEffect();
		}
		protected virtual void DeathByEffect()
		{
			finalDeath = true;
			CancelEffect();
		}
		/// <summary>
		/// Stops the surviving particles, and clears myGoreDeathEffect only if it still points
		/// here. It disables the component before the deferred Destroy, so the subclasses' enabled
		/// checks stop the rest of the current update.
		/// </summary>
		protected virtual void CancelEffect()
		{
			for (int i = 0; i < allEffects.Count; i++)
			{
				if (allEffects[i])
					allEffects[i].Stop();
			}
			allEffects.Clear();
			if (myVictim.myGoreDeathEffect == this)
				myVictim.myGoreDeathEffect = null;
			this.enabled = false;
			Destroy(this);
		}
		#endregion
	}
	/// <summary>
	/// Burn death: flames at head and abdomen, charred guts, and repeated heavy scorch paints while
	/// ragdolled.
	/// </summary>
	private class BurnTarget : GoreDeathEffect
	{
		public static void AttachToVictim(Combatant_Base inVictim)
		{
			if (inVictim.myGoreDeathEffect)
				return;
			BurnTarget thisGlow = CreateDeathEffect<BurnTarget>(inVictim);
			thisGlow.ApplyEffects(new Collider[] { inVictim.myAnimator_Character.myHead.GetComponent<Collider>(), inVictim.myAnimator_Character.myAbdomen.GetComponent<Collider>() },
				"Effects/Effect_Death_Burn");
			thisGlow.ApplyGuts(BurnColor(inVictim.MyBlood));
		}

		#region Update
		protected override void UpdateMethod()
		{
			base.UpdateMethod();
			if (!enabled)
				return;

			// Ends once the victim is ragdolled with no active ragdoll shakers, and at least 240
			// scaled frames after birth.
			if (myVictim.amRagdoll && myVictim.myRagdollShakers.Count == 0 && PriteVan.ScaledTimerFrameReached(frame_Born, 240))
			{
				Event_DeathEffect_End();
				return;
			}
			// Paints on the first ragdolled update, then every 20 scaled frames. frame_LastFlash
			// isn't advanced while the victim isn't ragdolled, so the first ragdolled frame paints
			// immediately.
			if ((frame_LastFlash == frame_Born) || PriteVan.ScaledTimerFrameReached(frame_LastFlash, 20))
			{
				if (myVictim.amRagdoll)
				{
					// Burn type makes PaintBlood darken MyBlood through BurnColor. The 0.25
					// threshold blackens pixels where splat alpha reaches about 0.75, and 5000
					// damage picks the heaviest splat tier.
					PaintBlood(5000f, DamageType.Burn, ReturnPartRenderers(myVictim, ModelParts.Body), myVictim.myAnimator_Character.myChest.position + (PriteVan.randVect() * .5f),
						myVictim.MyBlood, Vector3.up, 1f, .25f, ModelParts.Body);
					PaintBlood(5000f, DamageType.Burn, ReturnPartRenderers(myVictim, ModelParts.Head), myVictim.myAnimator_Character.myHead.position + (PriteVan.randVect() * .5f),
						myVictim.MyBlood, Vector3.up, 1f, .25f, ModelParts.Head);
					myVictim.FlashColor(Color.white / 2f, 30, 1f);
					frame_LastFlash = Game_Manager.timeInSceneScaled;
				}
			}
		}

		/// <summary>
		/// When the victim has a guts dictionary, the head, body and outfit renderers are hidden so
		/// the charred guts are what remains visible.
		/// </summary>
		protected override void DeathByEffect()
		{
			if (myVictim.myGutsParts != null)
			{
				myVictim.myBodyPartsBySlot[ModelParts.Head].myRenderer.enabled = false;
				myVictim.myBodyPartsBySlot[ModelParts.Body].myRenderer.enabled = false;
				if (myVictim.myArmorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Outfit))
				{
					foreach (SkinnedMeshRenderer s in myVictim.myArmorSlots[Catalog_Armor.ArmorSlots.Outfit].mySMRs)
						s.enabled = false;
				}
			}
			myVictim.FlashColor(Color.white / 2f, 30, 1f);
			base.DeathByEffect();
		}
		#endregion
	}

	/// <summary>
	/// De-res death: glowing effects at chest, abdomen and hands, tinted guts, accelerating red
	/// flashes, and a final explosion that removes the body.
	/// </summary>
	private class DeRezTarget : GoreDeathEffect
	{
		public static void AttachToVictim(Combatant_Base inVictim)
		{
			if (inVictim.myGoreDeathEffect)
				return;
			DeRezTarget thisGlow = CreateDeathEffect<DeRezTarget>(inVictim);
			thisGlow.ApplyEffects(new Collider[] { inVictim.myAnimator_Character.myChest.GetComponent<Collider>(), inVictim.myAnimator_Character.myAbdomen.GetComponent<Collider>() },
				"Effects/Effect_Death_DeRes");
			thisGlow.ApplyEffects(new Collider[] { inVictim.myAnimator_Character.myHands[0].GetComponent<Collider>(), inVictim.myAnimator_Character.myHands[1].GetComponent<Collider>() },
				"Effects/Effect_Death_DeRes Small");

			thisGlow.ApplyGuts(Color.red + (Color.blue * .3f));
			Audio_Manager.PlaySound("event:/Combat/ArcadeBullets/ArcadeDeath", inVictim.myPosition, 1);
		}

		#region Update
		protected override void UpdateMethod()
		{
			base.UpdateMethod();
			if (!enabled)
				return;

			// Ends 120 scaled frames after birth, once the victim is ragdolled.
			if (myVictim.amRagdoll && PriteVan.ScaledTimerFrameReached(frame_Born, 120))
			{
				Event_DeathEffect_End();
				return;
			}
			// The interval shrinks as 20 / (1 + t/40), where t is the time of the last flash since
			// birth: 20 frames at first, 10 at t = 40, and about 6.7 at t = 80.
			if ((frame_LastFlash == frame_Born) || PriteVan.ScaledTimerFrameReached(frame_LastFlash, 20 / (1 + ((frame_LastFlash - frame_Born) / 40))))
			{
				myVictim.FlashColor(Color.red * .8f, 10, 1f);
				frame_LastFlash = Game_Manager.timeInSceneScaled;
			}
		}

		/// <summary>
		/// Moves the particles into room debris so they are no longer under the victim, spawns an
		/// explosion scaled to it, and kills it. If KillMe leaves it dead, it is marked
		/// Obliterated, the head is hidden when head guts exist, and it is decapitated with zero
		/// damage (so no blood) and handed to Decay_Manager.
		/// </summary>
		protected override void DeathByEffect()
		{
			for (int i = 0; i < allEffects.Count; i++)
				allEffects[i].transform.SetParent(myVictim.myRoom.allDebris);
			(Instantiate(Resources.Load("Effects/Effect_Death_DeRes Explode"), myVictim.ReturnAimCollider_Default().bounds.center, Quaternion.LookRotation(myVictim.myTransform.forward), myVictim.myRoom.allDebris) as GameObject).transform.localScale *= myVictim.MyScale;
			myVictim.KillMe();
			if (myVictim.AmDead())
			{
				myVictim.GiveDeathFlag(DeathFlags.Obliterated);
				if (myVictim.myGutsParts != null && myVictim.myGutsParts.ContainsKey(ModelParts.Head))
					myVictim.myBodyPartsBySlot[ModelParts.Head].myRenderer.enabled = false;
				Decapitate(myVictim, -myVictim.ReturnAimPoint_Head().right * .2f, 0);
				Decay_Manager.DestroyMe_Character(myVictim);
			}
			base.DeathByEffect();
		}
		#endregion
	}
	/// <summary>
	/// One-shot helper: on its first LateUpdate it restores the stored local position, removes
	/// itself and deactivates its object. SplitBody uses it on the shrunken old hips.
	/// </summary>
	public class FixUnityScrewUp_HipsRePositioner : MonoBehaviour
	{
		private Vector3 storePos;
		/// <summary>
		/// Returns itself so the call can be chained after AddComponent.
		/// </summary>
		public FixUnityScrewUp_HipsRePositioner Init(Vector3 inStorePos)
		{
			storePos = inStorePos;
			return this;
		}
		private void LateUpdate()
		{
			transform.localPosition = storePos;
			Destroy(this);
			gameObject.SetActive(false);
		}
	}
	#endregion
	#endregion
}
