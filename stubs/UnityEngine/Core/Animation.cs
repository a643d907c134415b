// Stand-in for the Unity engine's animation: Animator (states of a controller given in the resource file, entered by
// trigger or Play; a state's events are sent with SendMessage when it ends), legacy Animation, clips and curves.
// Nothing is animated: only the timing and the events are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		[Serializable]
		public class State
		{
			public string name, trigger, next;
			public float length;
			/// <summary>Methods sent to the animator's GameObject when the state ends: "Method" or "Method(argument)".</summary>
			public string[] events;
		}

		/// <summary>The state entered when the animator is enabled (none when empty).</summary>
		public string entry;
		public State[] states = new State[0];

		internal State Match(int hash) => states.FirstOrDefault(s => Animator.StringToHash(s.name) == hash)
			?? states.FirstOrDefault(s => s.trigger != null && Animator.StringToHash(s.trigger) == hash);
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float length { get; internal set; }
		public bool IsName(string stateName) => stateName == name || stateName == "Base Layer." + name;
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		RuntimeAnimatorController.State current;
		float stateTime;
		bool ended;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name)
					h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => Enter(runtimeAnimatorController?.Match(id));
		public void Play(string stateName) => Play(StringToHash(stateName));
		public void Play(int stateNameHash) => Enter(runtimeAnimatorController?.states.FirstOrDefault(s => StringToHash(s.name) == stateNameHash));

		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => parameters[id] = value;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
		{
			name = current?.name,
			length = current?.length ?? 0f
		};

		void Enter(RuntimeAnimatorController.State state)
		{
			if (state == null)
				return;
			current = state;
			stateTime = 0f;
			ended = false;
		}

		void OnEnable()
		{
			current = null;
			if (!string.IsNullOrEmpty(runtimeAnimatorController?.entry))
				Play(runtimeAnimatorController.entry);
		}

		void Update()
		{
			if (current == null || ended)
				return;
			stateTime += Time.deltaTime * speed;
			if (stateTime < current.length)
				return;
			ended = true;
			RuntimeAnimatorController.State state = current;
			foreach (string e in state.events ?? new string[0])
				AnimationEvents.Send(gameObject, e);
			if (current == state && !string.IsNullOrEmpty(state.next))
				Play(state.next);
		}
	}

	static class AnimationEvents
	{
		/// <summary>Sends "Method" or "Method(argument)"; a numeric argument goes as int or float, any other as a string.</summary>
		internal static void Send(GameObject go, string e)
		{
			int open = e.IndexOf('(');
			if (open < 0)
			{
				go.SendMessage(e.Trim());
				return;
			}
			string arg = e.Substring(open + 1).TrimEnd(')', ' ').Trim('"');
			object value = int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i
				: float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : (object)arg;
			go.SendMessage(e.Substring(0, open).Trim(), value);
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		/// <summary>Methods sent to the animated GameObject when the clip ends, as for Animator states.</summary>
		public string[] events;
	}

	public sealed class AnimationState
	{
		internal bool playing;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length => clip ? clip.length : 0f;
		public static implicit operator bool(AnimationState s) => s != null;
	}

	public sealed class Animation : Behaviour
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool isPlaying => states.Any(s => s.playing);
		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);

		public void AddClip(AnimationClip c, string newName)
		{
			RemoveClip(newName);
			states.Add(new AnimationState { name = newName, clip = c });
		}
		public void RemoveClip(AnimationClip c) => states.RemoveAll(s => s.clip == c);
		public void RemoveClip(string clipName) => states.RemoveAll(s => s.name == clipName);
		public AnimationClip GetClip(string name) => this[name]?.clip;

		public bool Play() => clip && Play(clip.name);
		public bool Play(string animation)
		{
			if (this[animation] == null && clip && clip.name == animation)
				AddClip(clip, animation);
			AnimationState s = this[animation];
			if (s == null)
				return false;
			foreach (AnimationState other in states)
				other.playing = other == s;
			return true;
		}
		public void Stop()
		{
			foreach (AnimationState s in states)
				Stop(s);
		}
		static void Stop(AnimationState s)
		{
			s.playing = false;
			s.time = 0f;
		}
		public void Sample() { }

		void Start() => Play();

		void Update()
		{
			foreach (AnimationState s in states.Where(s => s.playing).ToArray())
			{
				s.time += Time.deltaTime * s.speed;
				if (s.time < s.length)
					continue;
				Stop(s);
				foreach (string e in s.clip.events ?? new string[0])
					AnimationEvents.Send(gameObject, e);
			}
		}
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
		public int length => keys.Length;
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

		/// <summary>Linear between keys, clamped to the first and last.</summary>
		public float Evaluate(float time)
		{
			Keyframe[] k = keys.OrderBy(x => x.time).ToArray();
			if (k.Length == 0)
				return 0f;
			if (time <= k[0].time)
				return k[0].value;
			for (int i = 1; i < k.Length; i++)
				if (time <= k[i].time)
				{
					float span = k[i].time - k[i - 1].time;
					return span <= 0f ? k[i].value : k[i - 1].value + (k[i].value - k[i - 1].value) * (time - k[i - 1].time) / span;
				}
			return k[k.Length - 1].value;
		}
	}
}
