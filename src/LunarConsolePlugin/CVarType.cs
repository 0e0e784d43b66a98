/*
 * Value kinds a console variable can hold: boolean, integer, float or string.
 */
using System;

namespace LunarConsolePlugin
{
	public enum CVarType
	{
		Boolean,
		Integer,
		Float,
		String
	}
}
