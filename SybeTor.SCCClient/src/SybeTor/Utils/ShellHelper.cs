using System;
using System.Diagnostics;

namespace SybeTor.Utils
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ShellHelper
	{
		/// <summary>
		/// Start info that opens a file with the system's handler for it: the shell on Windows,
		/// xdg-open elsewhere.
		/// </summary>
		public static ProcessStartInfo OpenInfo(string path)
		{
			ProcessStartInfo info = Environment.OSVersion.Platform == PlatformID.Unix ?
				new ProcessStartInfo("xdg-open", "\"" + path + "\"") : new ProcessStartInfo(path);

			info.UseShellExecute = true;
			info.Verb = "open";
			return info;
		}
	}
}
