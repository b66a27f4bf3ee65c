// Stand-in for UnityEngine's assets and web access: PlayerPrefs, Resources, TextAsset, Texture2D, Sprite, Material, WWW, WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> cache;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
		static Dictionary<string, string> Data
		{
			get
			{
				if (cache != null) return cache;
				cache = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						int i = line.IndexOf('\t');
						if (i > 0) cache[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
					}
				return cache;
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) { c = s[++i]; c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c; }
				b.Append(c);
			}
			return b.ToString();
		}
		static void Write()
		{
			var tmp = FilePath + ".tmp";
			File.WriteAllLines(tmp, Data.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
			File.Move(tmp, FilePath, true);
		}
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>
		/// Each SetString writes the whole file straight away through a temporary file, whereas
		/// Unity keeps changes in memory until PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { Data[key] = value ?? ""; Write(); }
		public static void DeleteKey(string key) { if (Data.Remove(key)) Write(); }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			if (Engine.prefabs.TryGetValue(path, out var prefab)) return prefab;
			var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			var name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir).Where(f => Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name)
				.OrderBy(f => Path.GetFileName(f) == name ? 0 : 1).ThenBy(f => f).FirstOrDefault();
			// Any matching file comes back as a TextAsset of raw bytes, while Unity returns the
			// asset type for the file, such as a Texture2D for an image.
			return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		internal TextAsset(byte[] data) { bytes = data; }
		public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		byte[] png;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		static int Get(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
		static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		public bool LoadImage(byte[] data)
		{
			// Only a PNG signature is accepted and the size is read from its header without
			// decoding pixels, while Unity's LoadImage also takes JPG and decodes it.
			if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			png = (byte[])data.Clone();
			width = Get(data, 16);
			height = Get(data, 20);
			return true;
		}
		/// <summary>
		/// Gives back the bytes last loaded, or else a fully transparent image of the current size,
		/// rather than encoding pixel contents as Unity does.
		/// </summary>
		public byte[] EncodeToPNG() => (byte[])(png ??= Blank()).Clone();
		byte[] Blank()
		{
			var z = new MemoryStream();
			using (var c = new ZLibStream(z, CompressionLevel.Fastest, true)) c.Write(new byte[(width * 4 + 1) * height]);
			var o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			Put(ihdr, 0, width);
			Put(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		static void Chunk(Stream o, string type, byte[] d)
		{
			var b = new byte[d.Length + 12];
			Put(b, 0, d.Length);
			Encoding.ASCII.GetBytes(type).CopyTo(b, 4);
			d.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < d.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			Put(b, d.Length + 8, (int)~crc);
			o.Write(b);
		}
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW : IDisposable
	{
		// One client for each http_proxy setting, taken as it is when a request starts.
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
		static HttpClient Client()
		{
			var p = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
			lock (clients)
			{
				if (clients.TryGetValue(p, out var c)) return c;
				var h = new HttpClientHandler { UseProxy = true };
				if (p.Length > 0) h.Proxy = new WebProxy(p.Contains("://") ? p : "http://" + p);
				return clients[p] = new HttpClient(h);
			}
		}
		readonly CancellationTokenSource cts = new CancellationTokenSource();
		volatile bool done;
		readonly string url;
		public bool isDone => done;
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public Texture2D texture
		{
			get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
		}
		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Task.Run(() => Fetch(form));
		}
		async Task Fetch(WWWForm form)
		{
			try
			{
				var client = Client();
				using var r = form == null ? await client.GetAsync(url, cts.Token) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cts.Token);
				bytes = await r.Content.ReadAsByteArrayAsync(cts.Token);
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
			done = true;
		}
		public void Dispose() => cts.Cancel();
	}
}
