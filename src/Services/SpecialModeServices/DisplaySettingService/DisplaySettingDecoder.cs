/*
 * Joins width, height, bits per pixel and frame rate with 'x', so 1920, 1080, 32 and 60 give
 * "1920x1080x32x60". A null setting or any exception gives null.
 */
using Installer.Core.Models;
using Installer.Core.Utilities.Logging;
using System;

namespace Installer.Core.Services.SpecialModeServices.DisplaySettingService;
public class DisplaySettingDecoder : IDisplaySettingDecoder
{
	public string? DecodeToResCode(DisplaySetting setting)
	{
		try
		{
			return setting == null
				? null
				: string.Join('x', setting.Width, setting.Height, setting.BitsPerPixel, setting.FrameRate);
		}
		catch (Exception e)
		{
			Logger.Exception(e, "Something went wrong while decoding display setting code.");
		}
		return null;
	}
}
