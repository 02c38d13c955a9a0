using System.Globalization;
using Installer.Core.Models.Enums;
using Installer.Core.Models.InfFileApiModels.Sections.DirectivesSections.Registry.AddRegistry;
using Installer.Core.Services.Readers.DevicesReader.DeviceModels;
using Installer.Core.Utilities.Logging;
using Microsoft.Win32;

namespace Installer.Core.Managers.RegistryEditorOperation;

/// <summary>
/// Reads the registry values that an INF add-registry line writes for a device. HKR stands for the device's
/// hardware key in an HW section, and for its driver key in every other section.
/// </summary>
public class RegistryEditorOperationManager
{
    private readonly IDevice _device;

    public RegistryEditorOperationManager(IDevice device)
    {
        _device = device ?? throw new ArgumentNullException(nameof(device));
    }

    public object ReadRegistryKey(AddRegistryEntry registryEntry, DDInstallSectionType sectionType)
    {
        try
        {
            string hkrPath = sectionType == DDInstallSectionType.HW
                ? string.Format(CultureInfo.InvariantCulture, Constants.HkrEnumSubPathTemplate, _device.DeviceInstancePath)
                : string.Format(CultureInfo.InvariantCulture, Constants.HkrControlSubPathTemplate, _device.DriverKey);
            string keyPath = string.IsNullOrEmpty(registryEntry.SubKey) ? hkrPath : hkrPath + "\\" + registryEntry.SubKey;

            using var key = Registry.LocalMachine.OpenSubKey(keyPath);
            return key?.GetValue(registryEntry.ValueEntryName);
        }
        catch (Exception e)
        {
            Logger.Exception(e, "Something went wrong while reading registry value of the device");
        }

        return null;
    }
}
