/*
 * Argument kinds a persistent listener can take: none, or a bool, int, float, string or object.
 */
using System;

using UnityEngine;

namespace LunarConsolePluginInternal
{
	public enum LunarPersistentListenerMode {
		Void,
		Bool,
		Int,
		Float,
		String,
		Object
	};
}
