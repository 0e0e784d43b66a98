/*
 * Predicate over console actions that returns true for an action that passes.
 */
namespace LunarConsolePluginInternal
{
	internal delegate bool CActionFilter(CAction action);
}
