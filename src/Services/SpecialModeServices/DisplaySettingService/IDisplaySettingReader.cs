/*
 * Contract that lists the available display modes and gives the current setting, which may be
 * null.
 */
using Installer.Core.Models;

namespace Installer.Core.Services.SpecialModeServices.DisplaySettingService;

public interface IDisplaySettingReader
{
	ICollection<DisplaySetting> EnumAvailableDisplayModes();

	DisplaySetting? GetActualDisplaySetting();
}
