/*
 * Kinds of advert content to show, where None, value zero, means no advert.
 */
namespace Installer.Core.Models.Enums;

public enum AdvertType
{
    None = 0,
    InterestingFacts,
    Images,
}
