/*
 * Global debug switches; both static flags start false.
 */
using UnityEngine;

public class TestDefs
{
	public static bool kGodMode;
	public static bool kIsDebugMode = false; 
}
