/*
 * Contract for a parsed device identifier, exposing its enumerator and its full text.
 */
namespace Installer.Core.Models.InfFileApiModels.Sections.Models.Identifiers.IdentifierTypes;

/// <summary>
/// This interface represents an identifier. The identifier is a string that consists of three parts separated
/// by the backslash "\". The first part is the enumerator, the second part is the system's identifier and
/// the third part is a string containing the instance number and possibly other dependent parameters.
/// Examples:
/// 1) ACPI\AMDI0061\AMDGPIO - The ACPI enumerator, the system's ID that is AMDI0061 and the instance is AMDGPIO.
/// 2) PCI\VEN_1022&DEV_43F0 - The PCI enumerator, the system's ID that consists of 2 parts, the first one is the vendor
///                 and the second is the device.
/// 3) PCI\VEN_10DE&DEV_1304&SUBSYS_154417AA&REV_A1 - The PCI enumerator, the same as in the previous example, but there
///         are more dependent parameters - the subsystem and the revision.It's the dependent parameters part that differs
///         the real implementations of this interface.
/// </summary>
public interface IIdentifier
{
    /// <summary>
    /// The part before the first backslash, such as ACPI or PCI.
    /// </summary>
    string Enumerator { get; }

    /// <summary>
    /// Redeclared so the text form is part of the contract. object.ToString already satisfies this
    /// member, so overriding it is how an implementation supplies the real identifier text.
    /// </summary>
    string ToString();
}
