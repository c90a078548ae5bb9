// Stand-in for the Unity engine: Resources (the JSON prefab loader, TextAsset, Texture2D, Sprite, AudioClip) and
// the copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using BigGustave;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>Reads from Resources/ in the output folder; each asset is loaded once. A missing file gives null.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			if (!assets.TryGetValue(key, out Object asset))
			{
				asset = Read(Path.Combine(AppContext.BaseDirectory, "Resources", path), type, path);
				if (asset == null)
					return null;
				asset.name = Path.GetFileName(path);
				assets[key] = asset;
			}
			return asset;
		}

		/// <summary>Done at once; a coroutine yielding it resumes on the next frame.</summary>
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }

		/// <summary>
		/// Unloads nothing in this stub and returns an operation that is already done, unlike
		/// Unity, which frees the assets that nothing references any more.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Object Read(string file, Type type, string path)
		{
			if (type == typeof(GameObject))
				return File.Exists(file + ".prefab") ? Prefabs.Load(File.ReadAllText(file + ".prefab"), path) : null;
			if (type == typeof(TextAsset))
			{
				foreach (string ext in new[] { ".json", ".txt" })
					if (File.Exists(file + ext))
						return new TextAsset(File.ReadAllText(file + ext));
				return null;
			}
			if (type == typeof(Sprite))
			{
				Texture2D texture = Load<Texture2D>(path);
				return texture == null ? null : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
			if (type == typeof(Texture2D))
				return File.Exists(file + ".png") ? Texture2D.FromPng(File.ReadAllBytes(file + ".png")) : null;
			if (type == typeof(AudioClip))
				return File.Exists(file + ".wav") ? AudioClip.FromWav(File.ReadAllBytes(file + ".wav")) : null;
			return null;
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		public override string ToString() { return text; }
	}

	public enum TextureFormat { ARGB32 = 5 }

	public enum TextureWrapMode { Clamp }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>Pixels are kept row by row, bottom row first, as Unity gives them.</summary>
	public sealed class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		/// <summary>
		/// The format and mipChain arguments are ignored in this stub: every texture is held as
		/// Color32 pixels with no mipmaps, unlike Unity, which uses the given format and builds a
		/// mip chain when asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, pixels.Length); }
		/// <summary>
		/// Empty in this stub, because SetPixels32 already writes into the pixels that EncodeToPNG
		/// and GetPixels32 read; in Unity, Apply is what uploads changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			PngBuilder png = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[(height - 1 - y) * width + x];
					png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, y);
				}
			return png.Save();
		}

		internal static Texture2D FromPng(byte[] data)
		{
			Png png = Png.Open(data, (IChunkVisitor)null);
			Texture2D t = new Texture2D(png.Width, png.Height);
			for (int y = 0; y < png.Height; y++)
				for (int x = 0; x < png.Width; x++)
				{
					Pixel p = png.GetPixel(x, y);
					t.pixels[(png.Height - 1 - y) * png.Width + x] = new Color32(p.R, p.G, p.B, png.HasAlphaChannel ? p.A : (byte)255);
				}
			return t;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot argument is ignored and not stored in this stub, unlike Unity, where the
		/// sprite keeps it as its pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>Length from the WAV header: data size over bytes per second.</summary>
		internal static AudioClip FromWav(byte[] d)
		{
			int byteRate = 0, dataSize = 0;
			for (int i = 12; i + 8 <= d.Length; i += 8 + BitConverter.ToInt32(d, i + 4) + (BitConverter.ToInt32(d, i + 4) & 1))
			{
				string id = Encoding.ASCII.GetString(d, i, 4);
				if (id == "fmt ")
					byteRate = BitConverter.ToInt32(d, i + 16);
				else if (id == "data")
					dataSize = BitConverter.ToInt32(d, i + 4);
			}
			return new AudioClip { length = byteRate > 0 ? (float)dataSize / byteRate : 0f };
		}
	}

	/// <summary>The prefab format: {"name", "active", "position", "scale", "rotation", "components": [{"type", field:
	/// value...}], "children": [...]}. Object references are paths from the prefab's root ("" is the root).</summary>
	static class Prefabs
	{
		static Dictionary<string, Type> types;

		internal static GameObject Load(string json, string path)
		{
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(json, options))
			{
				var pending = new List<KeyValuePair<Component, JsonElement>>();
				GameObject root = Build(doc.RootElement, null, pending, path);
				foreach (var entry in pending)
					foreach (JsonProperty p in entry.Value.EnumerateObject())
						if (p.Name != "type")
							Set(entry.Key, p.Name, p.Value, root, path);
				return root;
			}
		}

		static Type ComponentType(string name)
		{
			if (types == null)
			{
				types = new Dictionary<string, Type>();
				foreach (Type t in typeof(Object).Assembly.GetTypes())
					if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
					{
						types[t.FullName] = t;
						if (!types.ContainsKey(t.Name))
							types[t.Name] = t;
					}
			}
			types.TryGetValue(name, out Type type);
			return type;
		}

		static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> pending, string path)
		{
			GameObject go = new GameObject(e.GetProperty("name").GetString(), true);
			if (e.TryGetProperty("active", out JsonElement v))
				go.active = v.GetBoolean();
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					string name = c.GetProperty("type").GetString();
					Type type = ComponentType(name);
					if (type == null)
					{
						Debug.LogWarning("Prefab " + path + ": no component type " + name);
						continue;
					}
					if (type == typeof(RectTransform) && !(go.transform is RectTransform))
						go.components[0] = new RectTransform { go = go };
					Component comp = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
					pending.Add(new KeyValuePair<Component, JsonElement>(comp, c));
				}
			Transform tf = go.transform;
			if (parent != null)
			{
				tf.parentTransform = parent;
				parent.children.Add(tf);
			}
			if (e.TryGetProperty("position", out v))
				tf.localPosition = (Vector3)Convert(v, typeof(Vector3), go, path);
			if (e.TryGetProperty("scale", out v))
				tf.localScale = (Vector3)Convert(v, typeof(Vector3), go, path);
			if (e.TryGetProperty("rotation", out v))
				tf.localEulerAngles = (Vector3)Convert(v, typeof(Vector3), go, path);
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray())
					Build(child, tf, pending, path);
			return go;
		}

		/// <summary>Sets the public field or property, or the [SerializeField] field, of that name.</summary>
		static void Set(Component c, string key, JsonElement value, GameObject root, string path)
		{
			for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(key, Engine.AnyInstance | BindingFlags.DeclaredOnly);
				if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
				{
					f.SetValue(c, Convert(value, f.FieldType, root, path));
					return;
				}
				PropertyInfo p = t.GetProperty(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite)
				{
					p.SetValue(c, Convert(value, p.PropertyType, root, path));
					return;
				}
			}
			Debug.LogWarning("Prefab " + path + ": " + c.GetType().Name + " has no field " + key);
		}

		static GameObject Find(GameObject root, string objectPath, string path)
		{
			Transform tf = root.transform;
			if (objectPath != "")
				foreach (string part in objectPath.Split('/'))
				{
					tf = tf.children.FirstOrDefault(child => child.gameObject.name == part);
					if (tf == null)
					{
						Debug.LogWarning("Prefab " + path + ": no object " + objectPath);
						return null;
					}
				}
			return tf.gameObject;
		}

		static float[] Floats(JsonElement v)
		{
			return v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
		}

		static object Convert(JsonElement v, Type t, GameObject root, string path)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum)
				return Enum.Parse(t, v.GetString());
			if (t.IsPrimitive)
				return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t == typeof(Vector2) || t == typeof(Vector3))
			{
				float[] f = Floats(v);
				Vector3 vec = new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
				return t == typeof(Vector2) ? (object)(Vector2)vec : vec;
			}
			if (t == typeof(Color))
			{
				string hex = v.GetString().TrimStart('#');
				Func<int, float> channel = i => i < hex.Length ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
				return new Color(channel(0), channel(2), channel(4), channel(6));
			}
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				object[] items = v.EnumerateArray().Select(x => Convert(x, et, root, path)).ToArray();
				Array array = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++)
					array.SetValue(items[i], i);
				return array;
			}
			if (typeof(UnityEventBase).IsAssignableFrom(t))
			{
				// "PATH#Method": the first component on PATH's object with a public method of that name.
				UnityEventBase ev = (UnityEventBase)Activator.CreateInstance(t);
				foreach (JsonElement x in v.EnumerateArray())
				{
					string s = x.GetString();
					int hash = s.LastIndexOf('#');
					string method = s.Substring(hash + 1);
					GameObject go = Find(root, s.Substring(0, hash), path);
					Component target = go == null ? null : go.components.FirstOrDefault(c => c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public) != null);
					if (target == null)
						Debug.LogWarning("Prefab " + path + ": no method " + s);
					else
						ev.AddPersistentListener(target, method);
				}
				return ev;
			}
			if (t == typeof(GameObject))
				return Find(root, v.GetString(), path);
			if (typeof(Component).IsAssignableFrom(t))
			{
				GameObject go = Find(root, v.GetString(), path);
				return go == null ? null : go.GetComponent(t);
			}
			Debug.LogWarning("Prefab " + path + ": cannot read a " + t.Name);
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}
	}

	/// <summary>Instantiate: a new hierarchy of fresh components (field initialisers run), then the serialized state
	/// copied: engine state, and public or [SerializeField] fields of serializable types. References into the copied
	/// hierarchy point at the copies; events, delegates and private state are not copied.</summary>
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original)
		{
			if (original is Component oc)
			{
				GameObject g = (GameObject)Clone(oc.gameObject);
				return g.components[oc.gameObject.components.IndexOf(oc)];
			}
			GameObject src = (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Build(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component c)
					foreach (FieldInfo f in Fields(c.GetType()))
						f.SetValue(pair.Value, Copy(f.GetValue(c), map) ?? Empty(f.FieldType));
			if (copy.activeInHierarchy)
				Engine.Activate(copy);
			return copy;
		}

		/// <summary>As Unity's serializer leaves them: serialized strings, arrays, lists and events are never null.</summary>
		internal static void InitSerialized(Component c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
				if (f.GetValue(c) == null)
					f.SetValue(c, Empty(f.FieldType));
		}

		static object Empty(Type t)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (typeof(IList).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
				return Activator.CreateInstance(t);
			return null;
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false) { active = src.active };
			map[src] = go;
			go.components.Clear();
			foreach (Component c in src.components)
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				map[c] = n;
			}
			if (parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Transform child in src.transform.children)
				Build(child.gameObject, go.transform, map);
			return go;
		}

		static FieldInfo[] Fields(Type type)
		{
			if (!fields.TryGetValue(type, out FieldInfo[] list))
			{
				var found = new List<FieldInfo>();
				for (Type t = type; t != typeof(Object); t = t.BaseType)
				{
					bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
					foreach (FieldInfo f in t.GetFields(Engine.AnyInstance | BindingFlags.DeclaredOnly))
						if ((f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly)) == 0 && (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))))
							found.Add(f);
				}
				fields[type] = list = found.ToArray();
			}
			return list;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray)
				t = t.GetArrayRank() == 1 ? t.GetElementType() : typeof(object);
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				t = t.GetGenericArguments()[0];
			// User-defined [Serializable] classes and structs outside UnityEngine count as not
			// serializable here, so Instantiate leaves such fields as their initialisers set them,
			// unlike Unity, which copies them.
			return t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)
				|| typeof(UnityEventBase).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine");
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
				return o != null && map.TryGetValue(o, out Object mapped) ? mapped : value;
			if (value is UnityEventBase ev)
				return ev.Clone(map);
			if (value is Array array)
			{
				Array a = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++)
						a.SetValue(Copy(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList list)
			{
				IList l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					l.Add(Copy(item, map));
				return l;
			}
			return value;
		}
	}
}
