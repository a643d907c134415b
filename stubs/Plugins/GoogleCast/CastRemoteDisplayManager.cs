// Stand-in for the Google Cast Remote Display plug-in (Google.Cast.RemoteDisplay): the scene's display
// manager. Devices come from the setting DALVATIA_CAST_DEVICES ("id1=Living Room TV;id2=Kitchen=offline", none by
// default; a third part is the device's status); selecting one starts a session a frame later, unless the device is
// offline (it never answers); stopping ends it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Google.Cast.RemoteDisplay
{
	public class CastDevice
	{
		public CastDevice(string deviceId, string deviceName, string status)
		{
			DeviceId = deviceId;
			DeviceName = deviceName;
			Status = status;
		}

		public string DeviceId { get; private set; }
		public string DeviceName { get; private set; }
		public string Status { get; private set; }
	}

	public class CastError
	{
		public CastError(string errorCode, string message)
		{
			ErrorCode = errorCode;
			Message = message;
		}

		public string ErrorCode { get; private set; }
		public string Message { get; private set; }
	}

	[Serializable]
	public class CastRemoteDisplayManagerEvent : UnityEvent<CastRemoteDisplayManager>
	{
	}

	public class CastRemoteDisplayManager : MonoBehaviour
	{
		public CastRemoteDisplayManagerEvent CastDevicesUpdatedEvent = new CastRemoteDisplayManagerEvent();
		public CastRemoteDisplayManagerEvent RemoteDisplaySessionStartEvent = new CastRemoteDisplayManagerEvent();
		public CastRemoteDisplayManagerEvent RemoteDisplaySessionEndEvent = new CastRemoteDisplayManagerEvent();
		public CastRemoteDisplayManagerEvent RemoteDisplayErrorEvent = new CastRemoteDisplayManagerEvent();

		readonly List<CastDevice> _devices = new List<CastDevice>();
		CastDevice _selected;
		bool _casting;
		CastError _lastError;

		void Awake()
		{
			string setting = Environment.GetEnvironmentVariable("DALVATIA_CAST_DEVICES") ?? string.Empty;
			foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(new[] { '=' }, 3);
				string id = parts[0].Trim();
				if (id.Length > 0) _devices.Add(new CastDevice(id, parts.Length > 1 ? parts[1].Trim() : id, parts.Length > 2 ? parts[2].Trim() : string.Empty));
			}
		}

		void Start()
		{
			CastDevicesUpdatedEvent.Invoke(this);
		}

		public IList<CastDevice> GetCastDevices()
		{
			return new List<CastDevice>(_devices);
		}

		public CastDevice GetSelectedCastDevice()
		{
			return _selected;
		}

		public bool IsCasting()
		{
			return _casting;
		}

		public CastError GetLastError()
		{
			return _lastError;
		}

		public void SelectCastDevice(string deviceId)
		{
			CastDevice device = _devices.Find(d => d.DeviceId == deviceId);
			if (device == null)
			{
				_lastError = new CastError("DEVICE_NOT_FOUND", "No cast device with id " + deviceId);
				RemoteDisplayErrorEvent.Invoke(this);
				return;
			}
			StopRemoteDisplaySession();
			_selected = device;
			if (device.Status != "offline") StartCoroutine(StartSession(device));
		}

		IEnumerator StartSession(CastDevice device)
		{
			yield return null;
			_casting = true;
			Debug.Log("Cast: remote display session started on " + device.DeviceName);
			RemoteDisplaySessionStartEvent.Invoke(this);
		}

		public void StopRemoteDisplaySession()
		{
			StopAllCoroutines();
			_selected = null;
			if (!_casting) return;
			_casting = false;
			Debug.Log("Cast: remote display session ended");
			RemoteDisplaySessionEndEvent.Invoke(this);
		}
	}
}
