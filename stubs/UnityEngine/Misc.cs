// Stand-in for the Unity engine: textures, materials, renderers, audio, animation, camera and the web requests, as state with no device.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public int width = 64, height = 64;
		public Texture() { }
		public Texture(string name) { this.name = name; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Unity copies pixels from the active render target here and uploads them in Apply; both
		/// bodies are empty in this stub, so the texture's contents never change.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		/// <summary>A valid PNG of this size, all black.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[width * 3 + 1];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			BigEndian(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xffffffff;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ crc >> 1 : crc >> 1;
			}
			BigEndian(len, 0, crc ^ 0xffffffff);
			s.Write(len, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Unity returns null for a shader name it cannot find; this stub always returns a new
		/// shader with that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 textureOffset;
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		/// <summary>
		/// Unity copies every property of the source material; this stub copies the name, shader,
		/// colour and main texture, so textureOffset starts at zero.
		/// </summary>
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
		}
		public Material(string name) { this.name = name; }
		public void SetTextureOffset(string property, Vector2 offset) { textureOffset = offset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool instanced;
		/// <summary>
		/// Unity's isVisible is true only while some camera renders the object; this stub only
		/// checks that the renderer is enabled and its object is active.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		/// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
				instanced = true;
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instanced = false;
			}
		}

		internal override void OnCloned() { instanced = false; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth, endWidth;
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class ParticleSystem : Component
	{
		public int plays;
		public void Play() { plays++; }
	}

	public class AudioClip : Object
	{
		public float length = 1;
		public AudioClip() { }
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		float until = -1;

		/// <summary>The clips PlayOneShot was given, in order.</summary>
		public List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying { get { return clip != null && Time.time < until; } }
		public void Play() { if (clip != null) until = Time.time + clip.length; }
		public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
	}

	public class AnimationState
	{
		public float speed = 1;
		public float length = 0.5f;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;
		float until;

		/// <summary>
		/// Unity gives null for a name that has no clip; this stub makes and keeps a new state for
		/// any name, so Play also always returns true.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public bool Play(string name)
		{
			AnimationState s = this[name];
			playing = name;
			until = Time.time + (s.speed > 0 ? s.length / s.speed : s.length);
			return true;
		}
		public void CrossFade(string name) { if (playing != name || !IsPlaying(name)) Play(name); }
		public bool IsPlaying(string name) { return playing == name && Time.time < until; }
		internal override void OnCloned() { states = new Dictionary<string, AnimationState>(states); }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public bool orthographic = true;
		public Color backgroundColor;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.Live())
					if (g.tag == "MainCamera" && g.activeInHierarchy) {
						Camera c = g.GetComponent(typeof(Camera)) as Camera;
						if (c != null) return c;
					}
				return null;
			}
		}

		public int renders;
		public void Render() { renders++; }

		/// <summary>Orthographic: x and y from the screen, z as the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize * 2 / Screen.height;
			return transform.position + transform.right * ((p.x - Screen.width / 2f) * unit) + transform.up * ((p.y - Screen.height / 2f) * unit) + transform.forward * p.z;
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward); }
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public void AddBinaryData(string name, byte[] data, string fileName, string mimeType) { files.Add(Tuple.Create(name, data, fileName, mimeType)); }
	}

	/// <summary>A real HTTP request, made when the object is created: GET, or POST with the form (url-encoded, or multipart with binary data).</summary>
	public class WWW : YieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		public string text = "";
		public byte[] bytes = new byte[0];
		public string error;
		public bool isDone = true;

		public WWW(string url) : this(url, null) { }

		public string url;

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			// Unity's WWW returns at once and finishes in the background; this stub blocks the
			// caller until the response arrives or the 20-second timeout ends, so isDone is
			// already true.
			try {
				HttpResponseMessage response;
				if (form == null) response = client.GetAsync(url).Result;
				else if (form.files.Count == 0) response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				else {
					MultipartFormDataContent content = new MultipartFormDataContent();
					foreach (KeyValuePair<string, string> f in form.fields) content.Add(new StringContent(f.Value), f.Key);
					foreach (Tuple<string, byte[], string, string> f in form.files) {
						ByteArrayContent part = new ByteArrayContent(f.Item2);
						part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4);
						content.Add(part, f.Item1, f.Item3);
					}
					response = client.PostAsync(url, content).Result;
				}
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				text = Encoding.UTF8.GetString(bytes);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.name = url.Substring(url.LastIndexOf('/') + 1);
				// Unity decodes the downloaded image; this stub only reads width and height from a
				// PNG header, and any other data gives a blank 8 by 8 texture.
				if (bytes.Length >= 24 && bytes[0] == 137 && bytes[1] == 80) {
					t.width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
					t.height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
				}
				return t;
			}
		}
	}
}
