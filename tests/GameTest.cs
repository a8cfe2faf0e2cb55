using System;
using UnityEngine;
using Xunit;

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

    protected static void Frames( int count )
    {
        Engine.RunFrames( count );
    }
}
