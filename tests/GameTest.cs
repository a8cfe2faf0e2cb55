using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// Each test starts from an empty world and the scripts' static state as the program starts it,
/// with the host's scenes registered.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        CrossSceneValues.roomLoaded = 0;
        CrossSceneValues.instructionsShown = false;
        CrossSceneValues.gameStarted = false;
        CrossSceneValues.gameComplete = false;
        CrossSceneValues.gamePaused = false;
        CrossSceneValues.gameTimer = 0;
        TestDefs.kGodMode = false;
        TestDefs.kIsDebugMode = false;
        Scenes.Register();
    }

    protected static GameObject Hero { get { return GameObject.Find( "Hero" ); } }

    protected static float RoomZ { get { return ( CrossSceneValues.roomLoaded - 1 ) * Scenes.kRoomLength; } }

    protected static Transform Find( string path )
    {
        string[] names = path.Split( '/' );
        Transform found = GameObject.Find( names[0] ).transform;
        for( int i = 1; i < names.Length; i++ )
        {
            found = found.Find( names[i] );
        }
        return found;
    }

    protected static string Text( string path )
    {
        return Find( path ).GetComponent<tk2dTextMesh>().text;
    }

    // Whether a sound plays that was started no more than a second ago.
    protected static bool Playing( string clip )
    {
        foreach( AudioSource source in Object.FindObjectsOfType( typeof( AudioSource ) ) )
        {
            if( source.isPlaying && source.clip == Resources.Load( clip ) )
            {
                return true;
            }
        }
        return false;
    }

    protected static void Frames( int count )
    {
        Engine.RunFrames( count );
    }

    // As the menu's buttons do: a message to MainMenuController.
    protected static void PressMenuButton( string message )
    {
        GameObject.Find( "MainMenuController" ).SendMessage( message, null, SendMessageOptions.DontRequireReceiver );
    }

    protected static void PlayRoom1()
    {
        Engine.LoadScene( "MainMenu" );
        PressMenuButton( "PlayButtonReleased" );
        Frames( 2 );
    }

    // Walks forward until the hero is past z or another hero takes his place, or the frames run
    // out.
    protected static void WalkTo( float z, int maxFrames = 500 )
    {
        GameObject hero = Hero;
        Engine.SetAxis( "Vertical", 1f );
        for( int i = 0; i < maxFrames && Hero == hero && hero.transform.position.z < z; i++ )
        {
            Frames( 1 );
        }
        Engine.SetAxis( "Vertical", 0f );
    }

    // Hits every block of the room's enemies, as shots do, until no enemy is left and all but
    // spare dropped blocks are exploded.
    protected static void ShootBlocks( int spare = 0 )
    {
        for( int i = 0; i < 100; i++ )
        {
            int left = spare;
            bool any = GameObject.FindGameObjectsWithTag( "Enemy" ).Length > 0;
            foreach( DestructivePart part in Object.FindObjectsOfType( typeof( DestructivePart ) ) )
            {
                if( part.tag != "Princess" && ( part.state != DestructivePart.eState.DROPPED || left-- <= 0 ) )
                {
                    any = true;
                    Hit( part.gameObject, 1f );
                }
            }
            if( !any )
            {
                return;
            }
            Frames( 10 );
        }
    }

    // As a shot or a close attack does.
    protected static void Hit( GameObject target, float damagePoints, float worldHitAngleRad = 0f )
    {
        ApplyDamageArgs args = new ApplyDamageArgs();
        args.damagePoints = damagePoints;
        args.worldHitAngleRad = worldHitAngleRad;
        target.SendMessage( "ApplyDamage", args, SendMessageOptions.DontRequireReceiver );
    }

    // Walks into room 1 until its enemy has spawned.
    protected static void EnterRoom1()
    {
        PlayRoom1();
        WalkTo( 4f );
        Frames( 20 );
    }

    // Turns the hero and pitches his camera toward a point in one frame, as the mouse does.
    protected static void Aim( Vector3 target )
    {
        Transform camera = Camera.main.transform;
        Vector3 to = target - camera.position, look = camera.rotation.eulerAngles;
        float yaw = Mathf.Atan2( to.x, to.z ) * Mathf.Rad2Deg - look.y;
        float pitch = Mathf.Atan2( -to.y, new Vector3( to.x, 0f, to.z ).magnitude ) * Mathf.Rad2Deg - look.x;
        Engine.SetAxis( "Mouse X", ( ( yaw % 360f + 540f ) % 360f - 180f ) / 15f );
        Engine.SetAxis( "Mouse Y", -( ( pitch % 360f + 540f ) % 360f - 180f ) / 15f );
        Frames( 1 );
        Engine.SetAxis( "Mouse X", 0f );
        Engine.SetAxis( "Mouse Y", 0f );
    }

    protected static int Count( string tag )
    {
        return GameObject.FindGameObjectsWithTag( tag ).Length;
    }

    // Walks through the room's play collider, clears the room and walks on into the switch
    // collider in the down corridor, which loads the next room.
    protected static void ClearRoomAndWalkOn()
    {
        float roomZ = RoomZ;
        WalkTo( roomZ + 5f );
        Frames( 30 );
        ShootBlocks( 2 );
        WalkTo( roomZ + 25f );
        Frames( 2 );
    }
}
