using System.Collections.Generic;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Audio;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI.Controls;
using UnityEngine;
using Teldelix.Combustion.Localization;
using Google.Cast.RemoteDisplay;

public class CastSettingsView : Teldelix.Dalvatia.UI.BlurredAnimatedView
{
    [SerializeField]
    private UnityEngine.UI.Button _stopButton;

    [SerializeField]
    private UnityEngine.UI.Button _closeButton;

    [SerializeField]
    private UnityEngine.UI.Slider _volumeSlider;

    [SerializeField]
    private UnityEngine.UI.Slider _safeZoneSlider;

    [SerializeField]
    private UnityEngine.UI.Text _chromecastTitle;

    private CastDevice _device;

    /// <summary>
    /// Event that is fired when the user requests to (dis)connect to a casting device.
    /// </summary>
    public event System.Action StopCasting;

    private Teldelix.Dalvatia.Audio.AudioManager _audioManager;

    private Teldelix.Combustion.Managers.ViewManager _viewManager;

    private List<Layer> _castLayers;

    public CastDevice CastDevice { get { return _device; } set { _device = value; _chromecastTitle.text = _device.DeviceName; } }

    protected override void OnViewAwake()
    {
        base.OnViewAwake();

        _audioManager = SingletonMonoBehaviour<GameController>.Instance.AudioManager;

        _stopButton.onClick.AddListener(OnStopClick);

        _closeButton.onClick.AddListener(OnCloseClick);

        // The single cast volume slider starts at the mean of the two channels, e.g. sfx 0.4 and
        // music 0.8 give 0.6; moving it then sets both channels to the same value. The listener
        // is added after the start value is set, so opening the view changes neither channel.
        float volume = (_audioManager.GetFloatValue("gameplaySfxVolume") + _audioManager.GetFloatValue("musicVolume")) / 2;

        _volumeSlider.value = volume;

        _volumeSlider.onValueChanged.AddListener(OnVolumeSliderChange);

        _safeZoneSlider.onValueChanged.AddListener(OnSafeZoneSliderChange);

        _viewManager = SingletonMonoBehaviour<GameController>.Instance.ViewManager;

        _castLayers = new List<Layer>();

        // These four layers are scaled together by the safe-zone slider; a missing layer name
        // would leave a null entry that fails when the slider moves.
        _castLayers.Add(_viewManager.GetLayer("CastHUD"));
        _castLayers.Add(_viewManager.GetLayer("CastLoading"));
        _castLayers.Add(_viewManager.GetLayer("CastModals"));
        _castLayers.Add(_viewManager.GetLayer("CastScreens"));

        float startValue;
        // Defaults to 1.0, meaning unscaled cast layers when no margin has been saved.
        SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetFloat(GameDefines.UserData.CAST_SAFE_ZONE, out startValue, 1.0f);

        // Setting the value may raise onValueChanged, which applies the saved scale to the cast
        // layers immediately.
        _safeZoneSlider.value = startValue;

        LocalyticsManager.TagScreen("Cast Settings");
    }

    protected override void OnViewDestroy()
    {
        _stopButton.onClick.RemoveListener(OnStopClick);
        _closeButton.onClick.RemoveListener(OnCloseClick);

        _volumeSlider.onValueChanged.RemoveListener(OnVolumeSliderChange);

        base.OnViewDestroy();
    }

    private void OnVolumeSliderChange(float newValue)
    {
        _audioManager.SetFloatValue("musicVolume", newValue);
        _audioManager.SetFloatValue("gameplaySfxVolume", newValue);
    }

    private void OnSafeZoneSliderChange(float newValue)
    {
        for (int i = 0; i < _castLayers.Count; i++)
        {
            // Z stays 1 so only the on-screen width and height shrink; a value of 0.9 draws the
            // cast UI at 90% size, leaving a margin on each side.
            _castLayers[i].gameObject.transform.localScale = new Vector3(newValue, newValue, 1);
        }
    }

    private void OnStopClick()
    {
        // The margin is persisted only when the view is left through Stop or Close, not on each
        // slider change.
        SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetFloat(GameDefines.UserData.CAST_SAFE_ZONE, _safeZoneSlider.value);

        if (StopCasting != null)
        {
            StopCasting();
        }

        Close();
    }

    private void OnCloseClick()
    {
        SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetFloat(GameDefines.UserData.CAST_SAFE_ZONE, _safeZoneSlider.value);
        Close();
    }
}
