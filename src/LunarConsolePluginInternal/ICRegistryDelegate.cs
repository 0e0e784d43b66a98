/*
 * Callbacks a registry sends to its delegate when a variable is registered or updated and when an
 * action is registered or unregistered, passing the registry itself.
 */
namespace LunarConsolePluginInternal
{
	public interface ICRegistryDelegate
	{
		void OnVariableRegistered(CRegistry registry, LunarConsolePlugin.CVar cvar);
		void OnVariableUpdated(CRegistry registry, LunarConsolePlugin.CVar cvar);

		void OnActionRegistered(CRegistry registry, CAction action);
		void OnActionUnregistered(CRegistry registry, CAction action);
	}
}
