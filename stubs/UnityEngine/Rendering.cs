// Stand-in for Unity's camera, physics raycasts, colliders, renderers and art assets (nothing is drawn; values are kept).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f, m_FieldOfView = 60f;

		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

		float HalfHeight(float depth) => m_Orthographic ? m_OrthographicSize : depth * Mathf.Sin(m_FieldOfView * Mathf.Deg2Rad / 2f) / Mathf.Cos(m_FieldOfView * Mathf.Deg2Rad / 2f);

		public Ray ScreenPointToRay(Vector3 p)
		{
			float nx = (p.x / Screen.width - 0.5f) * 2f, ny = (p.y / Screen.height - 0.5f) * 2f, aspect = (float)Screen.width / Screen.height;
			Transform t = transform;
			if (m_Orthographic)
				return new Ray(t.position + t.right * (nx * m_OrthographicSize * aspect) + t.up * (ny * m_OrthographicSize), t.forward);
			float h = HalfHeight(1f);
			return new Ray(t.position, t.forward + t.right * (nx * h * aspect) + t.up * (ny * h));
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 local = transform.InverseTransformPoint(world);
			Vector3 s = transform.lossyScale;
			local = new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
			float aspect = (float)Screen.width / Screen.height, half = HalfHeight(m_Orthographic ? 1f : local.z);
			float nx = local.x / (half * aspect), ny = local.y / half;
			return new Vector3((nx / 2f + 0.5f) * Screen.width, (ny / 2f + 0.5f) * Screen.height, local.z);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Intersect(ray, out float d) && d <= best) { best = d; found = true; hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) }; }
			}
			return found;
		}
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		internal virtual Vector3 LocalCenter => Vector3.zero;
		internal virtual Vector3 LocalSize => Vector3.one;

		// Ray against the collider's box in its local space.
		internal bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = LocalCenter - LocalSize / 2f, max = LocalCenter + LocalSize / 2f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmax < Math.Max(tmin, 0f)) return false;
			// A ray starting inside the box hits at distance 0 in this stub, while Unity's
			// raycasts do not detect a collider that contains the ray origin.
			float tl = Math.Max(tmin, 0f);
			distance = Vector3.Distance(ray.origin, t.TransformPoint(o + d * tl));
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center, m_Size = Vector3.one;
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Vector3 LocalCenter => m_Center;
		internal override Vector3 LocalSize => m_Size;
	}

	/// <summary>Hit as its bounding box.</summary>
	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f, m_Height = 2f;
		[SerializeField] int m_Direction = 1;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		internal override Vector3 LocalCenter => m_Center;
		internal override Vector3 LocalSize
		{
			get { Vector3 s = Vector3.one * (m_Radius * 2f); s[m_Direction] = Math.Max(m_Height, m_Radius * 2f); return s; }
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// An unknown name still yields a new Shader here, whereas Unity returns null when no such
		/// shader exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) => name.GetHashCode();
	}

	public class Texture : Object { public int width { get; set; } public int height { get; set; } }
	public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
	public class Font : Object { }

	public class Sprite : Object
	{
		[SerializeField] Texture2D m_Texture;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { m_Texture = texture, name = texture?.name ?? "" };
	}

	public class Material : Object
	{
		[SerializeField] Shader m_Shader;
		[SerializeField] Color m_Color = Color.white;
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		public Material(Shader shader) { m_Shader = shader; name = shader?.name ?? ""; }
		/// <summary>
		/// Values set with SetFloat are not copied, unlike Unity, where the new material copies
		/// every property of the source.
		/// </summary>
		public Material(Material source) { m_Shader = source.m_Shader; m_Color = source.m_Color; name = source.name; }
		Material() { }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public void SetFloat(string n, float v) { m_floats[n] = v; }
		/// <summary>
		/// Ids are stored under their decimal text, so the same property set by id and by name
		/// lands in two entries, while in Unity both set one property.
		/// </summary>
		public void SetFloat(int id, float v) { m_floats[id.ToString()] = v; }
	}

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		public void SetColor(string n, Color c) { m_values[n] = c; }
		public Color GetColor(string n) => m_values.TryGetValue(n, out object c) && c is Color color ? color : Color.white;
		public void Clear() { m_values.Clear(); }
		internal void CopyFrom(MaterialPropertyBlock other) { m_values.Clear(); foreach (var p in other.m_values) m_values[p.Key] = p.Value; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		MaterialPropertyBlock m_block;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
		public Material material
		{
			// The stored material itself is returned, whereas Unity's renderer.material clones the
			// shared material on first access for this renderer alone.
			get { if (m_Material == null) m_Material = new Material((Shader)null); return m_Material; }
			set { m_Material = value; }
		}
		public void SetPropertyBlock(MaterialPropertyBlock block) { m_block = new MaterialPropertyBlock(); m_block.CopyFrom(block); }
		public void GetPropertyBlock(MaterialPropertyBlock block) { if (m_block != null) block.CopyFrom(m_block); else block.Clear(); }
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { }

	public class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Color m_Color = Color.white;
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
