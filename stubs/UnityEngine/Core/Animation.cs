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

		public AnimationClip[] animationClips => states.Select(s => new AnimationClip { name = s.name, length = s.length }).ToArray();
		internal State Match(int hash) => states.FirstOrDefault(s => Animator.StringToHash(s.name) == hash)
			?? states.FirstOrDefault(s => s.trigger != null && Animator.StringToHash(s.trigger) == hash);
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float speed { get; internal set; }
		public int shortNameHash => Animator.StringToHash(name ?? "");
		public int fullPathHash => Animator.StringToHash("Base Layer." + name);
		public int nameHash => fullPathHash;
		public bool loop => false;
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
		public bool applyRootMotion { get; set; }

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
		public void ResetTrigger(string name) { }
		public void ResetTrigger(int id) { }
		public void Play(string stateName) => Play(StringToHash(stateName));
		public void Play(string stateName, int layer) => Play(stateName);
		public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
		public void Play(int stateNameHash) => Enter(runtimeAnimatorController?.states.FirstOrDefault(s => StringToHash(s.name) == stateNameHash));

		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => parameters.TryGetValue(id, out object v) && v is bool b && b;
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => parameters[id] = value;
		public int GetInteger(string name) => GetInteger(StringToHash(name));
		public int GetInteger(int id) => parameters.TryGetValue(id, out object v) && v is int i ? i : 0;
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => parameters[id] = value;
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => parameters.TryGetValue(id, out object v) && v is float f ? f : 0f;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
		{
			name = current?.name,
			length = current?.length ?? 0f,
			normalizedTime = current == null ? 0f : current.length > 0f ? stateTime / current.length : 1f,
			speed = speed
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

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public bool legacy { get; set; } = true;
		public WrapMode wrapMode { get; set; }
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
		public float weight { get; set; } = 1f;
		public bool enabled { get => playing; set => playing = value; }
		public WrapMode wrapMode { get; set; }
		public float length => clip ? clip.length : 0f;
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
		public static implicit operator bool(AnimationState s) => s != null;
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool isPlaying => states.Any(s => s.playing);
		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);

		public void AddClip(AnimationClip c, string newName)
		{
			RemoveClip(newName);
			states.Add(new AnimationState { name = newName, clip = c, wrapMode = c.wrapMode });
		}
		public void RemoveClip(AnimationClip c) => states.RemoveAll(s => s.clip == c);
		public void RemoveClip(string clipName) => states.RemoveAll(s => s.name == clipName);
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public int GetClipCount() => states.Count;
		public bool IsPlaying(string name) => this[name]?.playing ?? false;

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
		public void Stop(string name)
		{
			if (this[name] is AnimationState s)
				Stop(s);
		}
		static void Stop(AnimationState s)
		{
			s.playing = false;
			s.time = 0f;
		}
		public void Sample() { }
		public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

		void Start()
		{
			if (playAutomatically)
				Play();
		}

		void Update()
		{
			foreach (AnimationState s in states.Where(s => s.playing).ToArray())
			{
				s.time += Time.deltaTime * s.speed;
				if (s.time < s.length || s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.ClampForever)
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
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
		public int length => keys.Length;
		public Keyframe this[int index] => keys[index];
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => Linear(timeStart, valueStart, timeEnd, valueEnd);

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
