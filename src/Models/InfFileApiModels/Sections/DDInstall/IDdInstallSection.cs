/*
 * Contract for one DDInstall section of a setup file: its name, its kind, its file info and its
 * underlying section.
 */
using Installer.Core.Models.Enums;
using Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers;

namespace Installer.Core.Models.InfFileApiModels.Sections.DDInstall;

public interface IDdInstallSection
{
    string SectionName { get; }

    DDInstallSectionType DDInstallSectionType { get; }

    InfFileInfoSet InfFileInfo { get; }

    SectionBase SectionBase { get; }
}
