// Stand-in for the Photon wire protocol: the format shared with the relay (Server/). A message is a 4-byte big-endian length and
// UTF-8 JSON {"k":"op"|"re"|"ev","c":code,"rc":returnCode,"p":{"paramCode":value}}; each value is {"t":type,"v":value}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ExitGames.Client.Photon
{
	internal static class Wire
	{
		public static void Write(Stream s, JObject msg)
		{
			byte[] body = Encoding.UTF8.GetBytes(msg.ToString(Formatting.None));
			int n = body.Length;
			s.Write(new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }, 0, 4);
			s.Write(body, 0, n);
			s.Flush();
		}

		public static JObject Read(Stream s)
		{
			byte[] h = ReadExactly(s, 4);
			byte[] body = ReadExactly(s, (h[0] << 24) | (h[1] << 16) | (h[2] << 8) | h[3]);
			using (var reader = new JsonTextReader(new StringReader(Encoding.UTF8.GetString(body))) { DateParseHandling = DateParseHandling.None })
			{
				return JObject.Load(reader);
			}
		}

		static byte[] ReadExactly(Stream s, int n)
		{
			var buf = new byte[n];
			for (int got = 0; got < n; )
			{
				int r = s.Read(buf, got, n - got);
				if (r <= 0)
					throw new EndOfStreamException();
				got += r;
			}
			return buf;
		}

		public static JObject Message(string kind, byte code, Dictionary<byte, object> parameters)
		{
			var p = new JObject();
			foreach (var pair in parameters)
				p[pair.Key.ToString()] = Encode(pair.Value);
			return new JObject { ["k"] = kind, ["c"] = code, ["p"] = p };
		}

		public static Dictionary<byte, object> Parameters(JObject msg)
		{
			var result = new Dictionary<byte, object>();
			foreach (var p in ((JObject)msg["p"]).Properties())
				result[byte.Parse(p.Name)] = Decode(p.Value);
			return result;
		}

		static JObject T(string type, JToken value)
		{
			return new JObject { ["t"] = type, ["v"] = value };
		}

		public static JObject Encode(object v)
		{
			switch (v)
			{
				case null: return new JObject { ["t"] = "n" };
				case bool b: return T("b", b);
				case byte y: return T("y", y);
				case int i: return T("i", i);
				case long l: return T("l", l);
				case float f: return T("f", (double)f);
				case double d: return T("d", d);
				case string s: return T("s", s);
				case Guid g: return T("s", g.ToString());
				case Enum e: return T("i", Convert.ToInt32(e));
				case byte[] a: return T("ab", Convert.ToBase64String(a));
				case int[] a: return T("ai", new JArray(a));
				case string[] a: return T("as", new JArray(a));
				case object[] a: return T("ao", new JArray(a.Select(Encode)));
				case Hashtable h: return T("H", new JArray(h.Select(p => new JArray(Encode(p.Key), Encode(p.Value)))));
				case IDictionary d:
					var o = new JObject();
					foreach (DictionaryEntry e in d)
						o[(string)e.Key] = Encode(e.Value);
					return T("D", o);
			}
			throw new NotSupportedException("Photon cannot serialize a " + v.GetType());
		}

		public static object Decode(JToken t)
		{
			JToken v = t["v"];
			switch ((string)t["t"])
			{
				case "b": return (bool)v;
				case "y": return (byte)v;
				case "i": return (int)v;
				case "l": return (long)v;
				case "f": return (float)(double)v;
				case "d": return (double)v;
				case "s": return (string)v;
				case "ab": return Convert.FromBase64String((string)v);
				case "ai": return v.Select(x => (int)x).ToArray();
				case "as": return v.Select(x => (string)x).ToArray();
				case "ao": return v.Select(Decode).ToArray();
				case "H":
					var h = new Hashtable();
					foreach (var p in v)
						h[Decode(p[0])] = Decode(p[1]);
					return h;
				case "D":
					var d = new Dictionary<string, object>();
					foreach (var p in ((JObject)v).Properties())
						d[p.Name] = Decode(p.Value);
					return d;
			}
			return null;
		}
	}
}
