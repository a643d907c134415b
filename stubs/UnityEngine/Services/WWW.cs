// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): real HTTP through one shared HttpClient (file:// addresses
// and plain paths are read from disk). A WWW is done when the answer is in; `yield return www` waits for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		volatile bool _done;
		Texture2D _texture;

		public string url { get; }
		public bool isDone => _done;
		public float progress => _done ? 1f : 0f;
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public override bool keepWaiting => !_done;

		public WWW(string url) : this(url, null, null) { }

		// A body makes the request a POST, otherwise a GET.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Uri uri;
			if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				ReadFile(new Uri(url).LocalPath);
			else if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http"))
				Task.Run(() => Send(uri, postData, headers));
			else
				ReadFile(Uri.UnescapeDataString(url));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

		void ReadFile(string path)
		{
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + path : e.Message;
			}
			_done = true;
		}

		async Task Send(Uri uri, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> header in headers)
					{
						if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
							continue;
						if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(header.Key);
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
						else
							request.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					bytes = await response.Content.ReadAsByteArrayAsync();
					var received = new Dictionary<string, string>();
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var header in response.Headers.Concat(response.Content.Headers))
						received[header.Key] = string.Join(", ", header.Value);
					responseHeaders = received;
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
			_done = true;
		}

		public string text
		{
			get
			{
				if (!_done || bytes == null)
					return "";
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		// The downloaded image, or null when the data is not a PNG or JPG.
		public Texture2D texture
		{
			get
			{
				if (_texture == null && _done && bytes != null)
				{
					var t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
					if (t.LoadImage(bytes))
						_texture = t;
				}
				return _texture;
			}
		}

		public Texture2D textureNonReadable => texture;

		public AudioClip audioClip => _done && bytes != null ? new AudioClip { name = Path.GetFileNameWithoutExtension(url) } : null;

		public AssetBundle assetBundle => _done && bytes != null ? AssetBundle.LoadFromMemory(bytes) : null;

		public void Dispose()
		{
			bytes = null;
			_texture = null;
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		readonly List<(string name, byte[] data, string fileName, string mimeType)> _files = new List<(string, byte[], string, string)>();
		readonly string _boundary = Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
			_files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

		// URL-encoded fields, or multipart/form-data once binary data is added.
		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			{ "Content-Type", _files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + _boundary }
		};

		public byte[] data
		{
			get
			{
				if (_files.Count == 0)
					return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
				var body = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
				foreach (KeyValuePair<string, string> f in _fields)
					Write("--" + _boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in _files)
				{
					Write("--" + _boundary + "\r\nContent-Type: " + f.mimeType + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\n\r\n");
					body.Write(f.data, 0, f.data.Length);
					Write("\r\n");
				}
				Write("--" + _boundary + "--\r\n");
				return body.ToArray();
			}
		}
	}
}
