/*
 * Contract that returns a BitLocker protection status, or null.
 */
using Installer.Core.Models.Enums;

namespace Installer.Core.Services.SystemHelpers.BitlockerStatusChecker;

public interface IBitlockerStatusChecker
{
	ProtectionStatus? GetBitlockerStatus();
}
