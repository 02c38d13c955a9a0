/*
 * Contract that answers whether a media player is present.
 */
namespace Installer.Core.Services.SystemHelpers.MediaPlayerExistenceChecker;

public interface IMediaPlayerExistenceChecker
{
	bool MediaPlayerExists();
}
