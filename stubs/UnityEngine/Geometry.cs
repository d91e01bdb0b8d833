// Stand-in for Unity's engine API (not the engine): rectangles, boxes, rays, planes and layer masks.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector3 point) => point.x >= Math.Min(x, x + width) && point.x < Math.Max(x, x + width) && point.y >= Math.Min(y, y + height) && point.y < Math.Max(y, y + height);
	}

	[Serializable]
	public partial struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size => extents * 2f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}

		public void Encapsulate(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
			hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			center = (lo + hi) * 0.5f;
			extents = (hi - lo) * 0.5f;
		}
	}

	public partial struct Ray
	{
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get; set; }
		public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
	}

	public partial struct Plane
	{
		Vector3 normal;
		float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }

		// Unity's answer: true with the distance along the ray when it meets the plane in front; false otherwise,
		// with the (negative) distance behind, or 0 when parallel.
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, normal);
			float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
			if (Math.Abs(along) < float.Epsilon)
			{
				enter = 0f;
				return false;
			}
			enter = toPlane / along;
			return enter > 0f;
		}
	}

	[Serializable]
	public partial struct LayerMask
	{
		// The project's layer settings: Unity's built-in layers, then the user layers the scripts name.
		static readonly string[] Names = BuildNames();

		static string[] BuildNames()
		{
			var names = new string[32];
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
			string[] user = { "Terrain", "TerrainObstacle", "Obstacle", "Character", "TerrainInvis", "Debris", "Item", "Fence", "PathBlock",
				"CharacterIntangible", "CharacterHits", "GUI", "Interactive", "Decal", "HazardTrigger", "Projectile", "CharacterBlock",
				"BulletBlock", "SightBlock", "BlockAim" };
			Array.Copy(user, 0, names, 8, user.Length);
			return names;
		}

		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

		public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";
	}

	// Only carried from mesh to mesh (bind poses); src/ does no matrix maths.
	public partial struct Matrix4x4 { }
}
