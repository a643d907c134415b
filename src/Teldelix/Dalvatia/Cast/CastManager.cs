/*
 * Wraps the scene's Google Cast remote display manager and a platform cast service behind one
 * object that lists devices, starts and stops casting and reports device support. The constructor
 * finds the CastRemoteDisplayManager and subscribes to its events. It also gets a countdown timer
 * from AppController and initializes an AndroidCastService. Starting a cast arms the timer. A
 * session start stops it, while its expiry stops the session and raises CastingTimedOut. OnDispose
 * undoes the subscriptions and timer registration and clears every public event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Google.Cast.RemoteDisplay;
using Teldelix.Combustion;
using Teldelix.Dalvatia.Cast.Internal;

namespace Teldelix.Dalvatia.Cast
{
	public sealed class CastManager : BaseManager
	{
		/// <summary>
		/// Passed to the timer's Restore on each connection attempt; if no session starts before it
		/// runs out, the attempt is abandoned.
		/// </summary>
		const float ConnectionTimeout = 10.0f;

		public event Action<IList<CastDevice>> DeviceListUpdated;
		public event Action CastingStarted;
		public event Action CastingEnded;
		public event Action CastingTimedOut;

		public IList<CastDevice> CastDevices
		{
			get { return _displayManager.GetCastDevices(); }
		}

		public CastDevice CurrentCastDevice
		{
			get { return _displayManager.GetSelectedCastDevice(); }
		}

		public bool IsCasting
		{
			get
			{
				// Returns false once OnDispose has cleared the display manager.
				if (ReferenceEquals(_displayManager, null)) return false;
				return _displayManager.IsCasting();
			}
		}

		ICastService _castService;

		CastRemoteDisplayManager _displayManager = null;
		AppController _appController;
		CountdownTimer _timeoutTimer;

		CastError _lastError;

		public CastManager() :
			base()
		{
			// A CastRemoteDisplayManager must already exist in the scene, since its events are
			// subscribed right below.
			_displayManager = UnityEngine.Object.FindObjectOfType<CastRemoteDisplayManager>();

			_displayManager.CastDevicesUpdatedEvent.AddListener(OnDeviceListUpdated);
			_displayManager.RemoteDisplaySessionStartEvent.AddListener(OnSessionStarted);
			_displayManager.RemoteDisplaySessionEndEvent.AddListener(OnSessionEnded);
			_displayManager.RemoteDisplayErrorEvent.AddListener(OnRemoteDisplayError);

			_appController = AppController.Instance;

			// The timer is registered with AppController, so OnDispose removes it there by ID.
			_timeoutTimer = _appController.CreateTimer(Timer.CountdownTimer) as CountdownTimer;
			_timeoutTimer.Completed += OnTimeoutCompleted;

			_castService = new AndroidCastService();
			_castService.Initialize();
		}
		
		protected override void OnDispose ()
		{
			if (_displayManager != null)
			{
				_displayManager.CastDevicesUpdatedEvent.RemoveListener(OnDeviceListUpdated);
				_displayManager.RemoteDisplaySessionStartEvent.RemoveListener(OnSessionStarted);
				_displayManager.RemoteDisplaySessionEndEvent.RemoveListener(OnSessionEnded);
				_displayManager.RemoteDisplayErrorEvent.RemoveListener(OnRemoteDisplayError);
				_displayManager = null;
			}

			if (_timeoutTimer != null)
			{
				_timeoutTimer.Stop();
				_timeoutTimer.Completed -= OnTimeoutCompleted;
			}

			if (_appController != null)
			{
				_appController.RemoveTimer(_timeoutTimer.ID);
				_appController = null;
			}

			DeviceListUpdated = null;
			CastingStarted = null;
			CastingEnded = null;
			CastingTimedOut = null;
		}

		public void Activate()
		{
			if (_displayManager != null)
			{
				_displayManager.gameObject.SetActive(true);
			}
		}

		public void Deactivate()
		{
			if (_displayManager != null)
			{
				_displayManager.gameObject.SetActive(false);
			}
		}		

		public bool DoesDeviceRequireWarning()
		{
			return _castService.IsAProblemDevice();
		}

		public bool IsDeviceSupported()
		{
			return _castService.IsSupported();
		}

		public bool DoesDeviceMeetRequirements()
		{
			return _castService.DoesDeviceMeetRequirements();
		}

		public void ResolveRequirements()
		{
			_castService.ResolveRequirements();
		}
		
		/// <summary>
		/// Succeeds only when the ID matches a device in the current list. The timeout is armed
		/// before SelectCastDevice, so an attempt that never produces a session start still ends
		/// through OnTimeoutCompleted. Null, empty or unknown IDs return false without touching the
		/// timer.
		/// </summary>
		public bool StartCastingOnDevice(string deviceId)
		{
			if (string.IsNullOrEmpty(deviceId)) return false;

			var devices = _displayManager.GetCastDevices();
			foreach(var device in devices)
			{
				if (!device.DeviceId.Equals(deviceId)) continue;

				_timeoutTimer.Restore(ConnectionTimeout);
				_timeoutTimer.Start();
				

				_displayManager.SelectCastDevice(deviceId);
				return true;
			}

			return false;
		}

		public void StopCasting()
		{
			if (!IsCasting) return;

			_displayManager.StopRemoteDisplaySession();
		}

		/// <summary>
		/// Runs when no session started in time. The session is stopped and the timer reset before
		/// listeners hear CastingTimedOut, so the next attempt starts clean.
		/// </summary>
		void OnTimeoutCompleted (CountdownTimer timer)
		{
			_displayManager.StopRemoteDisplaySession();

			_timeoutTimer.Reset();

			if (CastingTimedOut != null) CastingTimedOut();
		}

	    void OnSessionStarted(CastRemoteDisplayManager displayManager)
	    {
			LocalyticsManager.TagEvent("PlayonTV_Success");

			// Stopping the timer here keeps OnTimeoutCompleted from tearing down a session that
			// did connect.
			_timeoutTimer.Stop();

			if (CastingStarted != null) CastingStarted();
	    }

		void OnSessionEnded(CastRemoteDisplayManager displayManager)
		{
			_timeoutTimer.Stop();
			_timeoutTimer.Reset();

			if (CastingEnded != null) CastingEnded();
		}

		void OnRemoteDisplayError(CastRemoteDisplayManager displayManager)
		{
			_lastError = displayManager.GetLastError();
		}

		void OnDeviceListUpdated(CastRemoteDisplayManager displayManager)
		{
			if (DeviceListUpdated != null)
			{
				DeviceListUpdated(displayManager.GetCastDevices());
			}
		}
	}
}
