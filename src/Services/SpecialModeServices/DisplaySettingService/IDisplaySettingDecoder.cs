/*
 * Contract that turns a display setting into a resolution code string, or null.
 */
using Installer.Core.Models;

namespace Installer.Core.Services.SpecialModeServices.DisplaySettingService;

public interface IDisplaySettingDecoder
{
	string? DecodeToResCode(DisplaySetting setting);
}
