/*
 * Creates the DDInstall section object for a given section name.
 */
namespace Installer.Core.Models.InfFileApiModels.Sections.DDInstall.Factory;

public interface IDdInstallFactory
{
    IDdInstallSection CreateDDInstallSection(string sectionName);
}
