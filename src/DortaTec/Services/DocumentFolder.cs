/*
 * Folder kinds with values 0 to 2 and Unknown pinned at 99.
 */
namespace DortaTec.Services
{
	public enum DocumentFolder
	{
		Video,
		Picture,
		Audio,
		Unknown = 99
	}
}
