// Stand-in for the Unity engine, not the engine: colliders, rays and the camera, with no simulated
// physics; what a ray touches is computed from the colliders' bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public abstract class Collider : Component {
		public bool enabled = true;
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.localScale)); } }
	}

	// Upright along y.
	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float height = 2, radius = 0.5f;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2), transform.localScale)); } }
	}

	// Flags only: nothing falls.
	public class Rigidbody : Component {
		public bool useGravity = true, isKinematic;
	}

	public struct RaycastHit {
		public Vector3 point;
		public Collider collider;
		public float distance;
	}

	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		// Every enabled collider on an active object in the mask that the ray meets, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(Collider c in Object.FindObjectsOfType<Collider>()){
				float d;
				if(c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.IntersectRay(ray, out d) && d <= maxDistance)
					hits.Add(new RaycastHit{ point = ray.GetPoint(d), collider = c, distance = d });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	// Orthographic, looking along +z from its position.
	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public int pixelWidth = 800, pixelHeight = 600;

		float unitsPerPixel { get { return orthographicSize * 2 / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			return transform.position + new Vector3((p.x - pixelWidth / 2f) * unitsPerPixel, (p.y - pixelHeight / 2f) * unitsPerPixel, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 d = p - transform.position;
			return new Vector3(d.x / unitsPerPixel + pixelWidth / 2f, d.y / unitsPerPixel + pixelHeight / 2f, d.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward); }
	}

	public static class GeometryUtility {
		// Left, right, bottom, top, near and far, each facing into the view.
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			Vector3 c = camera.transform.position;
			Vector3 w = Vector3.right * camera.pixelWidth / 2f * camera.orthographicSize * 2 / camera.pixelHeight, h = Vector3.up * camera.orthographicSize;
			return new Plane[]{ new Plane(Vector3.right, c - w), new Plane(-Vector3.right, c + w), new Plane(Vector3.up, c - h),
				new Plane(Vector3.down, c + h), new Plane(Vector3.forward, c + Vector3.forward * 0.3f), new Plane(-Vector3.forward, c + Vector3.forward * 1000) };
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) {
			foreach(Plane p in planes){
				Vector3 corner = bounds.center + new Vector3(p.normal.x >= 0 ? bounds.extents.x : -bounds.extents.x,
					p.normal.y >= 0 ? bounds.extents.y : -bounds.extents.y, p.normal.z >= 0 ? bounds.extents.z : -bounds.extents.z);
				if(Vector3.Dot(p.normal, corner) + p.distance < 0)
					return false;
			}
			return true;
		}
	}

	// Set by whoever plays the user.
	public static class Input {
		public static Vector3 mousePosition;
		public static bool[] mouseButtons = new bool[3];
		public static bool GetMouseButton(int button) { return mouseButtons[button]; }
	}

	public static class Time {
		public static float deltaTime, time;
	}
}
