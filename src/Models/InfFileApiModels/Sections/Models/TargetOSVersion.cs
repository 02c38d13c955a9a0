namespace Installer.Core.Models.InfFileApiModels.Sections.Models;

/// <summary>
/// The version, product type and build parts of a models section decoration NT[Architecture][.[OSMajorVersion][.[OSMinorVersion][.[ProductType]
/// [.[SuiteMask][.[BuildNumber]]]]]]; a part that is left out is empty.
/// </summary>
public class TargetOSVersion
{
    public TargetOSVersion(string decoration)
    {
        var parts = decoration.Split(Constants.TargetOsVersionSeparator);
        string Part(int index) => index < parts.Length ? parts[index].Trim() : string.Empty;

        OSMajorVersion = Part(1);
        OSMinorVersion = Part(2);
        ProductType = Part(3);
        BuildNumber = Part(5);
    }

    public string OSMajorVersion { get; }

    public string OSMinorVersion { get; }

    public string ProductType { get; }

    public string BuildNumber { get; }
}
