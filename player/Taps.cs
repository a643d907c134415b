// Typed lines standing in for taps on the screen: list, click, type, toggle, slide, scroll, wait.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DalvatiaPlayer
{
	public static class Taps
	{
		/// <summary>Runs one typed line (all but quit) and returns what to print; a mistake comes back as "error: ...".</summary>
		public static string Run(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				return "";
			string rest = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0])
				{
					case "list":
						return List();
					case "click":
						Click(rest);
						return "";
					case "type":
						string[] pathText = rest.Split(new[] { ' ' }, 2);
						Type(pathText[0], pathText.Length > 1 ? pathText[1] : "");
						return "";
					case "toggle":
						Toggle(Head(rest), Tail(rest) == "on" ? true : Tail(rest) == "off" ? false : throw new InvalidOperationException("toggle PATH on|off"));
						return "";
					case "slide":
						Slide(Head(rest), float.Parse(Tail(rest), CultureInfo.InvariantCulture));
						return "";
					case "scroll":
						Scroll(Head(rest), float.Parse(Tail(rest), CultureInfo.InvariantCulture));
						return "";
					case "wait":
						EngineLoop.RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
						return "";
					default:
						return "error: commands are list, click PATH, type PATH TEXT, toggle PATH on|off, slide PATH VALUE, scroll PATH X, wait SECONDS, quit (PATH#N: the N-th of several matches)";
				}
			}
			catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException)
			{
				return "error: " + e.Message;
			}
		}

		/// <summary>Every active, interactable control by its path, and every active text's content, in hierarchy order.</summary>
		public static string List()
		{
			var sb = new StringBuilder();
			foreach (Transform t in Active())
			{
				Selectable s = t.GetComponents<Selectable>().FirstOrDefault(c => c.enabled && c.interactable);
				if (s is Button)
					sb.AppendLine("button  " + Path(t));
				else if (s is Toggle toggle)
					sb.AppendLine("toggle  " + Path(t) + "  " + (toggle.isOn ? "on" : "off"));
				else if (s is Slider slider)
					sb.AppendLine("slider  " + Path(t) + "  " + Number(slider.value) + " (" + Number(slider.minValue) + ".." + Number(slider.maxValue) + ")");
				else if (s is InputField input)
					sb.AppendLine("input   " + Path(t) + "  \"" + input.text + "\"");
				foreach (Text text in t.GetComponents<Text>().Where(x => x.enabled && !string.IsNullOrEmpty(x.text)))
					sb.AppendLine("text    " + Path(t) + "  \"" + text.text.Replace("\n", " / ") + "\"");
			}
			return sb.ToString().TrimEnd();
		}

		public static void Click(string path) => Find<Button>(path).onClick.Invoke();

		public static void Type(string path, string text)
		{
			InputField field = Find<InputField>(path);
			field.text = text;
			field.onEndEdit.Invoke(field.text);
		}

		public static void Toggle(string path, bool on) => Find<Toggle>(path).isOn = on;

		public static void Slide(string path, float value) => Find<Slider>(path).value = value;

		/// <summary>Sets a scroll list's horizontal position (0..1), which moves its content and raises onValueChanged as a drag does.</summary>
		public static void Scroll(string path, float x) => Find<ScrollRect>(path).horizontalNormalizedPosition = x;

		/// <summary>The one active, interactable control of that kind whose path is PATH or ends with "/PATH"; PATH#N is the N-th of them in list order.</summary>
		public static T Find<T>(string path) where T : Behaviour
		{
			path = path.Trim().Trim('/');
			int hash = path.LastIndexOf('#'), n = 0;
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n) && n > 0)
				path = path.Substring(0, hash).Trim('/');
			T[] found = Active().SelectMany(t => t.GetComponents<T>()).Where(c => c.enabled && (Path(c.transform) == path || Path(c.transform).EndsWith("/" + path))).ToArray();
			T[] live = found.Where(c => !(c is Selectable s) || s.interactable).ToArray();
			if (n > 0 && n <= live.Length)
				return live[n - 1];
			if (n > 0 && live.Length > 0)
				throw new InvalidOperationException("'" + path + "' has " + live.Length + " matches, not " + n);
			if (live.Length == 1)
				return live[0];
			if (live.Length > 1)
				throw new InvalidOperationException("'" + path + "' matches " + string.Join(", ", live.Select(c => Path(c.transform))) + "; PATH#N picks the N-th of them (1 = first)");
			throw new InvalidOperationException(found.Length > 0 ? "'" + path + "' is not interactable" : "no active " + typeof(T).Name.ToLowerInvariant() + " '" + path + "'");
		}

		public static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

		/// <summary>The active objects, depth first from each scene root.</summary>
		static IEnumerable<Transform> Active()
		{
			var order = new List<Transform>();
			foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
				Walk(root, order);
			return order;
		}

		static void Walk(Transform t, List<Transform> order)
		{
			order.Add(t);
			for (int i = 0; i < t.childCount; i++)
				if (t.GetChild(i).gameObject.activeSelf)
					Walk(t.GetChild(i), order);
		}

		static string Head(string s) => s.Contains(' ') ? s.Substring(0, s.LastIndexOf(' ')).Trim() : s;
		static string Tail(string s) => s.Contains(' ') ? s.Substring(s.LastIndexOf(' ') + 1) : "";
		static string Number(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
