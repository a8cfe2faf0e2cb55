using UnityEngine;

/// <summary>
/// Static state lives for the whole app run, so it survives scene loads until reset.
/// </summary>
public class CrossSceneValues
{
	// version string for top left in-world display
	public const string kVersionString = "v0.1";

	//game pregression vals
	public const int roomCount = 6;
	public static int roomLoaded = 0;
	
	//game state vals
	public static bool instructionsShown = false;
	public static bool gameStarted = false;
	public static bool gameComplete = false;
	public static bool gamePaused = false;

	//game score keepers - outside of scene ref
	public static float gameTimer = 0;
	
	// reset function if needed. kept generic for other projects 
	public static void ResetAllValues()
	{
		gameTimer = 0;	
		// Resets to room 1, not the field's initial 0; the pause flag is left untouched. The
		// start flag is cleared, so the last room's controller adds no time before the load.
		roomLoaded = 1;
		gameComplete = false;
		gameStarted = false;
	}
}
