namespace Installer.Core.Models;

/// <summary>
/// One display mode: resolution, colour depth and refresh rate.
/// </summary>
public record DisplaySetting
{
    public int Width { get; set; }

    public int Height { get; set; }

    public short BitsPerPixel { get; set; }

    public int FrameRate { get; set; }

    public override string ToString() => $"{Width}x{Height}, {BitsPerPixel} bits per pixel, {FrameRate} Hz";
}
