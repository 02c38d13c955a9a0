/*
 * Contract for applying one display setting, reported as an operation result.
 */
using Installer.Core.Models;
using Installer.Core.Models.Results;

namespace Installer.Core.Services.SpecialModeServices.DisplaySettingService;

public interface IDisplayResolutionSetter
{
	IOperationResult ApplyDisplaySetting(DisplaySetting setting);
}
