// Stand-in for Unity's assets: Resources (host-registered prefabs, text files), TextAsset, ScriptableObject, textures, materials, meshes, audio clips and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> _builders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, TextAsset> _texts = new Dictionary<string, TextAsset>();
		static readonly string[] _textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt", "" };

		internal static string Folder { get; set; }

		static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		internal static void RegisterPrefab(string path, Func<GameObject> build)
		{
			path = Normalize(path);
			_builders[path] = build;
			_prefabs.Remove(path);
		}

		internal static bool IsTextFile(string path)
		{
			string extension = Path.GetExtension(path);
			return extension.Length > 0 && _textExtensions.Contains(extension.ToLowerInvariant());
		}

		internal static void RegisterAsset(string path, Object asset)
		{
			_assets[Normalize(path)] = asset;
		}

		// The template a registered prefab builder makes, built on first use.
		internal static GameObject Prefab(string path)
		{
			path = Normalize(path);
			GameObject prefab;
			if (_prefabs.TryGetValue(path, out prefab) && prefab != null)
			{
				return prefab;
			}
			Func<GameObject> build;
			if (!_builders.TryGetValue(path, out build))
			{
				return null;
			}
			prefab = Engine.BuildPrefab(build);
			if (prefab != null && string.IsNullOrEmpty(prefab.name))
			{
				prefab.name = Path.GetFileName(path);
			}
			_prefabs[path] = prefab;
			return prefab;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			Object asset;
			if (_assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset) && asset != null)
			{
				return asset;
			}
			GameObject prefab = Prefab(path);
			if (prefab != null)
			{
				if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
				{
					return prefab;
				}
				if (typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					return prefab.GetComponent(systemTypeInstance);
				}
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return LoadText(path);
			}
			return null;
		}

		static TextAsset LoadText(string path)
		{
			TextAsset text;
			if (_texts.TryGetValue(path, out text))
			{
				return text;
			}
			if (Folder == null)
			{
				return null;
			}
			foreach (string ext in _textExtensions)
			{
				string file = Path.Combine(Folder, path + ext);
				if (File.Exists(file))
				{
					text = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
					_texts[path] = text;
					return text;
				}
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string prefix = Normalize(path);
			prefix = prefix.Length == 0 ? "" : prefix + "/";
			IEnumerable<string> names = _builders.Keys.Concat(_assets.Keys).Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).Distinct();
			return names.Select(n => Load(n, typeof(T))).OfType<T>().ToArray();
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		/// <summary>
		/// The load is synchronous, so the request is done as soon as it is returned; in Unity it
		/// may still be running.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(Load(path, type));
		}

		/// <summary>
		/// Does nothing here.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { _isDone = true };
		}

		internal static void Reset()
		{
			_builders.Clear();
			_prefabs.Clear();
			_assets.Clear();
			_texts.Clear();
			Folder = null;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		readonly Object _asset;

		internal ResourceRequest(Object asset)
		{
			_asset = asset;
			_isDone = true;
		}

		public Object asset
		{
			get { return _asset; }
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this(new byte[0])
		{
		}

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? ""))
		{
		}

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(_bytes); }
		}

		public byte[] bytes
		{
			get { return _bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Cloner.NewInstance(type);
			so.name = "";
			return so;
		}
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }

		public FilterMode filterMode { get; set; }

		public TextureWrapMode wrapMode { get; set; }
	}

	// Holds its pixels in memory; nothing is drawn.
	public class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			_pixels = new Color[Math.Max(0, width * height)];
		}

		public TextureFormat format { get; private set; }

		public static Texture2D whiteTexture
		{
			get
			{
				Texture2D t = new Texture2D(4, 4);
				t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
				return t;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
			{
				_pixels[y * width + x] = color;
			}
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates outside the texture give Color.clear here; Unity clamps or repeats them
			// by the wrap mode.
			return x >= 0 && y >= 0 && x < width && y < height ? _pixels[y * width + x] : Color.clear;
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
		}

		public Color[] GetPixels()
		{
			return (Color[])_pixels.Clone();
		}

		/// <summary>
		/// Both Apply overloads do nothing here, as no pixels are uploaded anywhere.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			_pixels = new Color[width * height];
			return true;
		}

		// Reads the size from PNG bytes; pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			// JPEG data gives false here, while Unity decodes JPG as well as PNG.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
			{
				return false;
			}
			Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
			return true;
		}

		/// <summary>
		/// Always empty here, where Unity returns the encoded image.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public Rect rect { get; private set; }

		public Vector2 pivot { get; private set; }

		public float pixelsPerUnit { get; private set; } = 100f;

		/// <summary>
		/// Centred on zero here whatever the pivot; in Unity the centre moves with the pivot.
		/// </summary>
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		// One shader a name, as Unity's are.
		public static Shader Find(string name)
		{
			lock (_shaders)
			{
				Shader shader;
				// Unlike Unity, which gives null for an unknown shader name, any name makes a
				// shader here.
				if (!_shaders.TryGetValue(name, out shader))
				{
					shader = _shaders[name] = new Shader { name = name };
				}
				return shader;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			name = source.name;
			foreach (KeyValuePair<string, object> p in source._properties)
			{
				_properties[p.Key] = p.Value;
			}
		}

		public Shader shader { get; set; }

		public Color color { get; set; } = Color.white;

		public Texture mainTexture { get; set; }

		public int renderQueue { get; set; }

		public void SetFloat(string name, float value)
		{
			_properties[name] = value;
		}

		public float GetFloat(string name)
		{
			object v;
			return _properties.TryGetValue(name, out v) && v is float ? (float)v : 0f;
		}

		public void SetColor(string name, Color value)
		{
			_properties[name] = value;
		}

		public Color GetColor(string name)
		{
			object v;
			return _properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.clear;
		}

		public void SetTexture(string name, Texture value)
		{
			_properties[name] = value;
		}

		public Texture GetTexture(string name)
		{
			object v;
			return _properties.TryGetValue(name, out v) ? v as Texture : null;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			_properties[name + "_ST_offset"] = value;
		}

		public Vector2 GetTextureOffset(string name)
		{
			object v;
			return _properties.TryGetValue(name + "_ST_offset", out v) ? (Vector2)v : Vector2.zero;
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			_properties[name + "_ST_scale"] = value;
		}

		public bool HasProperty(string name)
		{
			return _properties.ContainsKey(name);
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];

		public Vector2[] uv { get; set; } = new Vector2[0];

		public int[] triangles { get; set; } = new int[0];

		public Color[] colors { get; set; } = new Color[0];

		public Vector3[] normals { get; set; } = new Vector3[0];

		public Bounds bounds { get; set; }

		public int vertexCount
		{
			get { return vertices.Length; }
		}

		/// <summary>
		/// Colors and normals are kept here; Unity's Clear empties all vertex data.
		/// </summary>
		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}

		/// <summary>
		/// Does nothing here; normals stay as they were set.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		// Appends each instance's vertices (moved by its matrix), uvs and triangles.
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			// subMeshIndex is ignored and all of a mesh's triangles go into one list; colors and
			// normals are not carried over.
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
				{
					continue;
				}
				int offset = verts.Count;
				verts.AddRange(ci.mesh.vertices.Select(v => ci.transform.MultiplyPoint3x4(v)));
				uvs.AddRange(ci.mesh.uv.Length == ci.mesh.vertices.Length ? ci.mesh.uv : new Vector2[ci.mesh.vertices.Length]);
				tris.AddRange(ci.mesh.triangles.Select(i => i + offset));
			}
			vertices = verts.ToArray();
			uv = uvs.ToArray();
			triangles = tris.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }

		public int subMeshIndex { get; set; }

		public Matrix4x4 transform { get; set; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }

		public int samples { get; set; }

		public int frequency { get; set; } = 44100;
	}

	public class Font : Object
	{
	}

	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		readonly string _hex;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			_hex = u32_0.ToString("x8") + u32_1.ToString("x8") + u32_2.ToString("x8") + u32_3.ToString("x8");
		}

		Hash128(string hex)
		{
			_hex = hex;
		}

		public bool isValid
		{
			get { return !string.IsNullOrEmpty(_hex) && _hex.Any(c => c != '0'); }
		}

		public static Hash128 Parse(string hashString)
		{
			string hex = new string((hashString ?? "").ToLowerInvariant().Where(Uri.IsHexDigit).ToArray());
			return new Hash128(hex.Length >= 32 ? hex.Substring(0, 32) : hex.PadRight(32, '0'));
		}

		public bool Equals(Hash128 other) => ToString() == other.ToString();
		public override bool Equals(object obj) => obj is Hash128 && Equals((Hash128)obj);
		public override int GetHashCode() => ToString().GetHashCode();
		public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
		public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
		public override string ToString() => _hex ?? new string('0', 32);
	}

	// A bundle from downloaded bytes: a zip archive, one entry an asset (a text asset's bytes; "AssetBundleManifest" the manifest as JSON);
	// a prefab or other asset is the host-registered Resources asset of its path, else a blank placeholder. Bytes that are no zip hold any name.
	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
		readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		Dictionary<string, byte[]> _entries;

		internal byte[] Bytes { get; private set; }

		static Dictionary<string, byte[]> ReadEntries(byte[] bytes)
		{
			if (bytes.Length < 4 || bytes[0] != 'P' || bytes[1] != 'K')
			{
				return null;
			}
			Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(new MemoryStream(bytes), System.IO.Compression.ZipArchiveMode.Read))
			{
				foreach (System.IO.Compression.ZipArchiveEntry entry in zip.Entries)
				{
					using (Stream stream = entry.Open())
					using (MemoryStream data = new MemoryStream())
					{
						stream.CopyTo(data);
						entries[entry.FullName] = data.ToArray();
					}
				}
			}
			return entries;
		}

		// As Unity, a name matches an entry's path or file name, with or without its extension, in any case.
		string EntryName(string name)
		{
			if (_entries == null)
			{
				return name;
			}
			foreach (string entry in _entries.Keys)
			{
				if (string.Equals(entry, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(entry), name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.ChangeExtension(entry, null), name, StringComparison.OrdinalIgnoreCase))
				{
					return entry;
				}
			}
			return null;
		}

		public Object mainAsset
		{
			get { return null; }
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			return LoadFromMemory(binary);
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle { Bytes = binary ?? new byte[0] };
			bundle._entries = ReadEntries(bundle.Bytes);
			_loaded.Add(bundle);
			return bundle;
		}

		public static AssetBundle LoadFromFile(string path)
		{
			return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
		}

		public bool Contains(string name)
		{
			return EntryName(name) != null;
		}

		public string[] GetAllAssetNames()
		{
			return _entries != null ? _entries.Keys.Select(n => n.ToLowerInvariant()).ToArray() : _cache.Keys.ToArray();
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			string key = name + "|" + type.FullName;
			Object asset;
			if (_cache.TryGetValue(key, out asset))
			{
				return asset;
			}
			string entry = EntryName(name);
			if (entry == null)
			{
				return null;
			}
			if (_entries != null && type.IsAssignableFrom(typeof(TextAsset)) && (type == typeof(TextAsset) || Resources.IsTextFile(entry)))
			{
				asset = new TextAsset(_entries[entry]) { name = Path.GetFileNameWithoutExtension(entry) };
			}
			else if (_entries != null && type == typeof(AssetBundleManifest))
			{
				asset = new AssetBundleManifest(_entries[entry]) { name = entry };
			}
			else
			{
				asset = Resources.Load(Path.ChangeExtension(entry, null), type) ?? Placeholder(entry, type);
			}
			_cache[key] = asset;
			return asset;
		}

		static Object Placeholder(string name, Type type)
		{
			Object asset;
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				asset = Engine.BuildPrefab(() => new GameObject(Path.GetFileNameWithoutExtension(name)));
			}
			else if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				asset = new Texture2D(4, 4);
			}
			else if (type == typeof(Sprite))
			{
				asset = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
			}
			else if (type == typeof(Material))
			{
				asset = new Material(Shader.Find("Standard"));
			}
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type))
			{
				asset = (Object)Cloner.NewInstance(type);
			}
			else
			{
				return null;
			}
			asset.name = Path.GetFileNameWithoutExtension(name);
			return asset;
		}

		/// <summary>
		/// Each overload loads synchronously and returns a request that is already done.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return new AssetBundleRequest(LoadAsset(name));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return new AssetBundleRequest(LoadAsset<T>(name));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest(LoadAsset(name, type));
		}

		/// <summary>
		/// unloadAllLoadedObjects is ignored: assets already loaded stay usable, where Unity
		/// destroys them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			_loaded.Remove(this);
			_cache.Clear();
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset)
		{
			this.asset = asset;
			_isDone = true;
		}

		public Object asset { get; private set; }
	}

	// The bundles, their hashes and dependencies, read from JSON: { "bundles": { "<name>": { "hash": "<hex>", "dependencies": [ "<name>", ... ] } } }.
	public class AssetBundleManifest : Object
	{
		class BundleInfo
		{
			public string hash { get; set; }
			public string[] dependencies { get; set; }
		}

		class ManifestFile
		{
			public Dictionary<string, BundleInfo> bundles { get; set; }
		}

		readonly Dictionary<string, BundleInfo> _bundles = new Dictionary<string, BundleInfo>();

		public AssetBundleManifest()
		{
		}

		internal AssetBundleManifest(byte[] json)
		{
			ManifestFile file = System.Text.Json.JsonSerializer.Deserialize<ManifestFile>(json);
			_bundles = file != null && file.bundles != null ? file.bundles : _bundles;
		}

		public string[] GetAllAssetBundles()
		{
			return _bundles.Keys.ToArray();
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> all = new List<string>();
			Queue<string> next = new Queue<string>(GetDirectDependencies(assetBundleName));
			while (next.Count > 0)
			{
				string name = next.Dequeue();
				if (name != assetBundleName && !all.Contains(name))
				{
					all.Add(name);
					foreach (string dependency in GetDirectDependencies(name))
					{
						next.Enqueue(dependency);
					}
				}
			}
			return all.ToArray();
		}

		public string[] GetDirectDependencies(string assetBundleName)
		{
			BundleInfo info;
			return assetBundleName != null && _bundles.TryGetValue(assetBundleName, out info) && info.dependencies != null ? info.dependencies : new string[0];
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			BundleInfo info;
			return assetBundleName != null && _bundles.TryGetValue(assetBundleName, out info) ? Hash128.Parse(info.hash) : new Hash128();
		}
	}
}
