/*
 * Static helpers that recolor, reshade or replace the materials on the renderers, particles,
 * projectors and light mods under a GameObject. Before a material is edited it goes through
 * ReturnMaterialCloned, which tags copies with DuplicateMaterialSuffix so later calls reuse the
 * copy instead of stacking new ones. DefineVisualEffects must run before any ApplyColor overload,
 * since those look colors up in the static dictionary. targetRenderer and allRenderers are static
 * scratch fields that every call overwrites. The nested FlashColorByTimer component fades tint
 * colors over a number of frames and then removes itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Effects_ObjectVisuals
{
	public delegate bool ValidMaterialToClone(Material m);


	public static string DuplicateMaterialSuffix = "_*Clone";

	private static Dictionary<ColorCategories, Color> myColorList;
	private static Renderer targetRenderer;
	private static Renderer[] allRenderers;
	public static void DefineVisualEffects()
	{
		// The dictionary is rebuilt from scratch on every call, so calling this again does not
		// throw on duplicate keys.
		myColorList = new Dictionary<ColorCategories, Color>();
		myColorList.Add(ColorCategories.None, Color.black);
		myColorList.Add(ColorCategories.Green, Color.green);
		myColorList.Add(ColorCategories.Red, Color.red);
		// The average of blue (0,0,1,1) and cyan (0,1,1,1) is (0,0.5,1,1).
		myColorList.Add(ColorCategories.Blue, (Color.blue + (Color.cyan * 1f)) / 2f);
		// (0.25,0.25,0.25,0.25) + (0,0,0.25,0.25) gives (0.25,0.25,0.5,0.5), so this color also
		// carries alpha 0.5.
		myColorList.Add(ColorCategories.Highlight, (Color.white*0.25f) + (Color.blue*0.25f));
		myColorList.Add(ColorCategories.Cyan, new Color(0, 0.75f, 1));
		myColorList.Add(ColorCategories.ItemGhost, new Color(0, 0.75f, 1, 0.5f));
		// The sum is (0.5,0.3,1.3,1.5), so the blue and alpha components are above 1.
		myColorList.Add(ColorCategories.Objective, (Color.blue) + (Color.red * 0.2f) + (Color.white * 0.3f));
		myColorList.Add(ColorCategories.Execute, (Color.red * 0.4f) + (Color.white * 0.2f));
		myColorList.Add(ColorCategories.Prize, (Color.red * 0.5f) + (Color.yellow * 0.5f));
		// Halving yellow also halves its alpha, to 0.5.
		myColorList.Add(ColorCategories.StoryInfo, Color.yellow/2f);
		myColorList.Add(ColorCategories.White, Color.white);

	}

	public static void DestroyRenderers(GameObject[] inObjs)
	{
		for(int a = 0; a < inObjs.Length; a++)
		{
			if(inObjs[a])	DestroyRenderer(inObjs[a]);
		}
	}
	public static void DestroyRenderers(Transform[] inObjs)
	{
		for (int a = 0; a < inObjs.Length; a++)
		{
			if (inObjs[a]) DestroyRenderer(inObjs[a].gameObject);
		}
	}

	public static void DestroyRenderer(GameObject inObj)
	{
		targetRenderer = inObj.GetComponent<Renderer>();

		if (!targetRenderer) return;

		// The whole GameObject is deactivated, but only its Renderer component is destroyed. An
		// object with no Renderer is left active and untouched.
		inObj.SetActive(false);
		UnityEngine.Object.Destroy(targetRenderer);

	}



	public static void ApplyShader(GameObject inTarget, Shader inShader, bool affectChildren)
	{
		// Renderers on inactive children are included. Each material slot is cloned, or an
		// existing clone is reused, before its shader changes, so the original assets stay
		// unchanged. Null slots stay null.
		allRenderers = inTarget.GetComponentsInChildren<Renderer>(true);

		for (int a = 0; a < allRenderers.Length; a++)
		{
			Material[] allLocalMats = allRenderers[a].sharedMaterials;

			for (int b = 0; b < allLocalMats.Length; b++)
			{
				allLocalMats[b] = ReturnMaterialCloned(allLocalMats[b]);
				if (allLocalMats[b]) allLocalMats[b].shader = inShader;
			}

			allRenderers[a].sharedMaterials = allLocalMats;
		}

	}

	public static void ApplyMaterial(GameObject inTarget, Material inMat, int inLayer, bool affectChildren)
	{
		allRenderers = inTarget.GetComponentsInChildren<Renderer>(true);

		for (int a = 0; a < allRenderers.Length; a++)
		{
			// Every renderer found, including inactive ones, is moved to inLayer. Every slot is
			// filled with the same inMat without cloning, and the number of slots is kept.
			allRenderers[a].gameObject.layer = inLayer;


			Material[] shortstack = allRenderers[a].sharedMaterials;

			for(int b = 0; b < shortstack.Length; b++)
			{
				shortstack[b] = inMat;
			}

			allRenderers[a].sharedMaterials = shortstack;
		}

	}

	public static void ApplyRenderQueue(GameObject inTarget, int inRenderQueue, bool affectChildren)
	{
	}



	public static void ApplyColor(GameObject inTarget, ColorCategories inColor, bool affectChildren, float darkDifference = 0f, bool outlineOnly = false)
	{
		// -9999 for both layers means every renderer is recolored and no layer is changed.
		ApplyColor(inTarget, inColor, affectChildren, -9999, -9999, darkDifference, outlineOnly);
	}

	public static void ApplyColor(GameObject inTarget, ColorCategories inColor, bool affectChildren, int inLayer, float darkDifference = 0f, bool outlineOnly = false)
	{
		// Passing inLayer as both values recolors only renderers already on that layer. Since the
		// two values are equal, no layer change follows.
		ApplyColor(inTarget, inColor, affectChildren, inLayer, inLayer, darkDifference, outlineOnly);
	}

	public static void ApplyColor(GameObject inTarget, ColorCategories inColor, bool affectChildren, int changeToLayer, int affectLayer, float darkDifference, bool outlineOnly)
	{
		// Adding black, which is (0,0,0,1), darkens only RGB. For example, red (1,0,0,1) with
		// darkDifference 1 gives (1,0,0,2)/2 = (0.5,0,0,1).
		Color newColor = (myColorList[inColor] + Color.black * darkDifference) / (1f + darkDifference);
		Color outlineColor = myColorList[inColor];

		if (affectChildren)	allRenderers = inTarget.GetComponentsInChildren<Renderer>(true);
		else allRenderers = new Renderer[] { inTarget.GetComponent<Renderer>() };


		for (int a = 0; a < allRenderers.Length; a++)
		{

			// Only renderers on affectLayer are recolored, or all renderers when affectLayer is
			// -9999. A null entry, which comes from a target with no Renderer when affectChildren
			// is false, is skipped.
			if (allRenderers[a] && (affectLayer == -9999 || allRenderers[a].gameObject.layer == affectLayer))
			{
				var hmmm = allRenderers[a].sharedMaterials;
				for(int b = 0; b < hmmm.Length; b++)
				{
					if (MaterialValidToChangeColor(hmmm[b]))
					{
						hmmm[b] = ReturnMaterialCloned(hmmm[b]);
						if (!outlineOnly)
							hmmm[b].SetColor("_TintColor", newColor);

						// The outline takes the undarkened category color but keeps the material's
						// existing outline alpha. Materials that also have _UnlitColor are skipped
						// here.
						if (hmmm[b].HasProperty("_OutlineColor") && !hmmm[b].HasProperty("_UnlitColor"))
							hmmm[b].SetColor("_OutlineColor", new Color(outlineColor.r, outlineColor.g, outlineColor.b, hmmm[b].GetColor("_OutlineColor").a));
					}
				}

				allRenderers[a].sharedMaterials = hmmm;
			}
		}


		// The layer change covers every non-null renderer in the list, not only those that matched
		// affectLayer.
		if (affectLayer > -9999 && changeToLayer != affectLayer)
		for (int a = 0; a < allRenderers.Length; a++)
			if (allRenderers[a]) allRenderers[a].gameObject.layer = changeToLayer;
	}

	public static Color ReturnEffectColor(Combatant_Base inDude)
	{
		return inDude.MyCard.EffectColor;
	}

	public static void ApplyColor_AllTypes(List<GameObject> inGOs, Color inColor)
	{
		foreach (GameObject go in inGOs)
		{
			foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
			{
				var psMain = ps.main;
				psMain.startColor = inColor;
			}


			foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
			{
				if (!r.sharedMaterial) continue;
				// Only the first shared material is checked, and only the first property found
				// among _MainColor, _Color and _UnlitColor is set.
				if (r.sharedMaterial.HasProperty("_MainColor"))
				{
					r.sharedMaterial = ReturnMaterialCloned(r.sharedMaterial);
					r.sharedMaterial.SetColor("_MainColor", inColor);
				}

				else if (r.sharedMaterial.HasProperty("_Color"))
				{
					r.sharedMaterial = ReturnMaterialCloned(r.sharedMaterial);
					r.sharedMaterial.SetColor("_Color", inColor);
				}

				else if (r.sharedMaterial.HasProperty("_UnlitColor"))
				{
					r.sharedMaterial = ReturnMaterialCloned(r.sharedMaterial);
					r.sharedMaterial.SetColor("_UnlitColor", inColor);
				}
			}

			foreach (Projector p in go.GetComponentsInChildren<Projector>(true))
			{
				// The projector's material is cloned unless it already carries the clone suffix,
				// so repeat calls reuse the same copy.
				p.material = ReturnMaterialCloned(p.material);
				p.material.color = inColor;
			}

			foreach (Effects_LightMods l in go.GetComponentsInChildren<Effects_LightMods>(true))
			{
				l.SetOriginalColorForAll(inColor);
			}
		}
	}

	static public bool MaterialValidToChangeColor(Material inMat)
	{
		// For example, a render queue of 3000 passes, while 3100 or higher fails.
		return inMat && inMat.renderQueue < 3100 && inMat.HasProperty("_TintColor");
	}

	static public bool MaterialIsCloned(Material inMat)
	{
		if (!inMat) return false;
		// A name shorter than the 7-character suffix cannot end with it. For example,
		// "Rock_*Clone" counts as cloned and "Rock" does not.
		if (inMat.name.Length < DuplicateMaterialSuffix.Length) return false;

		return inMat.name.Substring(inMat.name.Length - DuplicateMaterialSuffix.Length) == DuplicateMaterialSuffix;
	}

	static public Material ReturnMaterialCloned(Material inMat)
	{
		if (MaterialIsCloned(inMat)) return inMat;
		return ReturnMaterialCloned_NoCheck(inMat);
	}

	static public Material ReturnMaterialCloned_NoCheck(Material inMat)
	{
		// A null material passes through as null.
		if (!inMat) return inMat;

		// This always makes a new copy, so passing an existing clone named "Rock_*Clone" yields
		// "Rock_*Clone_*Clone".
		Material tmpMat = (Material)UnityEngine.Object.Instantiate(inMat);
		tmpMat.name = inMat.name + DuplicateMaterialSuffix;
		return tmpMat;
	}

	static public Material[] ReturnMaterialCloned_Array(Material[] inMat, ValidMaterialToClone validCheck)
	{
		// The passed array is changed in place and the same array is returned. The other two array
		// variants below follow the same pattern.
		for (int a = 0; a < inMat.Length; a++)
			if(validCheck(inMat[a])) inMat[a] = ReturnMaterialCloned(inMat[a]);
		return inMat;
	}
	static public Material[] ReturnMaterialCloned_Array(Material[] inMat)
	{
		for (int a = 0; a < inMat.Length; a++)
			inMat[a] = ReturnMaterialCloned(inMat[a]);
		return inMat;
	}
	static public Material[] ReturnMaterialCloned_Array_NoCheck(Material[] inMat)
	{
		for (int a = 0; a < inMat.Length; a++)
			inMat[a] = ReturnMaterialCloned_NoCheck(inMat[a]);
		return inMat;
	}
	
	public static void CleanShaders(GameObject inObj)
	{
		// Only renderers on active objects are visited, since inactive children are not requested.
		foreach (Renderer r in inObj.GetComponentsInChildren<Renderer>())
		{
			var tempMats = r.sharedMaterials;
			for(int a = 0; a < tempMats.Length; a++)
			{
				if (tempMats[a])
				{
					CleanShaders(tempMats[a]);
				}
			}
		}
	}

	public static void CleanShaders(Material inMat)
	{
		if (!inMat.shader) return;

		// The shader is looked up again by its own name. If none is found, the current shader
		// stays.
		var clean = Shader.Find(inMat.shader.name);
		if (clean != null)
		{
			inMat.shader = clean;
		}
	}

	public class FlashColorByTimer : MonoBehaviour
	{

		private float flashTimer, timesFlashed, timesToFlash = 2, flashThreshold = 30;
		private Color myColor;
		public List<Material> allMaterials;

		public static void AddFlash(World_Object inTarget, Color inColor, float flashFrameCount, float flashTimes)
		{
			// An existing flash component on the target is reused and its counters are reset, so a
			// new flash restarts rather than stacking.
			inTarget.myFlashColor = inTarget.myFlashColor != null ? inTarget.myFlashColor : inTarget.gameObject.AddComponent<FlashColorByTimer>();

			inTarget.myFlashColor.flashTimer = inTarget.myFlashColor.timesFlashed = 0;
			inTarget.myFlashColor.timesToFlash = flashTimes;
			inTarget.myFlashColor.flashThreshold = flashFrameCount;
			inTarget.myFlashColor.myColor = inColor;

			// The material list is built only the first time, from active renderers on layers the
			// target accepts. Later flashes on the same component reuse that list.
			if (inTarget.myFlashColor.allMaterials == null)
			{
				inTarget.myFlashColor.allMaterials = new List<Material>();
				foreach (Renderer r in inTarget.GetComponentsInChildren<Renderer>(false))
					if (inTarget.ReturnMatchSelectionLayers(r.gameObject.layer))
						inTarget.myFlashColor.allMaterials.AddRange(ReturnClonedMaterials(r));
			}
		}

		private float lerpAmount;

		void Update()
		{
			// With threshold 30, timer 0 gives -0.03, which cubes to a negative value that Lerp
			// clamps to 0, showing the full color. Timer 15 gives 0.485, which cubes to about
			// 0.114, so the color fades toward transparent black as the timer nears the threshold.
			lerpAmount = flashTimer / flashThreshold - (flashThreshold - flashTimer) * 0.001f;

			SetColors(Color.Lerp(myColor, ReturnAlphaColor(Color.black, 0), Mathf.Pow(lerpAmount, 3)));

			// The timer moves 2 per frame, independent of frame time. With threshold 30 it passes
			// the threshold at 32 and wraps to 2.
			flashTimer += 2;
			if (flashTimer > flashThreshold)
			{
				timesFlashed++;
				flashTimer -= flashThreshold;

				if (timesFlashed >= timesToFlash)
				{
					EndFlash();
				}
			}
		}

		private static Color ReturnAlphaColor(Color inColor, float inAlpha)
		{
			inColor.a = inAlpha;
			return inColor;
		}

		private static List<Material> ReturnClonedMaterials(Renderer r)
		{
			var tempMats = new List<Material>();
			var allMats = r.sharedMaterials;

			for (int b = 0; b < allMats.Length; b++)
			{
				if (allMats[b] && MaterialValidToChangeColor(allMats[b]))
				{
					// Clones are written back to the renderer, so the materials being tinted are
					// the ones it actually draws.
					allMats[b] = ReturnMaterialCloned(allMats[b]);
					tempMats.Add(allMats[b]);
				}
			}


			r.sharedMaterials = allMats;
			return tempMats;

		}

		void SetColors(Color inColor)
		{
			for (int a = 0; a < allMaterials.Count; a++)
			{
				if (allMaterials[a])
				{
					allMaterials[a].SetColor("_TintColor", inColor);
					allMaterials[a].SetColor("_GlowColor", inColor);
				}
			}
		}

		public void SetToFinalPulse()
		{
			// The current pulse still finishes; the flash ends the next time the timer passes the
			// threshold.
			timesFlashed = timesToFlash;
		}

		public void EndFlash()
		{
			// Transparent black is written to all materials before the component destroys itself.
			SetColors(ReturnAlphaColor(Color.black, 0));
			GameObject.Destroy(this);
		}
	}
}
