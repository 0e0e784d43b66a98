/*
 * Predicate deciding whether a reflected method is included.
 */
using System.Reflection;

using UnityEngine;

namespace LunarConsolePluginInternal
{
	public delegate bool ListMethodsFilter(MethodInfo method);
}
