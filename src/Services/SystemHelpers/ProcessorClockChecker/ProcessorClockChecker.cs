/*
 * Returns the lowest non-zero MaxClockSpeed among all Win32_Processor entries: processors
 * reporting 3000 and 2800 give 2800. If none report a non-zero clock, Min on the empty sequence
 * throws, and the catch returns 0. Any WMI error also gives 0.
 */
using Installer.Core.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Installer.Core.Services.SystemHelpers.ProcessorClockChecker;

public class ProcessorClockChecker : IProcessorClockChecker
{
	public uint GetProcessorMaxClock()
	{
		try
		{
			var processorClocks = new List<uint>();
			using var searcher = new ManagementObjectSearcher("select MaxClockSpeed from Win32_Processor");
			foreach (var cpu in searcher.Get())
			{
				if (cpu == null) continue;
				// The unboxing cast requires the WMI value to be a uint. Any other type throws and
				// leads to 0.
				var clock = (uint)cpu["MaxClockSpeed"];
				if (clock == 0) continue;
				processorClocks.Add(clock);
			}
			return processorClocks.Where(s => s != 0).Min();
		}
		catch (Exception ex)
		{
			Logger.Exception(ex, "Something went wrong getting processor max clock.");
		}
		return 0;
	}
}
