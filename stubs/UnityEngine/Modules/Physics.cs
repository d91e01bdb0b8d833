// Stand-in for Unity's engine API (not the engine): physics components and queries; nothing is simulated and queries find nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }

	public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

	public partial class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
	}

	public partial class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 centerOfMass { get; set; }
		public float maxAngularVelocity { get; set; } = 7f;
		public bool detectCollisions { get; set; } = true;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		// No simulation runs: forces and torques have nowhere to act.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { }

		/// <summary>
		/// Sets the transform at once, as does the position property, whereas Unity moves the body
		/// there during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		// A body at rest sleeps.
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { }
		/// <summary>
		/// Compares speed and angular speed with sleepThreshold, whereas Unity's threshold is a
		/// mass-normalized kinetic energy. For example, a velocity of (0.003, 0, 0) counts as
		/// sleeping here, since 0.003 is no more than 0.005.
		/// </summary>
		public bool IsSleeping() { return velocity.sqrMagnitude <= Physics.sleepThreshold * Physics.sleepThreshold && angularVelocity.sqrMagnitude <= Physics.sleepThreshold * Physics.sleepThreshold; }
	}

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// The collider's box in its own space; the world bounds enclose it after the transform.
		protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		protected virtual Vector3 LocalSize { get { return Vector3.zero; } }

		public Bounds bounds { get { return WorldBox.Of(transform, LocalCenter, LocalSize); } }

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return WorldBox.Max(b.min, WorldBox.Min(b.max, position));
		}

		public Vector3 ClosestPoint(Vector3 position)
		{
			if (!enabled) return position;
			// Clamps to the collider's box, so for a sphere or capsule the result can be a box
			// corner off the shape, whereas Unity gives a point on the shape itself. For example,
			// for the default sphere at the origin, the point (10, 10, 0) gives (0.5, 0.5, 0),
			// about 0.71 from the centre instead of 0.5.
			Vector3 local = transform.InverseTransformPoint(position);
			Vector3 half = LocalSize * 0.5f;
			local = WorldBox.Max(LocalCenter - half, WorldBox.Min(LocalCenter + half, local));
			return transform.TransformPoint(local);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		protected override Vector3 LocalSize { get { return size; } }
	}

	// Centred, with the default radius 0.5.
	public partial class SphereCollider : Collider
	{
		protected override Vector3 LocalSize { get { return Vector3.one; } }
	}

	// The default shape: radius 0.5, height 2, along Y.
	public partial class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		protected override Vector3 LocalCenter { get { return center; } }
		protected override Vector3 LocalSize { get { return new Vector3(1f, 2f, 1f); } }
	}

	// No mesh is set: its box is empty, at the transform.
	public partial class MeshCollider : Collider { }

	public partial class Collider2D : Behaviour { }

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public partial class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct SoftJointLimit
	{
		public float limit { get; set; }
		public float bounciness { get; set; }
	}

	public struct SoftJointLimitSpring
	{
		public float spring { get; set; }
		public float damper { get; set; }
	}

	public partial class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public float breakForce { get; set; } = float.PositiveInfinity;
		public Vector3 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
	}

	public partial class FixedJoint : Joint { }

	public partial class CharacterJoint : Joint
	{
		public SoftJointLimit lowTwistLimit { get; set; }
		public SoftJointLimit highTwistLimit { get; set; }
		public SoftJointLimit swing1Limit { get; set; }
		public SoftJointLimit swing2Limit { get; set; }
		public SoftJointLimitSpring twistLimitSpring { get; set; }
		public SoftJointLimitSpring swingLimitSpring { get; set; }
	}

	public partial class Cloth : Component
	{
		public bool enabled { get; set; } = true;
		public Vector3 externalAcceleration { get; set; }
		public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];
		public void ClearTransformMotion() { }
		/// <summary>
		/// The change takes effect at once and interpolationTime is ignored, whereas Unity fades
		/// the simulation in or out over that time.
		/// </summary>
		public void SetEnabledFading(bool enabled, float interpolationTime = 0.5f) { this.enabled = enabled; }
	}

	public static partial class Physics
	{
		const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static float sleepThreshold { get; set; } = 0.005f;

		static readonly RaycastHit[] noHits = new RaycastHit[0];
		static readonly Collider[] noColliders = new Collider[0];
		static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();

		// Nothing is simulated, so every query finds nothing.
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return noHits; }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }
		public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return noHits; }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return noColliders; }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return noColliders; }
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
			else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
		}

		public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
		{
			return ignoredPairs.Contains((collider1, collider2));
		}
	}
}
