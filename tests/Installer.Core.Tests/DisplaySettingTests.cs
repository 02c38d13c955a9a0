/*
 * Covers the display-mode services against a mode list read from a file. The reader lists the
 * modes and the current one, the validator accepts only listed modes, the decoder turns a mode
 * into a text code, and the setter changes the current mode. The constructor rewrites the file for
 * each test instance, so each test starts with two modes and 1920x1080x32x60 as current.
 */
using Installer.Core.Models;
using Installer.Core.Models.Enums;
using Installer.Core.Services.SpecialModeServices.DisplaySettingService;
using Installer.Core.WindowsApi.User32Api;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Installer.Core.Tests;

public class DisplaySettingTests
{
    private static readonly DisplaySetting Full = Mode(1920, 1080, 32, 60);
    private static readonly DisplaySetting Small = Mode(1280, 720, 32, 60);
    private readonly IServiceProvider _services = TestEnvironment.Services();
    /// <summary>
    /// Resolved from the provider on every access, so the check after a set reads the mode as it is
    /// at that point.
    /// </summary>
    private IDisplaySettingReader Reader => _services.GetRequiredService<IDisplaySettingReader>();

    /// <summary>
    /// Each line has the form mode=WxHxBPPxRate, and current= names the active mode, which matches
    /// the Full field.
    /// </summary>
    public DisplaySettingTests() => TestEnvironment.Set("USER32_STANDIN_DISPLAY",
        TestEnvironment.WriteTempFile("mode=1920x1080x32x60\nmode=1280x720x32x60\ncurrent=1920x1080x32x60\n"));

    private static DisplaySetting Mode(int width, int height, short bitsPerPixel, int frameRate) =>
        new() { Width = width, Height = height, BitsPerPixel = bitsPerPixel, FrameRate = frameRate };

    [Fact]
    public void ReaderListsModesAndReadsCurrentOne()
    {
        // Modes come back in file order.
        Assert.Equal(new[] { Full, Small }, Reader.EnumAvailableDisplayModes());
        Assert.Equal(Full, Reader.GetActualDisplaySetting());
    }

    [Fact]
    public void ValidatorAcceptsOnlyListedModes()
    {
        var validator = _services.GetRequiredService<IDisplaySettingValidator>();
        Assert.True(validator.IsSettingValid(Small));
        // 800x600x16x75 is absent from the file, so it is rejected.
        Assert.False(validator.IsSettingValid(Mode(800, 600, 16, 75)));
    }

    [Fact]
    public void DecoderGivesResolutionCode()
    {
        var decoder = _services.GetRequiredService<IDisplaySettingDecoder>();
        // Width, height, bits per pixel and frame rate are joined with x, and a null setting gives
        // null.
        Assert.Equal("1280x720x32x60", decoder.DecodeToResCode(Small));
        Assert.Null(decoder.DecodeToResCode(null));
    }

    [Theory]
    [InlineData(1280, 720, 32, 60, true)]
    [InlineData(800, 600, 16, 75, false)]
    public void SetterAppliesListedModeAndRestoresOldOneOtherwise(int width, int height, short bitsPerPixel, int frameRate, bool listed)
    {
        var mode = Mode(width, height, bitsPerPixel, frameRate);
        var result = _services.GetRequiredService<IDisplayResolutionSetter>().ApplyDisplaySetting(mode);
        Assert.Equal(listed, result.OperationResult == OperationResult.Success);
        // A listed mode becomes current. For an unlisted one, the result is not Success and the
        // current mode is still Full.
        Assert.Equal(listed ? mode : Full, Reader.GetActualDisplaySetting());
    }

    [Fact]
    public void WindowHelpersFindNoWindow()
    {
        // With no window present, each helper returns zero or false, and the process id out value
        // is zero.
        Assert.Equal(IntPtr.Zero, User32.SafeGetForegroundWindow());
        Assert.Equal(IntPtr.Zero, User32.SafeGetActiveWindows());
        Assert.False(User32.SafeShowWindow(IntPtr.Zero, User32.SwShow));
        Assert.Equal(0u, User32.SafeGetWindowThreadProcessId(IntPtr.Zero, out var processId));
        Assert.Equal(0, processId);
    }
}
