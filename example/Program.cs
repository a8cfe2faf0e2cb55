/*
 * Drives the game from text: Main sets two flags from the arguments, registers the scene builders,
 * builds MainMenu at once, then reads commands until standard input ends. Each command becomes an
 * Engine input call, a message to the menu object, or a run of frames. Axis and mouse values set
 * this way stay until a later command changes them, while a pressed key counts for the next frame
 * only. After each run of frames, Status searches the live scene by object name, tag and component
 * type, and joins what it finds into one line with " | " between the parts.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host: does what the Unity player does. It builds the scenes, starts in MainMenu, runs the
/// frames and feeds them the commands typed on standard input, one a line; after each "frames N"
/// it prints a status line. The arguments "debug" and "godmode" set TestDefs.kIsDebugMode and
/// TestDefs.kGodMode.
/// </summary>
public static class Program
{
    public static void Main( string[] args )
    {
        // Both flags are set before any scene is built, so every object built from here on already
        // sees them.
        TestDefs.kIsDebugMode = Array.IndexOf( args, "debug" ) >= 0;
        TestDefs.kGodMode = Array.IndexOf( args, "godmode" ) >= 0;
        // Must come before LoadScene, since an unregistered scene name only logs a message and
        // builds nothing.
        Scenes.Register();
        Engine.LoadScene( "MainMenu" );

        string line;
        // ReadLine gives null only at the end of input, which ends the program.
        while( ( line = Console.ReadLine() ) != null )
        {
            // RemoveEmptyEntries turns a blank or all-space line into no words, so it is skipped,
            // and runs of spaces between words do no harm.
            string[] words = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
            if( words.Length == 0 )
            {
                continue;
            }
            switch( words[0] )
            {
                case "play": PressMenuButton( "PlayButtonReleased" ); break;
                case "ellera": PressMenuButton( "ELLERAButtonReleased" ); break;
                // Axis names hold a space, as in "Mouse X".
                case "axis": Engine.SetAxis( string.Join( " ", words, 1, words.Length - 2 ), float.Parse( words[words.Length - 1], CultureInfo.InvariantCulture ) ); break;
                // Only the word "1" holds the left button down; any other word releases it.
                case "mouse": Engine.SetMouseButton( 0, words[1] == "1" ); break;
                // Enum.Parse needs a KeyCode member name with its case as declared; the key then
                // reads as pressed during the next frame only.
                case "key": Engine.PressKey( (KeyCode)Enum.Parse( typeof( KeyCode ), words[1] ) ); break;
                // Calls OnApplicationFocus on the live behaviours at once, between frames rather
                // than inside one.
                case "focus": Engine.SetFocus( bool.Parse( words[1] ) ); break;
                // The status is built after the last frame, so a scene load queued during these
                // frames has already taken place.
                case "frames": Engine.RunFrames( int.Parse( words[1] ) ); Console.WriteLine( Status() ); break;
                default: Console.WriteLine( "unknown command: " + line ); break;
            }
        }
    }

    // As the menu's buttons do: a message to MainMenuController.
    private static void PressMenuButton( string message )
    {
        // Only the MainMenu scene builds this object, so in a room this prints a notice instead of
        // sending anything.
        GameObject menu = GameObject.Find( "MainMenuController" );
        if( menu == null )
        {
            Console.WriteLine( "no main menu here" );
            return;
        }
        menu.SendMessage( message, null, SendMessageOptions.DontRequireReceiver );
    }

    public static string Status()
    {
        string status = "scene " + Application.loadedLevelName;
        GameObject version = GameObject.Find( "VersionText" );
        if( version != null )
        {
            status += " | version " + version.GetComponent<tk2dTextMesh>().text;
        }
        status += " | room " + CrossSceneValues.roomLoaded;
        GameObject hud = GameObject.Find( "HUD" );
        if( hud != null )
        {
            Transform labels = hud.transform.Find( "HudLabels" );
            status += " | time " + Text( labels, "TimeText" ) + " " + Text( labels, "TimeMillisecondsText" ) + " | health " + Text( labels, "HealthText" );
            // The best time goes into the line only while its text renderer is enabled, so a
            // hidden best time is left out.
            if( labels.Find( "BestTimeText" ).GetComponent<MeshRenderer>().enabled )
            {
                status += " | best " + Text( labels, "BestTimeText" ) + " " + Text( labels, "BestTimeMillisecondsText" );
            }
        }
        status += " | paused " + CrossSceneValues.gamePaused;
        GameObject hero = GameObject.Find( "Hero" );
        if( hero != null )
        {
            // In a room the main camera is a child of the hero, so its world rotation carries the
            // hero's turn as well as the camera's own tilt.
            status += " | hero " + hero.transform.position + " looking " + Camera.main.transform.rotation.eulerAngles;
        }
        // The enemy count is always written, even when it is zero, followed by each enemy's name
        // and position.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag( "Enemy" );
        status += " | enemies " + enemies.Length;
        foreach( GameObject enemy in enemies )
        {
            status += " " + enemy.name + enemy.transform.position;
        }
        string dropped = "";
        int droppedCount = 0;
        // Only parts in the DROPPED state are counted; each one adds its tag and position.
        foreach( DestructivePart part in UnityEngine.Object.FindObjectsOfType( typeof( DestructivePart ) ) )
        {
            if( part.state == DestructivePart.eState.DROPPED )
            {
                droppedCount++;
                dropped += " " + part.tag + part.transform.position;
            }
        }
        status += " | dropped " + droppedCount + dropped;
        GameObject princess = GameObject.Find( "Princess" );
        if( princess != null )
        {
            status += " | princess " + princess.transform.position;
        }
        if( GameObject.Find( "Debug" ) != null )
        {
            status += " | Debug object";
        }
        // Adds one segment for each game-over controller found, reading its times and closing text
        // from named children.
        foreach( HUDGameOverController gameOver in UnityEngine.Object.FindObjectsOfType( typeof( HUDGameOverController ) ) )
        {
            Transform screen = gameOver.transform;
            status += " | game over " + Text( screen, "TimeText" ) + " " + Text( screen, "TimeMillisecondsText" );
            if( screen.Find( "NewBestTimeTitle" ).GetComponent<MeshRenderer>().enabled )
            {
                status += " " + Text( screen, "NewBestTimeTitle" );
            }
            status += ", " + Text( screen, "CongratulationsDescription" );
        }
        return status;
    }

    /// <summary>
    /// Expects the named child to exist and to carry a tk2dTextMesh.
    /// </summary>
    private static string Text( Transform parent, string child )
    {
        return parent.Find( child ).GetComponent<tk2dTextMesh>().text;
    }
}
