/*
 * Reports the media player as installed when either of two component subkeys under the
 * machine-wide Active Setup Installed Components key has IsInstalled equal to 1. Missing keys,
 * missing values or any exception yield false.
 */
using Installer.Core.Utilities.Logging;
using Microsoft.Win32;
using System;

namespace Installer.Core.Services.SystemHelpers.MediaPlayerExistenceChecker;

public class MediaPlayerExistenceChecker : IMediaPlayerExistenceChecker
{
	public bool MediaPlayerExists()
	{
		try
		{
			var wmpComponentKeys = new[]
			{
				"{22d6f312-b0f6-11d0-94ab-0080c74c7e95}",
                "{6BF52A52-394A-11d3-B153-00C04F79FAA6}"
            };

			using var baseKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Active Setup\Installed Components");
			if (baseKey == null) return false;

			foreach (var wmpComponentKey in wmpComponentKeys)
			{
				using var componentSubKey = baseKey.OpenSubKey(wmpComponentKey);
				if (componentSubKey == null) continue;
				// A missing value defaults to 0. A value stored as a non-integer type makes the
				// cast throw, which is caught below and gives false.
				var isInstalled = (int)(componentSubKey.GetValue("IsInstalled", 0) ?? 0);
				if (isInstalled == 1)
					return true;
			}
		}
		catch (Exception ex)
		{
			Logger.Exception(ex, "Something went wrong while checking if Windows Media Player exists.");
		}

		return false;
	}
}
