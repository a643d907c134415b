/*
 * Decides once, in Initialize, whether the running Android device can cast, by matching the device
 * model and OS strings against fixed lists. It forwards Google Play Services checks and updates to
 * a Java helper class. Initialize must run before DoesDeviceMeetRequirements or
 * ResolveRequirements, which use the Java class it creates.
 */
using System;
using UnityEngine;

namespace Teldelix.Dalvatia.Cast.Internal
{
	internal sealed class AndroidCastService : ICastService
	{
		static readonly string[] ProblemDeviceModels = { "sm-t" };
		static readonly string[] UnsupportedDeviceModels = { "lg-d820", "lg-d821", "me370t" };
		static readonly string[] UnsupportedMarshmallowDeviceModels = { "nexus 5", "nexus 7" };

		static readonly string MarshmallowOS = "Android OS 6.0";
		static readonly string MarshmallowOS_Post = "Android OS 6.0.";

		const string GooglePlayServicesUpdaterClass = "com.teldelix.googleplayservicesupdater.GPSUpdater";
		AndroidJavaClass _gpsUpdater;
		bool _isAProblemDevice;
		bool _isSupported = true;

		public bool IsSupported()
		{
			return _isSupported;
		}

		public bool IsAProblemDevice()
		{
			return _isAProblemDevice;
		}

		public void Initialize()
		{
			_gpsUpdater = new AndroidJavaClass(GooglePlayServicesUpdaterClass);

			// Determine if the device is supported.
			string deviceModel = SystemInfo.deviceModel.ToLower();
			// True when the lowercased model contains none of the listed entries.
			bool unsupportedModel = !Array.Exists(UnsupportedDeviceModels, d => deviceModel.Contains(d.ToLower()));

			string os = SystemInfo.operatingSystem;
			// False for any model containing "nexus 5" or "nexus 7". A "Nexus 5X" also contains
			// "nexus 5", which is why the test below names it explicitly.
			bool passedMarshmallow = !Array.Exists(UnsupportedMarshmallowDeviceModels, d => deviceModel.Contains(d.ToLower()));
			// Nexus 5X has marshmallow but all others are unsupported
			bool unsupportedMarshmallow = passedMarshmallow 
											|| !os.Contains(MarshmallowOS) 
											|| os.Contains(MarshmallowOS_Post);		// we need to check for "Android OS 6.0.1" as it contains "Android OS 6.0"

			// Example: a Nexus 7 whose OS string contains "Android OS 6.0" but not "Android OS
			// 6.0." makes all three parts of the or false, so it is unsupported; the same device
			// on 6.0.1 is supported.
			_isSupported = unsupportedModel && (unsupportedMarshmallow || deviceModel.Contains("nexus 5x"));

			
			// Unsupported devices return here, leaving _isAProblemDevice false.
			if (!_isSupported) return;


			// Determine if the device is a "problem device".
			_isAProblemDevice = Array.Exists(ProblemDeviceModels, d => deviceModel.Contains(d));
		}

		public bool DoesDeviceMeetRequirements()
		{
			return _gpsUpdater.CallStatic<bool>("checkGooglePlayServicesAvailable");
		}

		public void ResolveRequirements()
		{
			_gpsUpdater.CallStatic("updateGooglePlayServices");
		}
	}
}
