/*
 * Applies a requested display mode and rolls back on failure. It snapshots the current mode
 * through the injected reader, then applies the new one. If that does not return Success and a
 * snapshot exists, it re-applies the snapshot. The result of the new setting is returned even
 * after recovery, so callers still see the failure. Any exception, including a null setting,
 * becomes a FailureButContinue result with no reboot.
 */
using Installer.Core.Models;
using Installer.Core.Models.Enums;
using Installer.Core.Models.Results;
using Installer.Core.Utilities;
using Installer.Core.Utilities.Logging;
using Installer.Core.WindowsApi.User32Api;
using System;

namespace Installer.Core.Services.SpecialModeServices.DisplaySettingService;

public class DisplayResolutionSetter : IDisplayResolutionSetter
{
	private readonly IDisplaySettingReader _displaySettingReader;

	public DisplayResolutionSetter(IDisplaySettingReader displaySettingReader)
	{
		_displaySettingReader = displaySettingReader ?? throw new ArgumentNullException(nameof(displaySettingReader));
	}

	public IOperationResult ApplyDisplaySetting(DisplaySetting setting)
	{
		try
		{
			if(setting == null) throw new ArgumentNullException(nameof(setting));
			// The snapshot must be taken before ApplySetting runs, or recovery would only re-apply
			// the requested mode.
			var currentDisplaySetting = _displaySettingReader.GetActualDisplaySetting();
			Logger.Message($"Applying display setting: {setting}.");
			var resultsFromSettingNewValue = ApplySetting(setting);

			// Recovery is skipped when the reader could not capture the current mode and returned
			// null.
			if (resultsFromSettingNewValue.OperationResult != OperationResult.Success && currentDisplaySetting != null)
			{
				Logger.Message("The new settings could not be applied. Recovering old...");
				var resultsFromRecovery = ApplySetting(currentDisplaySetting);
				LogRecoveryResult(resultsFromRecovery);
			}
			LogGeneralResult(resultsFromSettingNewValue);
			return resultsFromSettingNewValue;
		}
		catch(Exception ex)
		{
			Logger.Exception(ex, "Something went wrong while applying display settings");
		}
		return ResultHelpers.GetGeneralResult(OperationResult.FailureButContinue, RebootType.NoReboot, "Something went wrong while applying display setting");
	}

    private static void LogRecoveryResult(IOperationResult operationResult)
	{
		Logger.Message(operationResult.OperationResult == OperationResult.Success
			? "Recovering old settings has been successful."
			: "Recovering old settings has failed.");
	}

	private static void LogGeneralResult(IOperationResult operationResult)
	{
		Logger.Message(operationResult.OperationResult == OperationResult.Success
			? "Display setting change was successful."
			: "Display setting change was failed.");
	}

	/// <summary>
	/// Passes width, height, bits per pixel and frame rate straight to
	/// User32.SafeChangeDisplaySettings and returns its result unchanged.
	/// </summary>
	private static IOperationResult ApplySetting(DisplaySetting setting)
	{
		return User32.SafeChangeDisplaySettings(setting.Width, setting.Height, setting.BitsPerPixel, setting.FrameRate);
	}
}
