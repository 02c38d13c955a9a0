/*
 * Treats a setting as valid only if it equals one of the modes the reader enumerates. The outcome
 * therefore depends on how DisplaySetting defines Equals. A null setting, an empty enumeration or
 * any exception gives false.
 */
using Installer.Core.Models;
using Installer.Core.Utilities.Logging;
using System;
using System.Linq;

namespace Installer.Core.Services.SpecialModeServices.DisplaySettingService;

public class DisplaySettingValidator : IDisplaySettingValidator
{
	private readonly IDisplaySettingReader _displaySettingReader;

	public DisplaySettingValidator(IDisplaySettingReader displaySettingReader)
	{
		_displaySettingReader = displaySettingReader ?? throw new ArgumentNullException(nameof(displaySettingReader));
	}
	
	public bool IsSettingValid(DisplaySetting setting)
	{
		try
		{
			if (setting == null) throw new ArgumentNullException(nameof(setting));
			var availableModes = _displaySettingReader.EnumAvailableDisplayModes();
			return availableModes.Any(setting.Equals);
		}
		catch (Exception ex)
		{
			Logger.Exception(ex, "Something went wrong while validating display setting");
		} 
		return false;
	}
}
