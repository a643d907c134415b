/*
 * One entry in a cast device list: it stores a device id, name and description, shows the name and
 * description upper-cased, and raises Clicked with itself when pressed, after which the button
 * disables itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Controls
{
    public sealed class CastSelectionButton : MonoBehaviour
    {
#region private fields

        [SerializeField] private Button _childButton;
        [SerializeField] private Text _deviceNameText;
        [SerializeField] private Text _descriptionText;
        
        private string _castDeviceId;
        private string _castDeviceName;
        private string _deviceDescription;
		/// <summary>
		/// This class only stores the flag; it changes no display or behaviour here.
		/// </summary>
		private bool _isDisconnect;

#endregion

#region properties

      public bool interactable
      {
          get { return _childButton.interactable; }
          set { _childButton.interactable = value; }
      }

      public bool IsDisconnect
	  {
		get { return _isDisconnect; }
		set { _isDisconnect = value; }
	  }

      public string CastDeviceId
      {
          get { return _castDeviceId; }

          set { _castDeviceId = value; }
      }

      public string CastDeviceName
      {
          get { return _castDeviceName; }

          // A null or empty name clears the label and disables the button, while a non-empty name
          // does not re-enable it; e.g. setting "" then "Living Room" leaves the button disabled.
          set
          {
              _castDeviceName = value;
              if (!string.IsNullOrEmpty(_castDeviceName))
              {
                  _deviceNameText.text = _castDeviceName.ToUpperInvariant();
              }
              else
              {
                  _deviceNameText.text = string.Empty;
                  _childButton.interactable = false;
              }
          }
      }

      public string DeviceDescription
      {
          get { return _deviceDescription; }

          set
          {
              _deviceDescription = value;
              if (!string.IsNullOrEmpty(_deviceDescription))
              {
                  _descriptionText.text = _deviceDescription.ToUpperInvariant();
              }
              else
              {
                  _descriptionText.text = string.Empty;
              }
          }
      }

#endregion

#region public events

      public event Action<CastSelectionButton> Clicked;

#endregion

#region teldelix engine builtin

      private void Awake()
      {
          _childButton.onClick.AddListener( OnClicked );
          
          // Starts with an empty id and a cleared description label; the name is not reset here,
          // so its label keeps its prefab text until set.
          CastDeviceId = string.Empty;
          DeviceDescription = string.Empty;
      }

#endregion

#region calbacks

      private void OnClicked()
      {
              if (Clicked != null)
              {
                  Clicked(this);
              }

              // Disabling comes after raising Clicked, so the button ends disabled even if a
              // listener set interactable to true, which blocks repeat selections.
              _childButton.interactable = false;
        }
        
#endregion
    }
}
