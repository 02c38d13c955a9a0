/*
 * Checks the adapter query and the escape interface against an adapter list that the constructor
 * writes to a file. Each [adapter] block gives a LUID as low and high parts, the ids, a
 * bus/device/function address, names and three memory sizes. Only the second block has vendor id
 * 0x8086, and it is the one returned. The escape test builds on the state from that query.
 */
using System.Diagnostics;
using Installer.Core.WindowsApi.Gdi32Api;
using Xunit;

namespace Installer.Core.Tests;

public class Gdi32ApiTests
{
    public Gdi32ApiTests() => TestEnvironment.Set("GDI32_STANDIN_ADAPTERS", TestEnvironment.WriteTempFile(
        "[adapter]\nluid=0x10 0\nids=0x10de 0x2204 0x10de 0x1 0xa1\naddress=1 0 0\nadapter=Other GPU\nmemory=1 2 3\nflags=0x3\n" +
        "[adapter]\nluid=0x2a 1\nids=0x8086 0x56a0 0x1043 0x8888 0x8\naddress=3 0 1\nadapter=Sample display adapter\n" +
        "bios=Sample video BIOS\ndac=Internal\nchip=Sample graphics family\nmemory=17179869184 0 8589934592\nflags=0x3\n"));

    [Fact]
    public void KmQueryDevicesKeepsOnlyVendorAdapter()
    {
        var device = Assert.Single(Gdi32Api.KmQueryDevices()!.Value.Devices);
        // luid=0x2a 1 yields LowPart 0x2A and HighPart 1, and the ids line begins with the vendor
        // id, then the device id.
        Assert.Equal((0x8086, 0x56a0, 0x2Au, 1), ((int)device.vendor_id, (int)device.dev_id, device.luid.LowPart, device.luid.HighPart));
        Assert.Equal((3u, 0u, 1u), (device.address.bus, device.address.device, device.address.function));
        Assert.Equal(new[] { "Sample display adapter", "Sample video BIOS", "Internal", "Sample graphics family" },
            new[] { device.adapter_name, device.bios_name, device.dac_type, device.chip_type });
        var memory = device.memory;
        // The three sizes appear in the same order as on the memory= line: dedicated video,
        // dedicated system, shared system.
        Assert.Equal("17179869184 0 8589934592",
            $"{memory.dedicated_video_memory_size} {memory.dedicated_system_memory_size} {memory.shared_system_memory_size}");
    }

    [Fact]
    public void EscapeInterfaceReportsThisProcessAsGscContext()
    {
        var state = Gdi32Api.KmQueryDevices()!.Value;
        // Zero is the expected result here. state is passed by ref, and the same variable is then
        // used for the calls below.
        Assert.Equal(0, Gdi32Api.InitializeEscapeInterface(ref state));
        var count = Gdi32Api.GetNumberOfGscContexts(state);
        var contexts = Gdi32Api.GetGscContextInfo(state, count);
        using var self = Process.GetCurrentProcess();
        Assert.Equal(count, contexts.Count);
        Assert.Contains(contexts, c => c.ProcessId == Environment.ProcessId && c.ProcessName == self.ProcessName);
        // Asking for zero contexts gives an empty list.
        Assert.Empty(Gdi32Api.GetGscContextInfo(state, 0));
    }
}
