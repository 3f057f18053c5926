// Stands in for the Xam.Plugin.DeviceInfo package (Plugin.DeviceInfo.CrossDeviceInfo and
// Plugin.DeviceInfo.Abstractions.IDeviceInfo), as Utilities/DeviceDetector.cs reads the system
// version. The values are read from the running system (Environment.OSVersion).
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
	public interface IDeviceInfo
	{
		/// <summary>
		/// The system version as the system words it.
		/// </summary>
		string Version { get; }

		/// <summary>
		/// The system version as numbers.
		/// </summary>
		Version VersionNumber { get; }
	}
}

namespace Plugin.DeviceInfo
{
	public static class CrossDeviceInfo
	{
		private static readonly IDeviceInfo current = new DeviceInfoImplementation();

		public static IDeviceInfo Current
		{
			get { return current; }
		}

		private class DeviceInfoImplementation : IDeviceInfo
		{
			public string Version
			{
				get { return Environment.OSVersion.VersionString; }
			}

			public Version VersionNumber
			{
				get { return Environment.OSVersion.Version; }
			}
		}
	}
}
