using System;

namespace PtxUtils
{
	public static class Platform
	{
		/// <summary>True on Linux and other Unix systems (Mono reports macOS as Unix too).</summary>
		public static bool IsLinux
		{
			get
			{
				var platform = Environment.OSVersion.Platform;
				return platform == PlatformID.Unix || platform == PlatformID.MacOSX;
			}
		}

		/// <summary>The folder the program was started from.</summary>
		public static string BaseDirectory
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}
	}
}
