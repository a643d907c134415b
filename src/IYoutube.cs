using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Monobehaviour script to simplify sample code for launching youtube video player.
/// </summary>
public class IYoutube : MonoBehaviour 
{
	// Youtube Video Delegate object. This class handle youtube movieplayer notification.
	public IYoutubeDelegate m_youtubeDel;
	// Youtube Thumbnail cahed texture.
	public Texture2D m_youtubeThumbnailTexture = null;
	// Youtube Url to load
	public string m_youtubeURL= "Enter Youtube URL Here.";
	public string m_youtubeThumbnailURL = "Youtube Thumbnail URL";
	// Youtube Button Labels
	public string m_playYoutubeVideo = "Play Video";
  /// <summary>
  /// Reference layout size for the ratio helpers; on a 960-pixel-wide screen GetWidthByRatio(10)
  /// returns 20.
  /// </summary>
  private float m_overrideWidth = 480;
  private float m_overrideHeight = 320;

  [SerializeField]
  private Button _playVideoButton;

  #region Monobehaviour functions

  void Start()
	{
    // Assign for YoutubeCallback to listen Youtube Movieplayer event.
    m_youtubeDel.MPMoviePlaybackStateCallback += this.YoutubeCallback;

    // Start needs both m_youtubeDel and _playVideoButton assigned.
    _playVideoButton.onClick.AddListener(PlayVideo);
	}
  #endregion
  private void YoutubeCallback(IYoutubeDelegate.MPMoviePlaybackState state)
	{
    switch(state)
    {
      case IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStatePlaying:
        break;
      case IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStateFinish:
        break;
    }
	}
	
	/// <summary>
	/// Plays m_youtubeURL; m_youtubeVideoId is used only for the thumbnail.
	/// </summary>
	public void PlayVideo()
	{
		// Set auto close movie player on movie finishing.
		IYoutubeBinding.SetAutoCloseOnComplete(true);
		
		// Play youtube video with regarding quality.
		bool bPlayYoutubeVideoSucceed = IYoutubeBinding.PlayVideo(this.m_youtubeURL, "medium");
		
		if (!bPlayYoutubeVideoSucceed)
		{
		}
	}
	
	/*
	 * Simple utility function to calculate width by aspect ratio.
	 */  
	private float GetWidthByRatio(float ratio)
	{
		return Screen.width / this.m_overrideWidth * ratio;
	}
	
	/*
	 * Simple utility function to calculate Height by aspect ratio.
	 */
	private float GetHeightByRatio(float ratio)
	{
		return Screen.height / this.m_overrideHeight * ratio;
	}
	
	public string m_youtubeVideoId = "yCKSxEgz2XI";
	
	/*
	 * Simple function to display a dummy thumbnail
	 */
  private void Getvideoid()
	{
		string dummyStr = string.Empty;
		
		//Get Thumbnail
		m_youtubeThumbnailUrl = "http://img.youtube.com/vi/" + m_youtubeVideoId +  "/0.jpg";
		// The download finishes on a later frame, so the draw below uses a texture from an earlier
		// fetch, or none.
		StartCoroutine(GetThumbnail());
		GUI.DrawTexture(new Rect(GetWidthByRatio(10), GetHeightByRatio(200), GetWidthByRatio(460), GetHeightByRatio(110)), m_youtubeThumbnailTexture);
	}
	
	string m_youtubeThumbnailUrl = string.Empty;
	
	private IEnumerator GetThumbnail()
	{
		WWW www = new WWW(m_youtubeThumbnailUrl);
		// Yielding on WWW waits until the download completes.
		yield return www;
		this.m_youtubeThumbnailTexture =  www.texture;
	}

  /// <summary>
  /// Undoes the two subscriptions made in Start.
  /// </summary>
  private void Dispose()
  {
    m_youtubeDel.MPMoviePlaybackStateCallback -= this.YoutubeCallback;

    _playVideoButton.onClick.RemoveListener(PlayVideo);
  }
}
