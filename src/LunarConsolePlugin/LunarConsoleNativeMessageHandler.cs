/*
 * Internal callback shapes: one takes a raw message string, the other a dictionary of string
 * key-value data.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace LunarConsolePlugin
{
	delegate void LunarConsoleNativeMessageCallback(string message);

	delegate void LunarConsoleNativeMessageHandler(IDictionary<string, string> data);
}
