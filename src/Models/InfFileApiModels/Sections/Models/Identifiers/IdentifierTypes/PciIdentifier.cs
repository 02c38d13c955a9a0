namespace Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

/// <summary>
/// A PCI identifier such as PCI\VEN_8086&amp;DEV_56A0&amp;SUBSYS_10208086&amp;REV_08: the vendor, and where present the
/// device, subsystem and revision. Absent parts are null.
/// </summary>
public class PciIdentifier : IIdentifier
{
    private readonly string _identifier;

    public PciIdentifier(string identifier, string vendorId, string deviceId, string subsystemId, string revisionId)
    {
        _identifier = identifier;
        VendorId = vendorId;
        DeviceId = deviceId;
        SubsystemId = subsystemId;
        RevisionId = revisionId;
    }

    public string Enumerator => "PCI";

    public string VendorId { get; }

    public string DeviceId { get; }

    public string SubsystemId { get; }

    public string RevisionId { get; }

    public override string ToString() => _identifier;
}
