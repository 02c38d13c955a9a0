namespace Installer.Core.Services.Readers.DevicesReader.DeviceHelpers.DeviceManagerApi;

/// <summary>
/// One device of a DeviceInfoSet: the SP_DEVINFO_DATA through which its properties are read.
/// </summary>
public class DeviceInfo
{
    internal DeviceInfo(DeviceInfoSet deviceInfoSet, SetupApi.SP_DEVINFO_DATA deviceInfoData)
    {
        DeviceInfoSet = deviceInfoSet;
        DeviceInfoData = deviceInfoData;
    }

    internal DeviceInfoSet DeviceInfoSet { get; }

    internal SetupApi.SP_DEVINFO_DATA DeviceInfoData;

    public Guid ClassGuid => DeviceInfoData.ClassGuid;
}
