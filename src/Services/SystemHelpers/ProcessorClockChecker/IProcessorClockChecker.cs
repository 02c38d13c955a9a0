/*
 * Contract that returns the processor's maximum clock as an unsigned integer.
 */
namespace Installer.Core.Services.SystemHelpers.ProcessorClockChecker;

public interface IProcessorClockChecker
{
	uint GetProcessorMaxClock();
}
