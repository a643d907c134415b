#define FY_LOGGING
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Teldelix.Combustion;
using Teldelix.Combustion.Cache;
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.CommandLine;
using Teldelix.Combustion.Extensions;
using Teldelix.Combustion.Input;
using Teldelix.Combustion.Logging;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.Net;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using AssetBundleRequest = Teldelix.Combustion.AssetBundleRequest;

namespace Dalvatia.Tests
{
	/// <summary>An HTTP server on 127.0.0.1 (a free port) answering each request with what the handler returns.</summary>
	sealed class TestServer : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly Func<HttpListenerRequest, byte[], (int status, string type, byte[] body)> _handle;
		public readonly string Url;

		public TestServer(Func<HttpListenerRequest, byte[], (int, string, byte[])> handle)
		{
			_handle = handle;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			_listener.Prefixes.Add(Url);
			_listener.Start();
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				var body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);
				var (status, type, data) = _handle(context.Request, body.ToArray());
				(context.Response.StatusCode, context.Response.ContentType) = (status, type);
				context.Response.AddHeader("X-Served", "yes");
				context.Response.Close(data, false);
			}
		}

		public void Dispose() => _listener.Close();
	}

	public class FrameworkCallsTests
	{
		public FrameworkCallsTests() => Engine.Fresh();

		static byte[] Png(Color first)
		{
			var texture = new Texture2D(2, 1, TextureFormat.RGBA32, false);
			texture.SetPixels(new[] { first, Color.blue });
			return texture.EncodeToPNG();
		}

		static byte[] Text(string s) => Encoding.UTF8.GetBytes(s);

		static byte[] Zip(params string[] nameAndText)
		{
			var data = new MemoryStream();
			using (var zip = new ZipArchive(data, ZipArchiveMode.Create, true))
				for (int i = 0; i < nameAndText.Length; i += 2)
					using (var writer = new StreamWriter(zip.CreateEntry(nameAndText[i]).Open()))
						writer.Write(nameAndText[i + 1]);
			return data.ToArray();
		}

		[Fact]
		public void AssetManagerDownloadsOverHttpAndTypesAssetsByExtension()
		{
			using var server = new TestServer((request, body) => request.Url.AbsolutePath switch
			{
				"/a.txt" => (200, "text/plain", Text("hello")),
				"/b.png" => (200, "image/png", Png(Color.red)),
				"/c.bytes" => (200, "application/octet-stream", new byte[] { 1, 2, 3 }),
				"/d.mp4" => (200, "video/mp4", new byte[] { 0 }),
				_ => (404, "text/plain", new byte[0]),
			});
			AssetManager assets = AppController.Instance.RegisterManager<AssetManager>();
			Uri At(string path) => new Uri(server.Url + path);
			Asset[] got = null;
			float progress = 0f;
			assets.DownloadAssets(new[] { At("a.txt?lang=de"), At("b.png"), At("c.bytes"), At("d.mp4"), At("gone.txt"), At("a.txt?lang=de") }, a => got = a, p => progress = p);
			Engine.Wait(() => got != null);
			Assert.Equal(1f, progress);
			Assert.Equal(new[] { "a.txt?lang=de", "b.png", "c.bytes" }, got.Select(a => a.Path.Substring(server.Url.Length)));
			Assert.Equal(new object[] { "hello", Color.red, new byte[] { 1, 2, 3 } }, new[] { got[0].Data, got[1].CastTo<Texture2D>().GetPixels()[0], got[2].Data });
			Assert.True(assets.GetAssetGroup("master").Contains(At("a.txt?lang=de").AbsoluteUri));
			Assert.Equal(AssetType.Texture, KnownExtensionTypes.ToArray().Single(k => k.Extension == ".png").Type);
			Assert.Throws<NullReferenceException>(() => assets.DownloadAssets(new[] { new Uri("a.txt", UriKind.Relative) }, a => { }));
		}

		[Fact]
		public void AssetManagerLoadsStreamingAssets()
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "docs"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "docs", "read me.txt"), "streamed");
			File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "pic.png"), Png(Color.green));
			AssetManager assets = AppController.Instance.RegisterManager<AssetManager>();
			AssetGroup group = assets.GetAssetGroup("Streamed");
			Asset[] got = null;
			assets.LoadStreamingAssets(new[] { "docs/read me.txt", "pic.png", "none.txt" }, group, a => got = a);
			Engine.Wait(() => got != null);
			Assert.Equal(2, got.Length);
			Assert.Equal(("streamed", Color.green), (group.GetAsset("docs/read me.txt").Data, got[1].CastTo<Texture2D>().GetPixels()[0]));
			Assert.Throws<ArgumentNullException>(() => assets.LoadStreamingAssets(new string[0], a => { }));
		}

		[Fact]
		public void AssetManagerLoadsAssetsFromDisk()
		{
			string dir = Path.Combine(Path.GetTempPath(), "dalvatia calls " + Environment.ProcessId);
			Directory.CreateDirectory(dir);
			string json = Path.Combine(dir, "level.json"), blob = Path.Combine(dir, "save.bin");
			File.WriteAllText(json, "{\"level\": 3}");
			File.WriteAllBytes(blob, new byte[] { 9, 8 });
			AssetManager assets = AppController.Instance.RegisterManager<AssetManager>();
			Asset[] got = null;
			assets.LoadAssetsFromDisk(new[] { json, blob, Path.Combine(dir, "missing.txt") }, a => got = a);
			Engine.Wait(() => got != null);
			Assert.Equal(new object[] { "{\"level\": 3}", new byte[] { 9, 8 } }, got.Select(a => a.Data));
			Assert.Throws<NullReferenceException>(() => assets.LoadAssetsFromDisk(new[] { json, "" }, a => { }));
		}

		[Fact]
		public void AssetManagerDownloadsAssetBundlesAndLoadsTheirAssets()
		{
			byte[] pack = Zip("Coin.json", "{ \"children\": [ { \"name\": \"Face\" } ] }", "note.json", "{ \"$type\": \"TextAsset\", \"text\": \"hello\" }");
			byte[] scenes = Zip("Levels/Arena.unity", "");
			using var server = new TestServer((request, body) => (200, "application/octet-stream", request.Url.AbsolutePath == "/scenes.bundle" ? scenes : pack));
			AssetManager assets = AppController.Instance.RegisterManager<AssetManager>();
			Asset[] got = null;
			assets.DownloadAssetBundles(new[]
			{
				new AssetBundleRequest(new Uri(server.Url + "pack.bundle"), 1, false),
				new AssetBundleRequest(new Uri(server.Url + "pack.bundle?copy"), 0, true),
				new AssetBundleRequest(new Uri(server.Url + "scenes.bundle"), 2, false),
			}, a => got = a);
			Engine.Wait(() => got != null);
			BundleAsset bundle = (BundleAsset)got[0], copy = (BundleAsset)got[1], sceneBundle = (BundleAsset)got[2];
			Assert.Equal(new[] { "coin.json", "note.json" }, bundle.Names.OrderBy(n => n));
			Assert.True(sceneBundle.IsScenesBundle && sceneBundle.Names.Single() == "Levels/Arena.unity");
			Assert.Throws<InvalidOperationException>(() => sceneBundle.LoadAsset("Arena", a => { }));
			Asset coin = null, again = null;
			Asset[] texts = null, all = null;
			bool missed = false;
			BundleAsset.LoadAssetCompleteHandler onCoin = a => coin = a;
			BundleAsset.LoadAssetListCompleteHandler onTexts = a => texts = a, onAll = a => all = a;
			Assert.False(bundle.LoadAsset("absent", a => missed = a == null));
			Assert.True(bundle.LoadAsset("Coin", onCoin) && bundle.LoadAsset("Coin", onCoin) && bundle.LoadAllAssets<TextAsset>(onTexts) && copy.LoadAllAssets(onAll));
			Engine.Wait(() => coin != null && texts != null && all != null);
			Assert.True(missed);
			Assert.Equal(("Face", "hello", 2), (coin.CastTo<GameObject>().transform.GetChild(0).name, texts.Single().CastTo<TextAsset>().text, all.Length));
			bundle.LoadAsset("Coin", a => again = a);
			Assert.Same(coin, again);
			all = null;
			bundle.LoadAllAssets(onAll);
			Engine.Wait(() => all != null);
			Assert.Same(coin, all.Single(a => a.Path == "Coin"));
			var invalid = Assert.Throws<NullReferenceException>(() => assets.DownloadAssetBundles(new[] { new AssetBundleRequest(new Uri("x.bundle", UriKind.Relative), 1, false) }, a => { }));
			Assert.Contains("Url=x.bundle, Version=1", invalid.Message);
			Assert.Throws<NullReferenceException>(() => assets.DownloadAssetBundles(new[] { default(AssetBundleRequest) }, a => { }));
		}

		[Fact]
		public void CacheManagerKeepsTextBytesAndImagesEvictsAndReadsItsIndexAfterARestart()
		{
			string folder = Path.Combine(Application.persistentDataPath, "cache");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			AppController app = AppController.Instance;
			CacheManager cache = app.RegisterManager<CacheManager>();
			Assert.False(cache.Contains("text"));
			Engine.Frames();
			Assert.True(cache.IsReady);
			var image = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			image.SetPixel(1, 1, Color.red);
			cache.Add("text", "hello");
			cache.Add("bytes", new byte[] { 1, 2, 3 });
			cache.Add("image", image, true);
			Assert.Contains("image", File.ReadAllText(Path.Combine(folder, "cachefile")));
			var got = new Dictionary<string, object>();
			CacheManager.GetCallback keep = (id, data) => got[id] = data;
			foreach (string id in new[] { "text", "bytes", "image", "none" })
				cache.Get(id, keep);
			Assert.Equal(new object[] { "hello", new byte[] { 1, 2, 3 }, Color.red, null }, new[] { got["text"], got["bytes"], ((Texture2D)got["image"]).GetPixels()[3], got["none"] });
			cache.Remove("bytes");
			Assert.False(cache.Contains("bytes"));
			Assert.True(app.RemoveManager<CacheManager>());
			cache = app.RegisterManager<CacheManager>();
			Engine.Frames();
			Assert.True(cache.Contains("text") && cache.Contains("image") && !cache.Contains("bytes"));
			got.Clear();
			// A read that fails (the files held by another) answers null, and the next Get reads again.
			var held = Directory.GetFiles(folder).Where(f => Path.GetFileName(f) != "cachefile").Select(f => new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.None)).ToList();
			cache.Get("text", keep);
			held.ForEach(f => f.Dispose());
			Assert.Null(got["text"]);
			cache.Get("text", keep);
			Assert.Equal("hello", got["text"]);
			cache.Clear();
			Assert.Equal(new[] { "cachefile" }, Directory.GetFiles(folder).Select(Path.GetFileName));
			cache.RequestedCacheSize = 10;
			cache.Add("first", new byte[6]);
			Thread.Sleep(5);
			cache.Add("second", new byte[6]);
			cache.Add("huge", new byte[11]);
			Assert.Equal((false, true, false), (cache.Contains("first"), cache.Contains("second"), cache.Contains("huge")));
			Assert.Equal((6UL, 2), (cache.SpaceUsed, Directory.GetFiles(folder).Length));
			app.RemoveManager<CacheManager>();
		}

		[Fact]
		public void RestServiceSendsMethodsQueriesHeadersAndEachContentType()
		{
			using var server = new TestServer((request, body) => request.Url.AbsolutePath switch
			{
				"/api/missing" => (404, "text/plain", new byte[0]),
				"/api/image" => (200, "image/png", body),
				_ => (200, "text/plain", Text($"{request.HttpMethod} {request.Headers["X-HTTP-Method-Override"]} {request.Url.PathAndQuery} " +
					$"{request.ContentType} {request.Headers["X-Token"]} {request.Headers["Accept"]}|{Encoding.UTF8.GetString(body)}")),
			});
			var service = new RESTService(new Uri(server.Url + "api/"));
			var answers = new ConcurrentDictionary<string, RESTResponse>();
			int completed = 0;
			service.CallCompleted += r => completed++;
			var picture = new Texture2D(2, 1, TextureFormat.RGBA32, false);
			picture.SetPixel(0, 0, Color.green);
			// A call is sent when made: its request is filled first.
			void Send(string label, string route, ContentType content, HttpMethod method, Action<RESTRequest> fill = null, AcceptType accept = AcceptType.DontCare)
			{
				RESTRequest request = RESTRequest.Create(route, content, accept, method);
				fill?.Invoke(request);
				service.Call(request, r => answers[label] = r);
			}
			Send("get", "items", ContentType.QueryString, HttpMethod.Get, r =>
			{
				r.SetQueryParameter("page", "2");
				r.SetQueryParameter("q", "red fox");
				r.SetHeader("X-Token", "abc");
			}, AcceptType.ApplicationJson);
			Send("post", "items", ContentType.FormUrlEncoded, HttpMethod.Post, r => { r.SetValueField("name", "Ann"); r.SetValueField("count", 3.0); r.SetValueField("price", 2.5); r.SetValueField("ok", true); });
			Send("put", "items/7", ContentType.ApplicationJson, HttpMethod.Put, r => { r.SetValueField("name", "Bo \"the\\one\""); r.SetValueField("vip", false); });
			Send("xml", "items/7", ContentType.ApplicationXml, HttpMethod.Post, r => r.SetValueField("xml", "<item/>"));
			Send("multipart", "upload", ContentType.MultipartFormData, HttpMethod.Post, r =>
			{
				r.SetValueField("title", "Trip");
				r.SetBinaryField("blob", new RequestBinaryData(Text("AB"), "application/octet-stream"));
				r.SetBinaryField("photo", new RequestImageData(picture));
			});
			Send("png", "image", ContentType.ImagePng, HttpMethod.Post, r => r.SetBinaryField("image", new RequestImageData(picture)), AcceptType.ImagePng);
			Send("delete", "items/7", ContentType.QueryString, HttpMethod.Delete);
			Send("inferred put", "photo", ContentType.ImageJpg, HttpMethod.Inferred, r => r.SetBinaryField("image", new RequestImageData(picture, RequestImageData.RequestImageDataType.JPEG, 90)));
			Send("inferred get", "items", ContentType.QueryString, HttpMethod.Inferred);
			Send("missing", "missing", ContentType.QueryString, HttpMethod.Get);
			Send("no xml", "items", ContentType.ApplicationXml, HttpMethod.Post);
			Send("no fields", "items", ContentType.FormUrlEncoded, HttpMethod.Post);
			Assert.StartsWith("Could not locate the 'xml' field", answers["no xml"].ErrorMessage);
			Assert.True(answers["no fields"].HasError);
			Engine.Wait(() => answers.Count == 12);
			Assert.Equal("GET GET /api/items?page=2&q=red%20fox  abc application/json|", answers["get"].Text);
			Assert.Equal("yes", answers["get"].Headers["X-Served"]);
			Assert.Equal("POST POST /api/items application/x-www-form-urlencoded  |name=Ann&count=3&price=2.5&ok=True", answers["post"].Text);
			string[] put = answers["put"].Text.Split('|', 2);
			using (var json = System.Text.Json.JsonDocument.Parse(put[1]))
				Assert.Equal(("POST PUT /api/items/7 application/json  ", "Bo \"the\\one\"", false), (put[0], json.RootElement.GetProperty("name").GetString(), json.RootElement.GetProperty("vip").GetBoolean()));
			Assert.Equal("POST POST /api/items/7 application/xml  |<item/>", answers["xml"].Text);
			string sent = answers["multipart"].Text;
			Assert.StartsWith("POST POST /api/upload multipart/form-data; boundary=", sent);
			Assert.Contains("name=\"title\"\r\n\r\nTrip\r\n", sent);
			Assert.Contains("Content-Type: application/octet-stream\r\nContent-Disposition: form-data; name=\"blob\"", sent);
			Assert.Contains("Content-Type: image/png\r\nContent-Disposition: form-data; name=\"photo\"; filename=\"Image.png\"", sent);
			Assert.Equal(Color.green, answers["png"].Texture.GetPixels()[0]);
			Assert.Equal("GET DELETE /api/items/7   |", answers["delete"].Text);
			Assert.StartsWith("POST PUT /api/photo image/jpeg  |", answers["inferred put"].Text);
			Assert.Equal("GET GET /api/items   |", answers["inferred get"].Text);
			Assert.Equal("404 Not Found", answers["missing"].ErrorMessage);
			Assert.Equal(12, completed);
		}

		[Fact]
		public void RestServiceLocalDispatchersServeFromResources()
		{
			var service = new RESTService(new Uri("http://unused.invalid/"), true);
			RESTResponse text = default, bytes = default, picture = default, missing = default;
			float progress = 0f;
			service.Call<LocalTextAssetDispatcher>(RESTRequest.Create("Calls/note", ContentType.QueryString), r => text = r, (q, p) => progress = p);
			service.Call<LocalBytesDispatcher>(RESTRequest.Create("Calls/note", ContentType.QueryString), r => bytes = r);
			service.Call<LocalTexture2DDispatcher>(RESTRequest.Create("Calls/pic", ContentType.QueryString), r => picture = r);
			service.Call<LocalTextAssetDispatcher>(RESTRequest.Create("Calls/none", ContentType.QueryString), r => missing = r);
			Assert.Equal(("local note", 1f, "local note", 4), (text.Text, progress, Encoding.UTF8.GetString(bytes.Bytes), picture.Texture.width));
			Assert.Equal("Could not load TextAsset from Resources path: Calls/none", missing.ErrorMessage);
		}

		// RFC 5849 percent-encoding: all but ALPHA, DIGIT, '-', '.', '_' and '~', as %XX of the UTF-8 bytes.
		static string Encode(string s) => string.Concat(Encoding.UTF8.GetBytes(s).Select(b =>
			char.IsAsciiLetterOrDigit((char)b) || "-._~".IndexOf((char)b) >= 0 ? ((char)b).ToString() : "%" + b.ToString("X2")));

		/// <summary>Checks the Authorization header as a server would: the signature base string of RFC 5849 section 3.4.1 (query and form
		/// parameters decoded as application/x-www-form-urlencoded), HMAC-SHA1.</summary>
		static void CheckSignature(string method, Uri url, string form, string authorization, string consumerSecret, string tokenSecret)
		{
			Assert.StartsWith("OAuth ", authorization);
			var oauth = Regex.Matches(authorization, "(\\w+)=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => Uri.UnescapeDataString(m.Groups[2].Value));
			var parameters = (url.Query.TrimStart('?') + "&" + form).Split('&', StringSplitOptions.RemoveEmptyEntries)
				.Select(p => p.Replace('+', ' ').Split('=')).Select(p => (Uri.UnescapeDataString(p[0]), Uri.UnescapeDataString(p[1])))
				.Concat(oauth.Where(p => p.Key != "oauth_signature").Select(p => (p.Key, p.Value)))
				.Select(p => (name: Encode(p.Item1), value: Encode(p.Item2)))
				.OrderBy(p => p.name, StringComparer.Ordinal).ThenBy(p => p.value, StringComparer.Ordinal);
			string baseString = method + "&" + Encode(url.GetLeftPart(UriPartial.Path)) + "&" + Encode(string.Join("&", parameters.Select(p => p.name + "=" + p.value)));
			using var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret) + "&" + Encode(tokenSecret ?? "")));
			Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))), oauth["oauth_signature"]);
			Assert.Equal("HMAC-SHA1", oauth["oauth_signature_method"]);
			Assert.Equal("1.0", oauth["oauth_version"]);
		}

		[Fact]
		public void RestRequestIsSignedWithOAuth10a()
		{
			var seen = new ConcurrentDictionary<string, (string method, Uri url, string form, string authorization)>();
			using var server = new TestServer((request, body) =>
			{
				string form = request.ContentType == "application/x-www-form-urlencoded" ? Encoding.UTF8.GetString(body) : "";
				seen[request.Url.AbsolutePath] = (request.HttpMethod, request.Url, form, request.Headers["Authorization"]);
				return (200, "text/plain", Text("ok"));
			});
			var service = new RESTService(new Uri(server.Url + "api/"), true);
			RESTRequest refused = RESTRequest.Create("refused", ContentType.QueryString, HttpMethod.Get);
			refused.OAuthRequestData = new OAuth1aRequest("app-key", "app secret", "user-token", null);
			RESTRequest feed = RESTRequest.Create("feed/S%C3%A3o%20Paulo", ContentType.QueryString, HttpMethod.Get);
			feed.SetQueryParameter("q", "red fox!");
			feed.SetQueryParameter("Page", "10");
			feed.SetQueryParameter("tag", "c++&fish");
			feed.OAuthRequestData = new OAuth1aRequest("app-key", "app secret", "user-token", "user~secret");
			RESTRequest post = RESTRequest.Create("status", ContentType.ApplicationJson, HttpMethod.Post);
			post.SetValueField("text", "hi");
			post.OAuthRequestData = new OAuth1aRequest("app-key", "app secret");
			RESTRequest form = RESTRequest.Create("form", ContentType.FormUrlEncoded, HttpMethod.Post);
			form.SetValueField("name", "Ann Lee");
			form.SetValueField("count", 3.0);
			form.SetValueField("price", 2.5);
			form.OAuthRequestData = new OAuth1aRequest("app-key", "app secret");
			string error = null;
			int answered = 0;
			service.Call(refused, r => error = r.ErrorMessage);
			service.Call(feed, r => answered++);
			service.Call(post, r => answered++);
			service.Call(form, r => answered++);
			Engine.Wait(() => answered == 3);
			Assert.Contains("could not be signed", error);
			var (method, url, body, authorization) = seen["/api/feed/S%C3%A3o%20Paulo"];
			Assert.Equal("c++&fish", System.Web.HttpUtility.ParseQueryString(url.Query)["tag"]);
			Assert.Contains("oauth_consumer_key=\"app-key\"", authorization);
			Assert.Contains("oauth_token=\"user-token\"", authorization);
			CheckSignature(method, url, body, authorization, "app secret", "user~secret");
			(method, url, body, authorization) = seen["/api/status"];
			Assert.DoesNotContain("oauth_token", authorization);
			CheckSignature(method, url, body, authorization, "app secret", null);
			(method, url, body, authorization) = seen["/api/form"];
			CheckSignature(method, url, body, authorization, "app secret", null);
		}

		static CommandLineParser Parser()
		{
			var parser = new CommandLineParser();
			parser.AddOption(new CommandLineOption(CommandLineOptionType.Integer, "count", "how many"));
			parser.AddOption(new CommandLineOption(CommandLineOptionType.Boolean, "verbose"));
			parser.AddOption(new CommandLineOption(CommandLineOptionType.Float, "scale", "zoom"));
			parser.AddOption(new CommandLineOption(CommandLineOptionType.String, "name", "player name", true));
			parser.AddOption(new CommandLineOption(CommandLineOptionType.File, "input"));
			parser.AddOption(new CommandLineOption(CommandLineOptionType.Directory, "out"));
			parser.AddOption(new CommandLineOption(CommandLineOptionType.Flag, "fast"));
			return parser;
		}

		[Fact]
		public void CommandLineParserReadsEveryOptionTypeAndReportsErrors()
		{
			CommandLineParser parser = Parser();
			Assert.False(parser.AddOption(new CommandLineOption(CommandLineOptionType.Flag, "fast")));
			// A dotted float reads the same on a machine whose decimal separator is a comma.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.True(parser.Parse(new[] { "--count", "3", "-verbose", "true", "--scale", "1.5", "--name", "Ann", "--input", "maps/a.txt", "--out", "/tmp/out", "--fast" }));
			CultureInfo.CurrentCulture = culture;
			Assert.Equal("", parser.ErrorMessage);
			CommandLineOption Option(string name) => parser.Options.Single(o => o.Name == name);
			Assert.Equal((3, true, 1.5f, "Ann"), (Option("count").IntValue, Option("verbose").BoolValue, Option("scale").FloatValue, Option("name").StringValue));
			Assert.Equal(("a.txt", "/tmp/out"), (Option("input").FileValue.Name, Option("out").DirectoryValue.FullName));
			Assert.True(Option("fast").IsValid && Option("fast").BoolValue);
			parser = Parser();
			Assert.True(parser.Parse(new[] { "--name", "Bo", "--count", "--scale", "x", "--fast" }));
			Assert.Equal((false, false, false), (Option("count").IsValid, Option("scale").IsValid, Option("verbose").WasFound));
			parser = Parser();
			Assert.False(parser.Parse(new[] { "--count", "many", "--name" }));
			Assert.Equal("Invalid or missing options:\n- 'count': how many\n- 'verbose': \n- 'scale': zoom\n- 'name': player name\n- 'input': \n- 'out': \n- 'fast': \n",
				parser.ErrorMessage.Replace(Environment.NewLine, "\n"));
			Assert.False(Parser().Parse(new[] { "--count", "1" }));
		}

		[Fact]
		public void SceneManagerLoadsLevelsAndAdditiveLevels()
		{
			SceneManager scenes = AppController.Instance.RegisterManager<SceneManager>();
			var log = new List<string>();
			scenes.LoadStarted += level => log.Add("start " + level);
			scenes.LoadComplete += level => log.Add("done " + level);
			SceneManager.LevelLoadedDelegate loaded = (level, ok) => log.Add(level + " " + ok);
			Assert.True(scenes.LoadLevel("Arena", loaded));
			Assert.True(scenes.LoadLevel("Arena", loaded));
			Assert.Equal("Arena", Application.loadedLevelName);
			Engine.Frames();
			Assert.Equal(new[] { "start Arena", "Arena True", "Arena True", "done Arena" }, log);
			log.Clear();
			Assert.False(scenes.LoadLevelAdditive("Arena", loaded));
			Assert.True(scenes.LoadLevelsAdditive(new[] { "Hud", "Hud", "Extras" }, loaded));
			Assert.False(scenes.LoadLevelsAdditive(new[] { "More", "" }, loaded));
			Engine.Frames();
			Assert.Equal(new[] { "Arena False", "start Hud", "start Extras", " False", "Hud True", "done Hud", "Extras True", "done Extras" }, log);
			Assert.Equal("Arena", Application.loadedLevelName);
		}

		[Fact]
		public void LoggerWritesEnabledLevelsWhenFyLoggingIsDefined()
		{
			TextWriter output = Console.Out, errors = Console.Error, written = new StringWriter();
			Console.SetOut(written);
			Console.SetError(written);
			Logger.Log(LogLevel.Info, "turn {0}", 1);
			Logger.LogInfo("coins {0} and {1}", 2, 3);
			Logger.LogWarn("low {0}", "money");
			Logger.LogError(new[] { "x" }.Length);
			Logger.SetLevelEnabled(LogLevel.Warning, false);
			bool warnings = Logger.IsEnabled(LogLevel.Warning);
			Logger.LogWarn("hidden");
			Logger.ToggleSystemEnabled(false);
			bool errorsOn = Logger.IsEnabled(LogLevel.Error);
			Logger.Log(LogLevel.Error, "hidden");
			Logger.ToggleSystemEnabled(true);
			Logger.SetLevelEnabled(LogLevel.Warning, true);
			Console.SetOut(output);
			Console.SetError(errors);
			Assert.False(warnings || errorsOn);
			Assert.Equal(new[] { "[INFO] - turn 1", "[INFO] - coins 2 and 3", "Warning: [WARNING] - low money", "Error: [ERROR] - 1" },
				written.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void FpsCounterMeasuresTheFrameRateUnderTheMainCamera()
		{
			var camera = new GameObject("Main").AddComponent<Camera>();
			camera.tag = "MainCamera";
			Type counter = typeof(AppController).Assembly.GetType("Teldelix.Combustion.Debugging.FPSCounter");
			Component fps = new GameObject("FPS").AddComponent(counter);
			Assert.NotNull(camera.GetComponent<GUILayer>());
			EngineLoop.RunFor(0.6f);
			Assert.Equal(Application.targetFrameRate + " fps", counter.GetField("_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fps));
		}

		[Fact]
		public void ScreenshotUtilityRendersTheCameraIntoATexture()
		{
			var shooter = new GameObject("Shot").AddComponent<ScreenshotUtility>();
			var camera = shooter.GetComponent<Camera>();
			var taken = new List<Texture2D>();
			bool warned = false;
			shooter.ScreenshotAboutToBeTaken += () => warned = camera.targetTexture != null;
			shooter.ScreenshotTaken += t => taken.Add(t);
			shooter.UseAlpha = false;
			shooter.TakeScreenshot();
			shooter.TakeScreenshot();
			Assert.True(warned);
			Engine.Frames();
			Assert.Equal((1, Screen.width, Screen.height, TextureFormat.RGB24, null), (taken.Count, taken[0].width, taken[0].height, taken[0].format, camera.targetTexture));
			RenderTexture target = camera.targetTexture = RenderTexture.GetTemporary(64, 32, 24, RenderTextureFormat.ARGB32);
			shooter.UseCameraTargetTexture = shooter.UseAlpha = true;
			shooter.TakeScreenshot();
			Engine.Frames();
			Assert.Equal((64, 32, TextureFormat.ARGB32), (taken[1].width, taken[1].height, taken[1].format));
			Assert.Same(target, camera.targetTexture);
		}

		[Fact]
		public void GameObjectPoolHandsOutGrowsAndTakesBackInstances()
		{
			var pool = new GameObject("Pool").AddComponent<GameObjectPool>();
			pool.Prefab = new GameObject("Coin");
			pool.Capacity = 2;
			Assert.Throws<InvalidOperationException>(() => pool.Prefab = new GameObject("Other"));
			Engine.Frames();
			Assert.Equal(2, pool.TotalSize);
			Assert.Throws<InvalidOperationException>(() => pool.Capacity = 3);
			GameObject first = pool.GetObject();
			Assert.True(first.activeSelf && first.name == "Coin" && first.transform.parent == pool.transform);
			Assert.True(pool.GetObjects(3).Length == 1 && pool.GetObject() == null);
			Assert.Equal(3, pool.GetObjects(3, true).Length);
			Assert.NotNull(pool.GetObject(true));
			Assert.Equal((6, 6, 6), (pool.ActiveCount, pool.TotalSize, pool.Capacity));
			pool.ReturnObject(first);
			Assert.False(first.activeSelf);
			Assert.Throws<ArgumentException>(() => pool.ReturnObject(first));
			pool.ReturnAllActiveObjects();
			Assert.Equal((0, 6), (pool.ActiveCount, pool.TotalSize));
			Assert.Same(first, pool.GetObject());
		}

		[Fact]
		public void SwipeInputProcessorReportsACompletedSwipe()
		{
			new GameObject("Events").AddComponent<EventSystem>();
			InputManager input = AppController.Instance.RegisterManager<InputManager>();
			SwipeInputProcessor swipe = input.RegisterProcessor<SwipeInputProcessor>();
			var swipes = new List<SwipeEventArgs>();
			swipe.Subscribe(SwipeEventArgs.SwipeType.Complete, (s, e) => swipes.Add((SwipeEventArgs)e));
			Touch Finger(int id, float x, TouchPhase phase) => new Touch { fingerId = id, position = new Vector2(x, 10), phase = phase };
			// A second finger goes down while the first swipes, and is the only one left (at index 0) when the first lifts.
			foreach (Touch[] fingers in new[] { new[] { Finger(0, 100, TouchPhase.Began) }, new[] { Finger(1, 500, TouchPhase.Began), Finger(0, 200, TouchPhase.Moved) },
				new[] { Finger(0, 400, TouchPhase.Ended), Finger(1, 600, TouchPhase.Moved) }, new[] { Finger(1, 700, TouchPhase.Ended) } })
			{
				Input.SetTouches(fingers);
				Engine.Frames();
			}
			Input.SetTouches();
			Assert.Equal((2, 1, 500f, 700f), (swipes.Count, swipes[1].PointerId, swipes[1].StartPosition.x, swipes[1].EndPosition.x));
			SwipeEventArgs done = swipes[0];
			Assert.Equal((100f, 400f, 300f), (done.StartPosition.x, done.EndPosition.x, done.Delta.x));
			Assert.Equal(2 * Time.unscaledDeltaTime, done.Duration, 4);
			Assert.Equal(300f / done.Duration, done.Speed, 1);
		}

		[Fact]
		public void KeyboardInputProcessorReportsTypingDoneAndCancel()
		{
			InputManager input = AppController.Instance.RegisterManager<InputManager>();
			KeyboardInputProcessor keys = input.RegisterProcessor<KeyboardInputProcessor>();
			var seen = new List<string>();
			EventHandler record = (s, e) => seen.Add(e is KeyboardEventArgs k ? $"{k.EventType} {k.InputString} {k.WasCancelled}" : "");
			keys.Subscribe(5, record);
			keys.Subscribe(6, record);
			TouchScreenKeyboard Keyboard() => (TouchScreenKeyboard)typeof(KeyboardInputProcessor).GetField("_keyboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keys);
			Assert.True(keys.OpenKeyboard("Ann", TouchScreenKeyboardType.Default, "name"));
			Assert.False(keys.OpenKeyboard("again", TouchScreenKeyboardType.Default));
			Engine.Frames();
			Keyboard().text = "Anna";
			Engine.Frames(2);
			Keyboard().text = "Annabel";
			Keyboard().done = true;
			Engine.Frames();
			Assert.Null(Keyboard());
			keys.OpenKeyboard("", TouchScreenKeyboardType.Default);
			TouchScreenKeyboard open = Keyboard();
			open.text = "Bo";
			keys.CancelKeyboard();
			Assert.False(open.active);
			Assert.Equal(new[] { "6 Ann False", "6 Anna False", "5 Annabel False", "5 Bo True" }, seen);
		}

		[Fact]
		public void ExtensionHelpersConvertColoursPathsTexturesTransformsAndVectors()
		{
			Assert.Equal(("FF8000", "00FF00"), (new Color32(255, 128, 0, 255).ToHex(), Color.green.ToHex()));
			Assert.True(new Color32(10, 20, 30, 0).ApproximatelyRGB(new Color32(12, 18, 30, 255), 2));
			Assert.Equal((new Color32(255, 128, 0, 255), new Color32(255, 128, 0, 64), Color.white), ((Color32)"FF8000".ToColorRGB(), (Color32)"40FF8000".ToColorARGB(), "".ToColorRGB()));
			Assert.Equal(new Color(0.5f, 0.5f, 0f), new[] { Color.red, Color.green }.GetAverageColor());
			Assert.Equal(("R: 1, G: 0, B: 0, A: 1", "Paris"), (ColorExtensions.ToString(Color.red), "paris".UppercaseFirst()));
			var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "calls"));
			FileInfo file = root.GetFileInfo("maps/world.map");
			Assert.Equal(("world", "maps/world.map", "maps", null, root.FullName), (file.GetNameWithoutExtension(), file.GetPathRelativeUnderDirectory(root),
				file.Directory.GetPathRelativeUnderDirectory(root), root.GetPathRelativeUnderDirectory(new DirectoryInfo("/elsewhere")), root.ToPathString()));
			var holder = new GameObject("Holder").AddComponent<GameObjectPool>();
			GameObject child = holder.CreateChild("Panel", typeof(Camera));
			Assert.True(child.transform.parent == holder.transform && child.GetComponent<Camera>() != null);
			Assert.Equal(("Copy", "Camera"), (holder.CreateChild(child, "Copy").name, holder.CreateChild<Camera>().name));
			child.transform.localPosition = new Vector3(1, 2, 3);
			child.transform.localScale = new Vector3(2, 2, 2);
			child.transform.ResetLocalTransforms();
			Assert.Equal((Vector3.zero, Vector3.one), (child.transform.localPosition, child.transform.localScale));
			var bottom = new Texture2D(2, 2, TextureFormat.RGB24, false);
			bottom.SetPixels(Enumerable.Repeat(Color.white, 4).ToArray());
			var top = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			top.SetPixels(Enumerable.Repeat(new Color(1f, 0f, 0f, 0.5f), 4).ToArray());
			Assert.True(top.UsesAlphaChannel() && !bottom.UsesAlphaChannel());
			Assert.Equal(new Rect(0, 0, 2, 2), bottom.GetFullRect());
			Color blended = bottom.CombineTextures(top).GetPixels()[0];
			Assert.Equal((1f, 0.5f, 0.5f), (blended.r, blended.g, blended.b));
			Assert.Equal(Color.red, bottom.CombineTextures(new Texture2D(1, 1, TextureFormat.RGBA32, false)).GetPixels()[0]);
			var stripes = new Texture2D(4, 1, TextureFormat.RGB24, false);
			stripes.SetPixels(new[] { Color.black, Color.white, Color.black, Color.white });
			Assert.Equal(new Color(2f / 3f, 2f / 3f, 2f / 3f), stripes.BlurImage(4, 1, false).GetPixels()[2]);
			Assert.Equal(new Color(0.5f, 0.5f, 0.5f), stripes.GetAverageColor(1));
			Assert.Equal((new Vector2(1, 2), new Vector3(1, 2, 0)), (new Vector3(1, 2, 3).ToVector2(), new[] { new Vector2(1, 2) }.ToVector3Array()[0]));
			Assert.Equal(new[] { new Vector2(1, 2) }, new[] { new Vector3(1, 2, 3) }.ToVector2Array());
			Vector3 random = Vector3.zero;
			random.Randomize(true);
			Assert.Equal(1f, random.magnitude, 4);
			random.ConvertToRandomPlaneUnitVector(2);
			Assert.True(random.z == 0f && Math.Abs(random.magnitude - 1f) < 1e-4);
			Vector2 flat = Vector2.zero;
			flat.Randomize();
			Assert.True(flat.sqrMagnitude > 0f && flat.x >= -1f && flat.x <= 1f);
		}

		enum Stamp { Paris, Tokyo, Lima }

		[Fact]
		public void EnumUtilsListsCountsAndParsesValues()
		{
			Assert.Equal(new[] { Stamp.Paris, Stamp.Tokyo, Stamp.Lima }, EnumUtils.GetValues<Stamp>());
			Assert.Equal(new[] { "Paris", "Tokyo", "Lima" }, EnumUtils.GetValuesAsStrings<Stamp>());
			Assert.Equal(3, EnumUtils.GetCount<Stamp>());
			Assert.True(EnumUtils.TryParse("tokyo", true, out Stamp stamp) && stamp == Stamp.Tokyo);
			Assert.False(EnumUtils.TryParse("tokyo", false, out stamp));
			Assert.True(EnumUtils.TryParse("Lima", false, out stamp) && stamp == Stamp.Lima);
			Assert.False(EnumUtils.TryParse("Oslo", true, out stamp) || EnumUtils.TryParse("1", false, out int notAnEnum));
		}
	}
}
