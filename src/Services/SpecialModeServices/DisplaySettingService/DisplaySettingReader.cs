/*
 * Reads display modes of the default device by passing a null device name to
 * User32.SafeEnumDisplaySettings. Each returned DEVMODE1 is mapped to a DisplaySetting with the
 * same four fields. Enumeration passes increasing mode indices until the call returns false.
 * Reading the current mode passes EnumCurrentSettings as the index instead. Failures give an empty
 * list or null.
 */
using Installer.Core.Models;
using Installer.Core.Utilities.Logging;
using Installer.Core.WindowsApi.User32Api;
using System;
using System.Collections.Generic;

namespace Installer.Core.Services.SpecialModeServices.DisplaySettingService;
public class DisplaySettingReader : IDisplaySettingReader
{
	public ICollection<DisplaySetting> EnumAvailableDisplayModes()
	{
		try
		{
			// One structure is reused for every index, but each pass copies its fields into a new
			// DisplaySetting, so list entries do not share state.
			var dev = new User32.DEVMODE1();
			var i = 0;
			var retVal = new List<DisplaySetting>();
			while (User32.SafeEnumDisplaySettings(null, i, ref dev))
			{
				retVal.Add(new()
				{
					Width = dev.dmPelsWidth,
					Height = dev.dmPelsHeight,
					BitsPerPixel = dev.dmBitsPerPel,
					FrameRate = dev.dmDisplayFrequency,
				});
				i++;
			}
			return retVal;
		}
		catch (Exception e)
		{
			Logger.Exception(e, "Something went wrong while enumerating available display modes.");
		}
		return new List<DisplaySetting>();
	}


	public DisplaySetting? GetActualDisplaySetting()
	{
		try
		{
			Logger.Message("Setting display current settings.");
			var dev = new User32.DEVMODE1();
			var result = User32.SafeEnumDisplaySettings(null, User32.EnumCurrentSettings, ref dev);
			// The setting is built before the result is checked, so its fields may come from an
			// unfilled structure. It is only returned when the call succeeded.
			var actualDisplaySetting = new DisplaySetting()
			{
				Width = dev.dmPelsWidth,
				Height = dev.dmPelsHeight,
				BitsPerPixel = dev.dmBitsPerPel,
				FrameRate = dev.dmDisplayFrequency
			};
			Logger.Message(result ? "Setting current settings was successful." : "Setting current settings was failed.");
			return result ? actualDisplaySetting : null;
		}
		catch (Exception e)
		{
			Logger.Exception(e, "Something went wrong while getting actual display settings");
		}
		return null;
	}
}
