/*
 * Queries WMI for encryptable volumes and returns the protection status of the first volume whose
 * GetProtectionStatus call yields a value defined in ProtectionStatus. Each volume is re-bound
 * through a DeviceID object path, and errors on a single volume are skipped. If no volume yields a
 * defined value, or the query itself fails, PROTECTION_UNKNOWN is returned. So despite the
 * nullable return type, every path returns a value.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Utilities.Logging;
using System;
using System.Linq;
using System.Management;

namespace Installer.Core.Services.SystemHelpers.BitlockerStatusChecker;

internal class BitlockerStatusChecker : IBitlockerStatusChecker
{
	public ProtectionStatus? GetBitlockerStatus()
	{
		try
		{
			// WMI: Check for BitLocker driver volume
			const string wmiNamespace = @"root\cimv2\Security\MicrosoftVolumeEncryption";
			const string className = "Win32_EncryptableVolume";
			const string query = $"SELECT * FROM {className}";

			using var searcher = new ManagementObjectSearcher(wmiNamespace, query);

			foreach (var volumeObject in searcher.Get().OfType<ManagementObject>())
			{
				try
				{
					// Backslashes are doubled because WMI object path literals escape them inside
					// quoted key values.
					var deviceId = volumeObject["DeviceID"]?.ToString().Replace(@"\", @"\\");
					var path = $"{className}.DeviceID='{deviceId}'";

					using var volume = new ManagementObject(wmiNamespace, path, null);

					var methodResult = volume.InvokeMethod("GetProtectionStatus", null, null);
					if (methodResult?["ProtectionStatus"] == null) continue;

					// Non-numeric values, or numbers outside the enum, are ignored and the next
					// volume is tried.
					if (int.TryParse(methodResult["ProtectionStatus"].ToString(), out var protectionValue)
						&& Enum.IsDefined(typeof(ProtectionStatus), protectionValue))
					{
						return (ProtectionStatus)protectionValue;
					}
				}
				catch (Exception)
				{
					// Ignore errors for a single record
				}
			}
		}
		catch (Exception ex)
		{
			Logger.Exception(ex, "Something went wrong while checking if bitlocker is enabled.");
		}
		return ProtectionStatus.PROTECTION_UNKNOWN;
	}
}
