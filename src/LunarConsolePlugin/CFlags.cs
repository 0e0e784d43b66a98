/*
 * Console variable flags with distinct bit values, so Hidden and NoArchive can be combined.
 */
namespace LunarConsolePlugin
{
	public enum CFlags
	{
		None		= 0x00,
		Hidden		= 0x02,
		NoArchive	= 0x04
	}
}
