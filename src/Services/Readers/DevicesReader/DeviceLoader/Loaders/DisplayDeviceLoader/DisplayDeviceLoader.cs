/*
 * Handles devices of the Display setup class. It checks that the device is a DisplayDevice and
 * then runs every injected IDisplayLoader on it in enumeration order.
 */
using Installer.Core.Services.Readers.DevicesReader.DeviceDrivers.BaseData;
using Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader.Loaders;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;

namespace
    Installer.Core.Services.Readers.DevicesReader.DeviceLoader.Loaders.DisplayDeviceLoader;

public class DisplayDeviceLoader : ILoader
{
    private readonly IEnumerable<IDisplayLoader> _displayLoaders;

    public DisplayDeviceLoader(IEnumerable<IDisplayLoader> displayLoaders)
    {
        _displayLoaders = displayLoaders;
    }

    /// <summary>
    /// Identifies which setup class this loader serves.
    /// </summary>
    public Models.Enums.DeviceSetupClassType LoaderTarget =>
        Models.Enums.DeviceSetupClassType.Display;



    public void Load(IDevice device)
    {
        try
        {
            // A null device also fails this pattern test, so null produces an ArgumentException
            // that the catch logs and rethrows.
            if (device is not DisplayDevice displayDevice)
            {
                throw new ArgumentException("The provided device is in wrong format.");
            }

            // The first display loader that throws stops the rest.
            foreach (var gfxLoader in _displayLoaders)
            {
                gfxLoader.Load(displayDevice);
            }
        }
        catch(Exception e)
        {
            Logger.Exception(e, "Something went wrong while loading \"DisplayDevice\".");
            throw;
        }
    }
}
