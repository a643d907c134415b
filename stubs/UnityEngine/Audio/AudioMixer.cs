// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): a mixer asset holding
// its groups (by path, e.g. "Master/Sfx") and its exposed parameters' values; no sound is mixed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		[Serializable]
		public class ExposedParameter
		{
			public string name;
			public float value;
		}

		[SerializeField] private string[] groups = new string[0];
		[SerializeField] private ExposedParameter[] parameters = new ExposedParameter[0];
		[NonSerialized] private AudioMixerGroup[] _groups;

		// False when no exposed parameter has that name.
		public bool SetFloat(string name, float value)
		{
			ExposedParameter p = Find(name);
			if (p != null)
			{
				p.value = value;
			}
			return p != null;
		}

		public bool GetFloat(string name, out float value)
		{
			ExposedParameter p = Find(name);
			value = p != null ? p.value : 0f;
			return p != null;
		}

		// Every group whose path contains subPath (ignoring case), in the order the mixer lists them.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (_groups == null || _groups.Length != groups.Length)
			{
				_groups = new AudioMixerGroup[groups.Length];
				for (int i = 0; i < groups.Length; i++)
				{
					_groups[i] = new AudioMixerGroup { name = groups[i].Substring(groups[i].LastIndexOf('/') + 1) };
				}
			}
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			for (int i = 0; i < groups.Length; i++)
			{
				if (groups[i].IndexOf(subPath ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					found.Add(_groups[i]);
				}
			}
			return found.ToArray();
		}

		private ExposedParameter Find(string name)
		{
			return Array.Find(parameters, p => p.name == name);
		}

		protected internal override Object CloneAsset()
		{
			AudioMixer copy = (AudioMixer)base.CloneAsset();
			copy.parameters = Array.ConvertAll(parameters, p => new ExposedParameter { name = p.name, value = p.value });
			copy._groups = null;
			return copy;
		}
	}

	public class AudioMixerGroup : Object
	{
	}
}
