/*
 * Predicate over reflected types that returns true for a type to keep.
 */
using System;

using UnityEngine;

namespace LunarConsolePluginInternal
{
	public delegate bool ReflectionTypeFilter(Type type);
}
