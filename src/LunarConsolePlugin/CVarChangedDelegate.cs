/*
 * Callback type invoked with the console variable that changed.
 */
namespace LunarConsolePlugin
{
	public delegate void CVarChangedDelegate(CVar cvar);
}
