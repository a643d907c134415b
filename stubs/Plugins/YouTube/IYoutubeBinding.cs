// Stand-in for the YouTube video player plug-in (IYoutubeBinding, IYoutubeDelegate): "plays" a video by
// printing it, then reports playing and finished to every IYoutubeDelegate on the next two frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IYoutubeDelegate : MonoBehaviour
{
	public enum MPMoviePlaybackState
	{
		MPMoviePlaybackStatePlaying,
		MPMoviePlaybackStateFinish
	}

	public event Action<MPMoviePlaybackState> MPMoviePlaybackStateCallback;

	internal void Report(MPMoviePlaybackState state)
	{
		MPMoviePlaybackStateCallback?.Invoke(state);
	}
}

public static class IYoutubeBinding
{
	static readonly Queue<IYoutubeDelegate.MPMoviePlaybackState> _states = new Queue<IYoutubeDelegate.MPMoviePlaybackState>();
	static bool _autoClose;

	public static void SetAutoCloseOnComplete(bool autoClose)
	{
		_autoClose = autoClose;
	}

	public static bool PlayVideo(string url, string quality)
	{
		if (string.IsNullOrEmpty(url)) return false;
		Debug.Log("YouTube: playing " + url + " (" + quality + ")");
		_states.Enqueue(IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStatePlaying);
		_states.Enqueue(IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStateFinish);
		EngineLoop.BeforeFrame -= Step;
		EngineLoop.BeforeFrame += Step;
		return true;
	}

	static void Step()
	{
		var state = _states.Dequeue();
		if (_states.Count == 0) EngineLoop.BeforeFrame -= Step;
		if (state == IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStateFinish && _autoClose) Debug.Log("YouTube: player closed");
		foreach (var listener in UnityEngine.Object.FindObjectsOfType<IYoutubeDelegate>()) listener.Report(state);
	}
}
