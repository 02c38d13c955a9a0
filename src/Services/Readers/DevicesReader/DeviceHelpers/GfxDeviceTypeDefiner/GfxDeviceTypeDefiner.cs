/*
 * Classifies a display device as integrated, discrete or unknown from the InstallDrvType DWORD
 * under the device's HKR key, read through a RegistryEditorOperationManager built for that device.
 * A missing value or 0 means integrated, 1 means discrete, and any other value gives Unknown.
 * Exceptions are logged and also give Unknown, so callers never see a throw from Define.
 */
using Installer.Core.Managers.RegistryEditorOperation;
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Directives;
using Installer.Core.Models.InfFileApiModels.Sections.DirectivesSections.Registry.AddRegistry;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.GfxDeviceTypeDefiner;

public class GfxDeviceTypeDefiner : IGfxDeviceTypeDefiner
{
    /// <summary>
    /// Built once and shared by every call. Its fields follow INF AddReg order: root, empty subkey,
    /// value name, type, value.
    /// </summary>
    private static readonly AddRegistryEntry
        InstallDrvTypeRegEntry = new AddRegistryEntry(new DirectiveBase(string.Empty, string.Empty,
            new List<string>()
            {
                "HKR", string.Empty, "InstallDrvType", "%REG_DWORD%", "0"
            }));

    public GfxDeviceType Define(IDevice device)
    {
        try
        {
            var registryEditorOperationManager = new RegistryEditorOperationManager(device);
            var installDrvType =registryEditorOperationManager
                .ReadRegistryKey(InstallDrvTypeRegEntry, DDInstallSectionType.Main);

            // A null read result is handled exactly like 0.
            switch (installDrvType)
            {
                case null:
                case 0: return GfxDeviceType.Integrated;
                case 1: return GfxDeviceType.Discrete;
                default:
                    return GfxDeviceType.Unknown;
            }
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while defining graphics device type.");
        }

        // Reached only after the catch has logged an exception.
        return GfxDeviceType.Unknown;
    }
}
