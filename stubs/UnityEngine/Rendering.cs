// Stand-in for Unity's scene components that only hold data (renderers, particles, lights, audio) plus Camera projection and simple Physics ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool _enabled = true;
		[SerializeField] Material[] _materials = new Material[0];

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool isVisible
		{
			// Only the enabled flag and hierarchy activity decide this here; Unity's isVisible is
			// true only while some camera renders the object.
			get { return _enabled && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set { _materials = new[] { value }; }
		}

		public Material material
		{
			// Returns the shared material itself, unlike Unity, which gives the renderer its own
			// copy on first read.
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value ?? new Material[0]; }
		}

		public Material[] materials
		{
			get { return sharedMaterials; }
			set { sharedMaterials = value; }
		}

		public string sortingLayerName { get; set; } = "Default";

		public int sortingLayerID { get; set; }

		public int sortingOrder { get; set; }

		public Bounds bounds
		{
			// Centres the box on the transform position and ignores rotation, unlike Unity, which
			// transforms the mesh's own bounds.
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Vector3 size = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds.size : Vector3.one;
				return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		public Bounds localBounds { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;

		public bool flipX { get; set; }

		public bool flipY { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;

		public void Clear()
		{
		}
	}

	public class LineRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";

		public Color color { get; set; } = Color.white;

		public int fontSize { get; set; }

		public float characterSize { get; set; } = 1f;

		public TextAnchor anchor { get; set; }

		public Font font { get; set; }
	}

	// Holds its settings; emits nothing. Play/Stop only track isPlaying.
	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;

		public float startDelay { get; set; }

		public float startLifetime { get; set; } = 5f;

		public float startSpeed { get; set; } = 5f;

		public float startSize { get; set; } = 1f;

		public Color startColor { get; set; } = Color.white;

		public bool loop { get; set; } = true;

		public bool playOnAwake { get; set; } = true;

		public float playbackSpeed { get; set; } = 1f;

		public float time { get; set; }

		public int particleCount
		{
			get { return 0; }
		}

		public bool isPlaying { get; private set; }

		public bool isStopped
		{
			get { return !isPlaying; }
		}

		public bool isPaused { get; private set; }

		public bool enableEmission { get; set; } = true;

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			isPlaying = true;
			isPaused = false;
			ForChildren(withChildren, p => p.Play(false));
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			isPlaying = false;
			ForChildren(withChildren, p => p.Stop(false));
		}

		public void Pause()
		{
			// Only this system's flag changes and isPlaying stays true; Unity pauses children by
			// default and reports isPlaying false while paused.
			isPaused = true;
		}

		public void Clear()
		{
		}

		public void Clear(bool withChildren)
		{
		}

		public void Emit(int count)
		{
		}

		public void Simulate(float t)
		{
		}

		public bool IsAlive()
		{
			// Unity's IsAlive stays true while particles remain, looping or not; here it needs
			// both playing and loop.
			return isPlaying && loop;
		}

		public bool IsAlive(bool withChildren)
		{
			return IsAlive();
		}

		void ForChildren(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren)
			{
				return;
			}
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (p != this)
				{
					action(p);
				}
			}
		}
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;

		public float intensity { get; set; } = 1f;

		public float range { get; set; } = 10f;

		public LightType type { get; set; } = LightType.Point;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public float pitch { get; set; } = 1f;

		public bool loop { get; set; }

		public bool mute { get; set; }

		public bool playOnAwake { get; set; } = true;

		public int priority { get; set; } = 128;

		public float time { get; set; }

		public bool isPlaying { get; private set; }

		public int timeSamples { get; set; }

		// Logs each clip that starts to be heard.
		public void Play()
		{
			isPlaying = clip != null;
			if (isPlaying && volume > 0f && !mute)
			{
				Debug.Log("sound: " + clip.name);
			}
		}

		/// <summary>
		/// The delay is ignored and the clip starts at once; Unity starts it after the delay.
		/// </summary>
		public void PlayDelayed(float delay)
		{
			Play();
		}

		public void Play(ulong delay)
		{
			Play();
		}

		/// <summary>
		/// Plays nothing and leaves isPlaying unchanged, unlike Unity, which plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void UnPause()
		{
			isPlaying = clip != null;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;

		public static bool pause { get; set; }
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	// Projects with a simple orthographic view: orthographicSize world units from screen centre to top edge.
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		public bool orthographic { get; set; } = true;

		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public float depth { get; set; }

		public int cullingMask { get; set; } = -1;

		public Color backgroundColor { get; set; } = Color.black;

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public RenderTexture targetTexture { get; set; }

		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float aspect
		{
			get { return (float)Screen.width / Math.Max(1, Screen.height); }
		}

		public int pixelWidth
		{
			// Always the full screen width here; Unity scales it by the camera rect or uses the
			// targetTexture size.
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, Screen.width, Screen.height); }
		}

		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		public static Camera[] allCameras
		{
			get { return FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); }
		}

		public static int allCamerasCount
		{
			get { return allCameras.Length; }
		}

		float UnitsPerPixel
		{
			get { return orthographicSize * 2f / Math.Max(1, Screen.height); }
		}

		// z of the screen point is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float k = UnitsPerPixel;
			Vector3 local = new Vector3((position.x - Screen.width / 2f) * k, (position.y - Screen.height / 2f) * k, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float k = UnitsPerPixel;
			return new Vector3(local.x / k + Screen.width / 2f, local.y / k + Screen.height / 2f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(ViewportToScreenPoint(position));
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			return ScreenToViewportPoint(WorldToScreenPoint(position));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			// Rays always run along transform.forward whatever orthographic says; in Unity a
			// perspective camera's rays fan out.
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(ViewportToScreenPoint(position));
		}
	}

	public class Collider : Component
	{
		[SerializeField] bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool isTrigger { get; set; }

		public virtual Bounds bounds
		{
			// A base Collider, MeshCollider included, is a zero-size box at its position; Unity
			// uses the collider's real shape.
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Vector3.Max(b.min, Vector3.Min(b.max, position));
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float distance;
			hitInfo = new RaycastHit();
			if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance)
			{
				return false;
			}
			hitInfo = new RaycastHit { collider = this, distance = distance, point = ray.GetPoint(distance) };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Bounds world = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					world.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				}
				return world;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				float d = radius * 2f * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public Vector2 offset { get; set; }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }

		public bool useGravity { get; set; } = true;

		public Vector3 velocity { get; set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }

		public Vector3 normal { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public class Collision2D
	{
		public Collider2D collider { get; set; }

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }

		public Vector3 point { get; set; }

		public Vector3 normal { get; set; }

		public float distance { get; set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.GetComponent<Rigidbody>() : null; }
		}
	}

	// Ray casts against the world bounds of enabled colliders on active objects.
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, 0f, maxDistance, layerMask);
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, radius, maxDistance, layerMask);
		}

		static RaycastHit[] Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				Bounds b = c.bounds;
				b.Expand(radius * 2f);
				float distance;
				if (b.IntersectRay(ray, out distance) && distance <= maxDistance)
				{
					// The normal is just the reversed ray direction here, not the surface normal
					// Unity reports.
					hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance), normal = -ray.direction });
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
