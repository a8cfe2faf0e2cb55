/*
 * Plays through the rooms as a player would. It covers the start of a room with its doors, HUD,
 * instructions and best time; the play collider that starts the timer and the spawn; clearing a
 * room; the switch collider that loads rooms 2 to 6 around a kept hero and corridor; the win and
 * its saved best time; pausing; and the reload after death. Positions come from RoomZ, and times
 * are checked at 0.02 s a frame.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RoomTests : GameTest
{
    [Fact]
    public void RoomStartOpensTheBackDoorShowsTheHudAndTheInstructionsOnceAndTheSavedBestTime()
    {
        // The best time is saved before the run, so that the HUD shows it.
        PlayerPrefs.SetFloat( "BestTime", 75.5f );
        PlayRoom1();
        Transform mesh = Find( "CorridorUp/BackDoor/Mesh" );
        Assert.True( Playing( AudioDefs.kSFXDoorOpen ) );
        // The back door opens as the room starts: it is partly raised after 40 frames and fully
        // raised, at 2.6, after 81.
        Frames( 40 );
        Assert.InRange( mesh.localPosition.y, 0.1f, 2.5f );
        Frames( 41 );
        Assert.Equal( 2.6f, mesh.localPosition.y, 3 );

        Assert.True( Find( "HUD/HudLabels" ).gameObject.activeInHierarchy );
        Assert.Equal( "100%", Text( "HUD/HudLabels/HealthText" ) );
        // Times read m:ss, with the hundredths in a separate label; a new run shows 0:00 and 00.
        Assert.Equal( "0:00 :00", Text( "HUD/HudLabels/TimeText" ) + " " + Text( "HUD/HudLabels/TimeMillisecondsText" ) );
        Assert.True( Find( "HUD/HudLabels/BestTimeTitle" ).GetComponent<MeshRenderer>().enabled );
        // 75.5 s is 1 minute, 15 seconds and 50 hundredths, shown as 1:15 and 50.
        Assert.Equal( "1:15 :50", Text( "HUD/HudLabels/BestTimeText" ) + " " + Text( "HUD/HudLabels/BestTimeMillisecondsText" ) );

        tk2dSprite instructions = Find( "HUD/PlayerInstructions" ).GetComponent<tk2dSprite>();
        Assert.Equal( 1f, instructions.color.a );
        // One click starts the instructions fading: they are partly clear after 26 frames and gone
        // after 56.
        Engine.SetMouseButton( 0, true );
        Frames( 1 );
        Engine.SetMouseButton( 0, false );
        Frames( 25 );
        Assert.InRange( instructions.color.a, 0.1f, 0.9f );
        Frames( 30 );
        Assert.Equal( 0f, instructions.color.a );

        // Once a run: a room loaded anew does not show them again.
        Engine.LoadScene( "Room_1" );
        Frames( 2 );
        Assert.Equal( 0f, instructions.color.a );
    }

    [Fact]
    public void LeavingThePlayColliderByItsFarSideClosesTheDoorStartsTheTimerAndSpawnsTheEnemies()
    {
        PlayRoom1();
        // 80 frames let the back door open before the hero walks in.
        Frames( 80 );
        EnemyAI zombie = GameObject.Find( "Zombie" ).GetComponent<EnemyAI>();
        Transform mesh = Find( "CorridorUp/BackDoor/Mesh" );

        // In and back out toward the corridor starts nothing.
        WalkTo( RoomZ + 2f );
        // Walking back for 40 frames (0.8 s) leaves the play collider on the corridor side.
        Engine.SetAxis( "Vertical", -1f );
        Frames( 40 );
        Engine.SetAxis( "Vertical", 0f );
        Frames( 10 );
        // Nothing has started: the zombie still waits, the timer is off and the zombie's Blocks
        // child is inactive.
        Assert.Equal( EnemyAI.eState.READY_TO_SPAWN, zombie.state );
        Assert.False( CrossSceneValues.gameStarted );
        Assert.False( zombie.transform.Find( "Blocks" ).gameObject.activeInHierarchy );

        // Walking 4 past the room's start leaves the collider by its far side; one frame later the
        // game has started, the door-closing and spawn sounds play and the zombie is spawning.
        WalkTo( RoomZ + 4f );
        Frames( 1 );
        Assert.True( CrossSceneValues.gameStarted );
        Assert.True( Playing( AudioDefs.kSFXDoorClose ) );
        Assert.True( Playing( AudioDefs.kSFXSpawn ) );
        Assert.Equal( EnemyAI.eState.SPAWN, zombie.state );
        Assert.NotNull( GameObject.Find( "EnemyRespawnAnim(Clone)" ) );
        // 15 frames (0.3 s) later the zombie is ALIVE, its blocks are active and the respawn
        // animation is gone.
        Frames( 15 );
        Assert.Equal( EnemyAI.eState.ALIVE, zombie.state );
        Assert.True( zombie.transform.Find( "Blocks" ).gameObject.activeInHierarchy );
        Assert.Null( GameObject.Find( "EnemyRespawnAnim(Clone)" ) );

        // After 1 + 15 + 85 = 101 frames, 2.02 s, the back door is shut and the timer reads 0:02.
        Frames( 85 );
        Assert.Equal( 0f, mesh.localPosition.y, 3 );
        Assert.Equal( "0:02", Text( "HUD/HudLabels/TimeText" ) );
    }

    [Fact]
    public void AClearRoomOpensTheFrontDoorAndLightsTheExitSign()
    {
        PlayRoom1();
        WalkTo( RoomZ + 5f );
        Frames( 30 );
        // The sign is taken while it is active, because GameObject.Find does not return inactive
        // objects and clearing the room deactivates it.
        GameObject signOff = GameObject.Find( "exitSignOff" );
        // With no spare, ShootBlocks also explodes every dropped block.
        ShootBlocks();
        Assert.True( Playing( AudioDefs.kSFXRoomComplete ) );
        Assert.False( signOff.activeInHierarchy );
        Assert.NotNull( GameObject.Find( "exitSignOn" ) );
        // 80 frames raise the front door to 2.6.
        Frames( 80 );
        Assert.Equal( 2.6f, Find( "CorridorDown/FrontDoor/Mesh" ).localPosition.y, 3 );
    }

    [Fact]
    public void TheSwitchColliderLoadsEachNextRoomAroundTheKeptHeroAndCorridorThroughRoom6()
    {
        PlayRoom1();
        GameObject hero = Hero;
        // The gun and a 10-point hit are set up so that each next room can be checked for keeping
        // them; health stays at 90 throughout.
        GunBase gun = hero.GetComponentInChildren<GunBase>();
        Hit( hero, 10f );
        for( int room = 2; room <= 6; room++ )
        {
            // The current room's down corridor is taken before moving on; after the load it serves
            // as the next room's up corridor.
            GameObject corridor = GameObject.Find( "CorridorDown" );
            ClearRoomAndWalkOn();
            Assert.Equal( room, CrossSceneValues.roomLoaded );
            Assert.Same( hero, Hero );
            // Exactly one untagged object is named Hero, so the new room added no second hero.
            Assert.Single( GameObject.FindGameObjectsWithTag( "Untagged" ), o => o.name == "Hero" );
            Assert.Same( gun, Hero.GetComponentInChildren<GunBase>() );
            Assert.Equal( 90f, hero.GetComponent<HeroController>().healthPoints );
            Assert.Same( corridor, GameObject.Find( "CorridorUp" ) );
            // The previous room's object is gone, and only one GameController remains.
            Assert.Null( GameObject.Find( "Room" + ( room - 1 ) ) );
            Assert.Single( Object.FindObjectsOfType( typeof( GameController ) ) );
            // The old room's dropped blocks and reconstructors went with it.
            Assert.DoesNotContain( Object.FindObjectsOfType( typeof( DestructivePart ) ), o => ( (Component)o ).tag != "Princess" );
            Assert.Empty( GameObject.FindGameObjectsWithTag( "EnemyReconstructor" ) );
            Frames( 80 );
            // 80 frames later that corridor's front door, now behind the hero, has closed to 0.
            Assert.Equal( 0f, corridor.transform.Find( "FrontDoor" ).Find( "Mesh" ).localPosition.y, 3 );
        }
    }

    [Fact]
    public void ClearingRoom6WinsSavesTheBestTimeAndTheSwitchColliderStartsANewRun()
    {
        PlayRoom1();
        // Clearing rooms 1 to 5 and walking on loads room 6.
        for( int room = 1; room < 6; room++ )
        {
            ClearRoomAndWalkOn();
        }
        // The timer does not move over these 50 frames in room 6, before the hero passes its play
        // collider.
        float runTime = CrossSceneValues.gameTimer;
        Frames( 50 );
        Assert.Equal( runTime, CrossSceneValues.gameTimer );

        // Walking 5 past room 6's start wins the game: the HUD labels are hidden and the game-over
        // screen appears.
        WalkTo( RoomZ + 5f );
        Frames( 1 );
        Assert.False( Find( "HUD/HudLabels" ).gameObject.activeInHierarchy );
        Transform gameOver = ( (Component)Object.FindObjectsOfType( typeof( HUDGameOverController ) )[0] ).transform;
        // The expected text builds m:ss and the hundredths from the run time: 83.456 s, for
        // example, gives 1:23 and 45.
        System.TimeSpan time = System.TimeSpan.FromSeconds( runTime );
        Assert.Equal( string.Format( "{0:0}:{1:00} :{2:00}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds / 10 ),
            gameOver.Find( "TimeText" ).GetComponent<tk2dTextMesh>().text + " " + gameOver.Find( "TimeMillisecondsText" ).GetComponent<tk2dTextMesh>().text );
        Assert.True( gameOver.Find( "NewBestTimeTitle" ).GetComponent<MeshRenderer>().enabled );
        // The run is saved as the new best and shown as one.
        Assert.Equal( runTime, PlayerPrefs.GetFloat( "BestTime" ) );
        Assert.Equal( "You saved 100% of the princess", gameOver.Find( "CongratulationsDescription" ).GetComponent<tk2dTextMesh>().text );

        // Two of the princess's blocks are hit; for a princess of six blocks, the 4/6 left rounds
        // to 67%.
        DestructivePart[] princess = GameObject.Find( "Princess" ).GetComponentsInChildren<DestructivePart>();
        Hit( princess[0].gameObject, 1f );
        Hit( princess[1].gameObject, 1f );
        Frames( 1 );
        Assert.Equal( "You saved 67% of the princess", gameOver.Find( "CongratulationsDescription" ).GetComponent<tk2dTextMesh>().text );

        // Walking 25 past the start reaches the switch collider, which starts a new run at Room_1
        // with the timer at zero and no game-over screen.
        WalkTo( RoomZ + 25f );
        Frames( 3 );
        Assert.Equal( "Room_1", Application.loadedLevelName );
        Assert.Equal( 1, CrossSceneValues.roomLoaded );
        Assert.Empty( Object.FindObjectsOfType( typeof( HUDGameOverController ) ) );
        Assert.Equal( "0:00 :00", Text( "HUD/HudLabels/TimeText" ) + " " + Text( "HUD/HudLabels/TimeMillisecondsText" ) );
        Assert.True( Find( "HUD/HudLabels/BestTimeText" ).GetComponent<MeshRenderer>().enabled );
        // The HUD shows the new best in m:ss only, matching the minutes and seconds of the
        // TimeSpan built above.
        Assert.Equal( string.Format( "{0:0}:{1:00}", (int)time.TotalMinutes, time.Seconds ), Text( "HUD/HudLabels/BestTimeText" ) );
    }

    [Fact]
    public void ARunNoFasterThanTheSavedBestIsNotSaved()
    {
        // A saved best of 90 s and a run of exactly 90 s, with room 6 loaded directly.
        PlayerPrefs.SetFloat( "BestTime", 90f );
        CrossSceneValues.gameTimer = 90f;
        Engine.LoadScene( "Room_6" );
        Frames( 1 );
        WalkTo( RoomZ + 5f );
        Frames( 1 );
        Transform gameOver = ( (Component)Object.FindObjectsOfType( typeof( HUDGameOverController ) )[0] ).transform;
        // An equal time is no new best: the title stays hidden and 90 stays saved.
        Assert.False( gameOver.Find( "NewBestTimeTitle" ).GetComponent<MeshRenderer>().enabled );
        Assert.Equal( 90f, PlayerPrefs.GetFloat( "BestTime" ) );
    }

    [Fact]
    public void EscapeOrLosingFocusPausesUntilFocusReturnsOrTheHeroFires()
    {
        PlayRoom1();
        WalkTo( RoomZ + 4f );
        // Walking is held while Escape is pressed.
        Engine.SetAxis( "Vertical", 1f );
        Engine.PressKey( KeyCode.Escape );
        Frames( 1 );
        // Escape pauses by setting the time scale to 0 and showing the paused text.
        Assert.Equal( 0f, Time.timeScale );
        Assert.True( Find( "HUD/PausedText" ).gameObject.activeInHierarchy );
        Vector3 position = Hero.transform.position;
        float timer = CrossSceneValues.gameTimer;
        // 20 frames of walking and mouse input move nothing: the position, the timer and the
        // hero's yaw of 0 stay as they were.
        Engine.SetAxis( "Mouse X", 1f );
        Frames( 20 );
        Engine.SetAxis( "Mouse X", 0f );
        Assert.Equal( position, Hero.transform.position );
        Assert.Equal( timer, CrossSceneValues.gameTimer );
        Assert.Equal( 0f, Hero.transform.rotation.eulerAngles.y );

        // Regaining focus resumes at once, with no frame run, and the next 5 frames move the hero
        // and the timer again.
        Engine.SetFocus( true );
        Assert.Equal( 1f, Time.timeScale );
        Assert.False( Find( "HUD/PausedText" ).gameObject.activeInHierarchy );
        Frames( 5 );
        Assert.True( Hero.transform.position.z > position.z );
        Assert.True( CrossSceneValues.gameTimer > timer );

        // Losing focus pauses, and a click resumes on the next frame.
        Engine.SetFocus( false );
        Assert.True( CrossSceneValues.gamePaused );
        Engine.SetMouseButton( 0, true );
        Frames( 1 );
        Assert.False( CrossSceneValues.gamePaused );
        Assert.Equal( 1f, Time.timeScale );
    }

    [Fact]
    public void AtZeroHealthTheRedOverlayFadesInAndTheRoomIsLoadedAnewFourSecondsLater()
    {
        PlayRoom1();
        WalkTo( RoomZ + 4f );
        Frames( 20 );
        GameObject zombie = GameObject.Find( "Zombie" );
        // A 100-point hit leaves 0 health, shown as 0%.
        Hit( Hero, 100f );
        Assert.Equal( "0%", Text( "HUD/HudLabels/HealthText" ) );
        HUDController hud = GameObject.Find( "HUD" ).GetComponent<HUDController>();
        // 74 frames (1.48 s) later the hurt overlay is full and the dead overlay has not started.
        Frames( 74 );
        Assert.Equal( 1f, hud.HurtSpriteAlpha );
        Assert.Equal( 0f, hud.DeadSpriteAlpha );
        // 51 more frames (1.02 s) bring the dead overlay to full.
        Frames( 51 );
        Assert.Equal( 1f, hud.DeadSpriteAlpha, 3 );
        // The hero is kept so that it can be seen that a new one replaces him.
        GameObject hero = Hero;

        // 78 more frames, 203 after the hit (4.06 s): the room has been loaded anew with a fresh
        // hero at full health, a clear overlay and a new zombie waiting to spawn.
        Frames( 78 );
        Assert.True( hero == null );
        Assert.Equal( 100f, Hero.GetComponent<HeroController>().healthPoints );
        Assert.Equal( "100%", Text( "HUD/HudLabels/HealthText" ) );
        Assert.Equal( 0f, hud.DeadSpriteAlpha );
        Assert.True( zombie == null );
        Assert.Equal( EnemyAI.eState.READY_TO_SPAWN, GameObject.Find( "Zombie" ).GetComponent<EnemyAI>().state );
    }
}
