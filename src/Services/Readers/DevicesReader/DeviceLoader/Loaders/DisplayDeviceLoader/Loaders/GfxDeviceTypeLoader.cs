/*
 * Stores the integrated, discrete or unknown classification produced by the injected definer on
 * the display device.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.GfxDeviceTypeDefiner;
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader.Loaders;

public class GfxDeviceTypeLoader : IDisplayLoader
{
    private readonly IGfxDeviceTypeDefiner _gfxDeviceTypeDefiner;

    public GfxDeviceTypeLoader(IGfxDeviceTypeDefiner gfxDeviceTypeDefiner)
    {
        _gfxDeviceTypeDefiner = gfxDeviceTypeDefiner;
    }


    public void Load(DisplayDevice displayDevice)
    {
        if (displayDevice == null)
        {
            throw new ArgumentNullException(nameof(displayDevice));
        }

        // With GfxDeviceTypeDefiner, registry failures yield Unknown instead of an exception.
        displayDevice.GraphicsDeviceType = _gfxDeviceTypeDefiner.Define(displayDevice);
    }
}
