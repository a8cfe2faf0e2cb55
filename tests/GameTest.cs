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

    // Walks forward until the hero is past z, or the frames run out.
    protected static void WalkTo( float z, int maxFrames = 500 )
    {
        Engine.SetAxis( "Vertical", 1f );
        for( int i = 0; i < maxFrames && Hero.transform.position.z < z; i++ )
        {
            Frames( 1 );
        }
        Engine.SetAxis( "Vertical", 0f );
    }

    // Hits every block, as shots do, until no enemy and no block of one is left.
    protected static void ShootEveryBlock()
    {
        for( int i = 0; i < 100; i++ )
        {
            bool any = GameObject.FindGameObjectsWithTag( "Enemy" ).Length > 0;
            foreach( DestructivePart part in Object.FindObjectsOfType( typeof( DestructivePart ) ) )
            {
                if( part.tag != "Princess" )
                {
                    any = true;
                    part.gameObject.SendMessage( "ApplyDamage", new ApplyDamageArgs(), SendMessageOptions.DontRequireReceiver );
                }
            }
            if( !any )
            {
                return;
            }
            Frames( 10 );
        }
    }

    // Walks through the room's play collider, clears the room and walks on into the switch
    // collider in the down corridor, which loads the next room.
    protected static void ClearRoomAndWalkOn()
    {
        float roomZ = ( CrossSceneValues.roomLoaded - 1 ) * Scenes.kRoomLength;
        WalkTo( roomZ + 5f );
        Frames( 30 );
        ShootEveryBlock();
        WalkTo( roomZ + 25f );
        Frames( 2 );
    }
}
