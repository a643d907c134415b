/*
 * Plays sounds through pools of reusable AudioSources, one pool per mixer group, and reads and
 * writes mixer parameters. Initialize must supply the mixer and prefs store first.
 * CreateAudioSourcePool then builds a container GameObject of idle sources per channel,
 * CacheAudioClip preloads clips tagged with a channel, and Play takes the first idle source of the
 * matching pool. Uncached clips are loaded on demand and unloaded after they finish unless
 * looping. SetFloatValue writes a mixer parameter, persists it and raises ValueChanged, and
 * OnDispose unloads cached clips and destroys every pool.
 */
using System;
using System.Collections.Generic;
using Teldelix.Combustion;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using UnityEngine.Audio;

namespace Teldelix.Dalvatia.Audio
{
  public sealed class AudioManager : BaseManager
  {
    /// <summary>
    /// Decibel levels for mixer parameters; MuteValue writes MIN_VOLUME_DB.
    /// </summary>
    public const float DEFAULT_VOLUME_DB = 0f; // 0dB - Default
    public const float MIN_VOLUME_DB = -80f; // -80dB - Muted
    public const float MAX_VOLUME_DB = +20f; // +20dB - Overdrive

    #region Private Variables / Inspector
    private AudioMixer _masterAudioMixer;
    private PrefsManager _prefsManager;

    /// <summary>
    /// Keyed by the channel string given to CreateAudioSourcePool, which is also the mixer group
    /// search text.
    /// </summary>
    private readonly IDictionary<string, AudioGroupSourcePool> _groupSourcePools = 
      new Dictionary<string, AudioGroupSourcePool>(4);
    /// <summary>
    /// Keyed by a caller-chosen name; Play looks here before treating the name as a resource path.
    /// </summary>
    private readonly IDictionary<string, CachedAudioClip> _cachedAudioClips = 
      new Dictionary<string, CachedAudioClip>();
    #endregion
    /// <summary>
    /// Raised with the parameter name and new value, only after the mixer accepted the value in
    /// SetFloatValue or MuteValue.
    /// </summary>
    public event Action<string, float> ValueChanged;

    #region Initialize / Loading
    /// <summary>
    /// Until this runs the mixer is null, so pool creation returns false, GetFloatValue returns 0
    /// and the setters do nothing.
    /// </summary>
    public void Initialize(PrefsManager prefsManager, AudioMixer masterAudioMixer)
    {
      _prefsManager = prefsManager;
      _masterAudioMixer = masterAudioMixer;
    }
    #endregion

    /// <summary>
    /// Cached clips are unloaded first, then every pooled source is stopped and destroyed along
    /// with its container, leaving no pools.
    /// </summary>
    protected override void OnDispose()
    {
      ClearCachedClips();

      foreach (AudioGroupSourcePool groupSourcePool in _groupSourcePools.Values)
      {
        groupSourcePool.Dispose();

        if (groupSourcePool.container != null)
        {
          UnityEngine.Object.DestroyObject(groupSourcePool.container);
        }
      }

      _groupSourcePools.Clear();
    }

    /// <summary>
    /// Empty strings throw like null. A name already cached returns early, so the first path and
    /// channel registered for it stay; a path that loads no AudioClip is skipped silently, and Play
    /// will later treat the name as a resource path.
    /// </summary>
    public void CacheAudioClip(string name, string path, string channel)
    {
      if (String.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException("name");
      }

      if (String.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path");
      }

      if (String.IsNullOrEmpty(channel))
      {
        throw new ArgumentNullException("channel");
      }

      if (_cachedAudioClips.ContainsKey(name))
      {
        return;
      }

      AudioClip clip = Resources.Load<AudioClip>(path);

      if (clip == null)
      {
        return;
      }

      _cachedAudioClips.Add(name, new CachedAudioClip
      {
        name = name,
        clip = clip,
        channel = channel
      });
    }

    public void ClearCachedClips()
    {
      foreach (CachedAudioClip cachedClip in _cachedAudioClips.Values)
      {
        cachedClip.Dispose();
      }

      _cachedAudioClips.Clear();
    }

    /// <summary>
    /// Sets the parameter to -80 dB and raises ValueChanged but, unlike SetFloatValue, writes
    /// nothing to prefs.
    /// </summary>
    public void MuteValue(string valueName)
    {
      if (String.IsNullOrEmpty(valueName))
      {
        return;
      }

      if (ReferenceEquals(_masterAudioMixer, null))
      {
        return;
      }

      bool success = _masterAudioMixer.SetFloat(valueName, MIN_VOLUME_DB);

      if (!success)
      {
        return;
      }

      if (!ReferenceEquals(ValueChanged, null))
      {
        ValueChanged.Invoke(valueName, MIN_VOLUME_DB);
      }
    }

    /// <summary>
    /// Returns false when there is no mixer, the channel already has a pool, or no mixer group
    /// matches; only the first matching group is used. Example: channel "SFX" with maxPoolSize 3
    /// and a matching group named SFX gives "SFX_AudioSourcePool" holding SFX_AudioElement_0 to
    /// SFX_AudioElement_2.
    /// </summary>
    public bool CreateAudioSourcePool(string channel, int maxPoolSize)
    {
      if (String.IsNullOrEmpty(channel))
      {
        throw new ArgumentNullException("channel");
      }

      if (ReferenceEquals(_masterAudioMixer, null))
      {
        return false;
      }

      if (_groupSourcePools.ContainsKey(channel))
      {
        return false;
      }

      AudioMixerGroup[] groups = _masterAudioMixer.FindMatchingGroups(channel);

      if (ReferenceEquals(groups, null) || groups.Length == 0)
      {
        return false;
      }

      GameObject container = new GameObject(channel + "_AudioSourcePool");

      var pool = new AudioGroupSourcePool
      {
        group = groups[0],
        container = container,
        audioSources = new AudioSource[maxPoolSize]
      };

      _groupSourcePools.Add(channel, pool);

      // Create Audio Sources
      for (int i = 0; i < maxPoolSize; i++)
      {
        AudioSource source = CreateAudioSourcePlayer(pool, i);
        pool.audioSources[i] = source;
      }

      return true;
    }

    public void DestroyAudioSourcePool(string channel)
    {
      if (String.IsNullOrEmpty(channel))
      {
        throw new ArgumentNullException("channel");
      }

      AudioGroupSourcePool pool;
      if (!_groupSourcePools.TryGetValue(channel, out pool))
      {
        return;
      }

      // Sources are stopped and destroyed before their container, then the key is freed so the
      // channel can be created again.
      pool.Dispose();
      UnityEngine.Object.DestroyObject(pool.container);
      _groupSourcePools.Remove(channel);
    }

    /// <summary>
    /// A cached name plays on the cached clip's channel and ignores the channel argument; otherwise
    /// name is loaded as a resource path and played on channel. Returns null when the channel has
    /// no pool, every source is busy, or no resource is found.
    /// </summary>
    public AudioSource Play(string name, string channel, bool loop = false, float volume = 1f)
    {
      // For example 1.5 becomes 1 and -0.2 becomes 0.
      volume = Mathf.Clamp01(volume); // 0-100% volume

      AudioSource channelAudioSource;
      AudioClip clip;

      CachedAudioClip cachedClip;
      if (_cachedAudioClips.TryGetValue(name, out cachedClip))
      {
        clip = cachedClip.clip;
        channelAudioSource = GetFreeChannelPlayer(cachedClip.channel);

        if (ReferenceEquals(channelAudioSource, null))
        {
          return null;
        }

        channelAudioSource.volume = volume;
        channelAudioSource.clip = clip;
        channelAudioSource.loop = loop;
        channelAudioSource.Play();
      }
      else
      {
        // The source is claimed before loading, so a full or unknown channel skips the resource
        // load.
        channelAudioSource = GetFreeChannelPlayer(channel);

        if (ReferenceEquals(channelAudioSource, null))
        {
          return null;
        }

        clip = Resources.Load<AudioClip>(name);

        if (ReferenceEquals(clip, null))
        {
          return null;
        }

        channelAudioSource.volume = volume;
        channelAudioSource.clip = clip;
        channelAudioSource.loop = loop;
        channelAudioSource.Play();

        if (!loop)
        {
          // After clip.length seconds the on-demand clip is unloaded, unless the source now holds
          // another clip or is still playing, so a source reused for a new sound keeps it.
          SingletonMonoBehaviour<CoroutineUtils>.Instance.WaitAndCallMethod(
            s =>
            {
              if (ReferenceEquals(channelAudioSource, null))
              {
                return;
              }

              if (!ReferenceEquals(channelAudioSource.clip, clip) || channelAudioSource.isPlaying)
              {
                return;
              }

              Resources.UnloadAsset(channelAudioSource.clip);
              channelAudioSource.clip = null;
            },
            string.Empty,
            clip.length);
        }
      }

      return channelAudioSource;
    }

    public void SetFloatValue(string valueName, float value)
    {
      if (String.IsNullOrEmpty(valueName))
      {
        return;
      }

      if (ReferenceEquals(_masterAudioMixer, null))
      {
        return;
      }

      bool success = _masterAudioMixer.SetFloat(valueName, value);

      if (!success)
      {
        return;
      }

      // Key is mixer name, a dot, then parameter, e.g. mixer "Master" and "Music" gives
      // "Master.Music"; a rejected SetFloat returns before this.
      _prefsManager.SetFloat(_masterAudioMixer.name + "." + valueName, value);

      if (!ReferenceEquals(ValueChanged, null))
      {
        ValueChanged.Invoke(valueName, value);
      }
    }

    /// <summary>
    /// Returns 0 for an empty name, a missing mixer or an unknown parameter, which reads the same
    /// as 0 dB.
    /// </summary>
    public float GetFloatValue(string valueName)
    {
      if (String.IsNullOrEmpty(valueName))
      {
        return 0f;
      }

      if (ReferenceEquals(_masterAudioMixer, null))
      {
        return 0f;
      }

      float value;
      if (!_masterAudioMixer.GetFloat(valueName, out value))
      {
        value = 0f;
      }

      return value;
    }

    /// <summary>
    /// Returns the first source in array order that is not playing, or null for an unknown channel
    /// or when all are busy, so a full pool drops the new sound rather than cutting one off.
    /// </summary>
    private AudioSource GetFreeChannelPlayer(string channelName)
    {
      AudioGroupSourcePool pool;
      if (!_groupSourcePools.TryGetValue(channelName, out pool))
      {
        return null;
      }

      // Find a free player / audio source
      AudioSource freeChannel = null;
      foreach (AudioSource source in pool.audioSources)
      {
        if (source.isPlaying)
        {
          continue;
        }

        freeChannel = source;
        break;
      }

      return freeChannel;
    }

    /// <summary>
    /// Each source outputs to the pool's group, sits under the container so destroying it removes
    /// all, and has playOnAwake off so it stays silent until Play.
    /// </summary>
    private static AudioSource CreateAudioSourcePlayer(
      AudioGroupSourcePool pool,
      int suffix)
    {
      var audioSourceGameObj = new GameObject(pool.group.name + "_AudioElement_" + suffix);
      audioSourceGameObj.transform.SetParent(pool.container.transform);

      var audioSource = audioSourceGameObj.AddComponent<AudioSource>();
      audioSource.playOnAwake = false;
      audioSource.outputAudioMixerGroup = pool.group;

      return audioSource;
    }

    /// <summary>
    /// Audio Group Source Pool.
    /// </summary>
    private class AudioGroupSourcePool : IDisposable
    {
      public AudioMixerGroup group;
      public GameObject container;
      public AudioSource[] audioSources;

      /// <summary>
      /// Skips entries that are already destroyed and stops playing sources before destroying their
      /// GameObjects.
      /// </summary>
      public void Dispose()
      {
        foreach (AudioSource source in audioSources)
        {
          if (source == null)
          {
            continue;
          }

          if (source.isPlaying)
          {
            source.Stop();
          }

          UnityEngine.Object.DestroyObject(source.gameObject);
        }
      }
    }
  }

  /// <summary>
  /// Helper for cached sounds, simple clip container.
  /// </summary>
  [Serializable]
  public class CachedAudioClip : IDisposable
  {
    /// <summary>
    /// Name of the sound clip.
    /// </summary>
    public string name;

    /// <summary>
    /// Channel this clip is being played on.
    /// </summary>
    public string channel;

    /// <summary>
    /// Audio Clip reference.
    /// </summary>
    public AudioClip clip;

    /// <summary>
    /// Determines whether or not this clip is a reference to another audio source.
    /// </summary>
    internal bool isReference;

    /// <summary>
    /// Audio source referenced by this cached audio clip.
    /// </summary>
    internal AudioSource referencedAudioSource;

    /// <summary>
    /// Unloads the clip asset and drops the reference; ClearCachedClips calls this for each entry.
    /// </summary>
    public void Dispose()
    {
      Resources.UnloadAsset(this.clip);
      this.clip = null;
    }
  }
}
