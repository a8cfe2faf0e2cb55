/*
 * Tests that drive game scenes through the engine: each loads or plays a scene, steps frames,
 * feeds buttons or input axes, then checks scene objects, console output and cross-scene values.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests : GameTest
{
    [Fact]
    public void MainMenuShowsTheVersionOpensTheSiteAndPlayLoadsRoom1WithTheHudAndTheRifle()
    {
        Engine.LoadScene( "MainMenu" );
        Frames( 1 );
        Assert.Equal( "v0.1", GameObject.Find( "VersionText" ).GetComponent<tk2dTextMesh>().text );

        // Console output is captured only around the button press, then restored so later output
        // goes back to the real console.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut( output );
        PressMenuButton( "ELLERAButtonReleased" );
        Console.SetOut( console );
        Assert.Contains( "http://www.developer.example", output.ToString() );

        PressMenuButton( "PlayButtonReleased" );
        Frames( 2 );
        Assert.Equal( "Room_1", Application.loadedLevelName );
        Assert.Equal( 1, CrossSceneValues.roomLoaded );
        GunBase gun = Hero.GetComponentInChildren<GunBase>();
        Assert.IsType<AssultRifle>( gun );
        Assert.Same( Camera.main.transform, gun.transform.parent );

        // The HUD is made by the first room only and kept across loads.
        HUDController hud = GameObject.Find( "HUD" ).GetComponent<HUDController>();
        Engine.LoadScene( "Room_1" );
        Frames( 2 );
        Assert.Single( Object.FindObjectsOfType( typeof( HUDController ) ) );
        // Unity's overloaded != is false for a destroyed object, so this checks that the kept HUD
        // survived the reload.
        Assert.True( hud != null );
    }

    [Fact]
    public void AxesWalkStrafeAndTurnTheHeroAndPitchOnlyTheCameraWithinSixtyDegrees()
    {
        PlayRoom1();
        Vector3 start = Hero.transform.position;
        Engine.SetAxis( "Vertical", 1f );
        Frames( 50 );
        Engine.SetAxis( "Vertical", 0f );
        Frames( 10 );
        // Movement is 0.12 units a frame of input: 50 × 0.12 = 6 along z, and the idle frames add
        // nothing.
        AssertNear( start + new Vector3( 0f, 0f, 6f ), Hero.transform.position );

        Engine.SetAxis( "Horizontal", -1f );
        Frames( 10 );
        Engine.SetAxis( "Horizontal", 0f );
        // Ten frames of strafe give 10 × 0.12 = 1.2 along -x.
        AssertNear( start + new Vector3( -1.2f, 0f, 6f ), Hero.transform.position );
        Assert.False( Screen.lockCursor );

        // 15 degrees a frame: a quarter turn to the right, then walking goes along +x.
        Engine.SetAxis( "Mouse X", 1f );
        Frames( 6 );
        Engine.SetAxis( "Mouse X", 0f );
        // The cursor is locked by mouse input, not by keyboard axes.
        Assert.True( Screen.lockCursor );
        Engine.SetAxis( "Vertical", 1f );
        Frames( 10 );
        Engine.SetAxis( "Vertical", 0f );
        // Facing +x, ten frames walk +1.2 x, cancelling the strafe: back to x 0, z 6.
        AssertNear( start + new Vector3( 0f, 0f, 6f ), Hero.transform.position );

        Engine.SetAxis( "Mouse Y", -1f );
        Frames( 10 );
        // Ten frames at 15 degrees would be 150; pitch is clamped to 60, and only the camera tilts
        // while the hero keeps its 90-degree yaw.
        Assert.Equal( 60f, Camera.main.transform.localEulerAngles.x, 2 );
        Assert.Equal( 0f, Hero.transform.rotation.eulerAngles.x, 2 );
        Assert.Equal( 90f, Hero.transform.rotation.eulerAngles.y, 2 );
    }

    [Fact]
    public void DebugModeMakesADebugObjectInEachRoomAndLeavingTheRoomRemovesIt()
    {
        // The flag is set before the room plays so that the room makes its Debug object.
        TestDefs.kIsDebugMode = true;
        PlayRoom1();
        GameObject debug = GameObject.Find( "Debug" );
        Assert.NotNull( debug );

        ClearRoomAndWalkOn();
        Assert.Equal( 2, CrossSceneValues.roomLoaded );
        // The old room's Debug object is destroyed, and the new room has exactly one.
        Assert.True( debug == null );
        Assert.Single( GameObject.FindGameObjectsWithTag( "Untagged" ), o => o.name == "Debug" );
    }

    private static void AssertNear( Vector3 expected, Vector3 actual )
    {
        Assert.True( Vector3.Distance( expected, actual ) < 0.01f, "expected " + expected + ", was " + actual );
    }
}
