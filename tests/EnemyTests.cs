/*
 * Checks the enemies across rooms: how they approach and when they make their sound, contact
 * damage and god mode, the hero's death pose, and the rebuilding of killed enemies by a
 * reconstructor, with its closeness rule, the cap on enemies and the princess after the game is
 * won. LoadRoom jumps straight into a room scene, Kill hits every block of an enemy, and the other
 * helpers come from GameTest. Time is counted as 0.02 s a frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : GameTest
{
    private static void LoadRoom( int room )
    {
        // The counter is cleared as at a fresh start, and then the room scene is loaded directly;
        // RoomZ, read afterwards, uses whatever value the loaded room puts there.
        CrossSceneValues.roomLoaded = 0;
        Engine.LoadScene( "Room_" + room );
        Frames( 1 );
    }

    /// <summary>
    /// Hits each block once, with one point of damage at the given world angle. The array is taken
    /// before any hit, so blocks that earlier hits unparent are still reached.
    /// </summary>
    private static void Kill( GameObject enemy, float worldHitAngleRad )
    {
        foreach( DestructivePart part in enemy.GetComponentsInChildren<DestructivePart>() )
        {
            Hit( part.gameObject, 1f, worldHitAngleRad );
        }
    }

    [Fact]
    public void AliveEnemiesTurnAndComeAtTheHeroPlayingTheirOwnSoundEveryFourToEightSeconds()
    {
        string[] kinds = { "Zombie", "Rat", "Ghost", "Ogre", "Princess" };
        string[] clips = { AudioDefs.kSFXZombie, AudioDefs.kSFXRat, AudioDefs.kSFXGhost, AudioDefs.kSFXOgre, AudioDefs.kSFXPrincess };
        for( int i = 0; i < kinds.Length; i++ )
        {
            // Rooms 1 to 4 hold the first four kinds; the princess is in room 6.
            LoadRoom( i < 4 ? i + 1 : 6 );
            EnemyAI enemy = GameObject.Find( kinds[i] ).GetComponent<EnemyAI>();
            // Alone, so that no other enemy's close attack knocks its blocks off.
            foreach( GameObject other in GameObject.FindGameObjectsWithTag( "Enemy" ) )
            {
                if( other != enemy.gameObject )
                {
                    Object.Destroy( other );
                }
            }
            // The princess never waits to spawn.
            Assert.Equal( kinds[i] == "Princess", enemy.state == EnemyAI.eState.ALIVE );
            if( kinds[i] != "Princess" )
            {
                // The others wait to spawn until the hero is 4 past the room's start; 16 frames
                // cover the spawn, which RoomTests sees finish within 15.
                WalkTo( RoomZ + 4f );
                Frames( 16 );
            }
            Assert.Equal( EnemyAI.eState.ALIVE, enemy.state );
            // The distance is taken right after spawning, to measure the approach.
            float distance = Vector3.Distance( enemy.transform.position, Hero.transform.position );
            int frames = 0;
            // Frames are counted until the enemy's own clip plays, at most 450 (9 s), so a silent
            // enemy fails the range check below.
            while( !Playing( clips[i] ) && frames < 450 )
            {
                Frames( 1 );
                // At frame 75 (1.5 s) the enemy must be more than 2 closer and facing the hero
                // within 30°.
                if( ++frames == 75 )
                {
                    Assert.True( Vector3.Distance( enemy.transform.position, Hero.transform.position ) < distance - 2f );
                    Assert.True( Vector3.Angle( enemy.transform.forward, Hero.transform.position - enemy.transform.position ) < 30f );
                }
            }
            // The first sound must come 4 to 8 s after spawning, 200 to 400 frames; 300 frames,
            // for instance, is 6 s. The message names the kind and the frame count.
            Assert.True( frames * 0.02f >= 4f && frames * 0.02f <= 8f, kinds[i] + " " + frames );
        }
    }

    [Fact]
    public void AnEnemyTouchingTheHeroHurtsHimByItsDamageEveryAttackRateSecondsButNotInGodMode()
    {
        EnterRoom1();
        HeroController hero = Hero.GetComponent<HeroController>();
        HUDController hud = GameObject.Find( "HUD" ).GetComponent<HUDController>();
        List<float> hits = new List<float>();
        // The Time.time of each damage event is recorded, to measure the spacing between hits.
        hero.DamageTakenEvent += delegate( float health, float damage ) { hits.Add( Time.time ); };
        // Frames run until the zombie's first contact.
        while( hits.Count == 0 )
        {
            Frames( 1 );
        }
        // One contact takes 5 of the 100 points, shown as 95% on the HUD together with the hurt
        // sound.
        Assert.Equal( 95f, hero.healthPoints );
        Assert.Equal( "95%", Text( "HUD/HudLabels/HealthText" ) );
        Assert.True( Playing( AudioDefs.kSFXHeroHurt ) );
        // The hurt overlay starts near full, is about half after 24 frames (0.48 s) and is gone
        // after 50 (1 s).
        Assert.InRange( hud.HurtSpriteAlpha, 0.9f, 1f );
        Frames( 24 );
        Assert.InRange( hud.HurtSpriteAlpha, 0.4f, 0.6f );
        Frames( 26 );
        Assert.Equal( 0f, hud.HurtSpriteAlpha );

        Frames( 500 );
        // Over 500 more frames (10 s), each recorded hit took exactly 5: after three hits, for
        // instance, health is 85.
        Assert.Equal( 100f - 5f * hits.Count, hero.healthPoints );
        for( int i = 1; i < hits.Count; i++ )
        {
            // Consecutive hits are more than 0.99 s apart, a one-second attack rate with room for
            // rounding.
            Assert.True( hits[i] - hits[i - 1] > 0.99f );
        }

        // God mode is switched on in the middle of the run: contact still raises DamageTakenEvent,
        // but health stays where it is.
        TestDefs.kGodMode = true;
        float health = hero.healthPoints;
        int count = hits.Count;
        Frames( 500 );
        Assert.True( hits.Count > count );
        Assert.Equal( health, hero.healthPoints );
    }

    [Fact]
    public void AtZeroHealthTheCameraFallsToTheDeadPoseAndTheHeroNoLongerMovesLooksFiresOrTakesHits()
    {
        EnterRoom1();
        HeroController hero = Hero.GetComponent<HeroController>();
        int deaths = 0, shots = 0;
        hero.DiedEvent += delegate( float health, float damage ) { deaths++; };
        hero.FireEvent += delegate { shots++; };
        // 30 and then 80 would go below zero; health stops at 0.
        Hit( Hero, 30f );
        Hit( Hero, 80f );
        Assert.Equal( 0f, hero.healthPoints );
        // 31 frames (0.62 s) later the camera has reached the dead pose: local position (−1, −0.6,
        // 0) within 0.01 and a 45° roll.
        Frames( 31 );
        Transform camera = Camera.main.transform;
        Assert.True( Vector3.Distance( new Vector3( -1f, -0.6f, 0f ), camera.localPosition ) < 0.01f );
        Assert.Equal( 45f, camera.localEulerAngles.z, 1 );

        // Position and view are saved, then walking, mouse look and firing are all held for 10
        // frames, and none of them has any effect.
        Vector3 position = Hero.transform.position, look = camera.rotation.eulerAngles;
        Engine.SetAxis( "Vertical", 1f );
        Engine.SetAxis( "Mouse X", 1f );
        Engine.SetAxis( "Mouse Y", 1f );
        Engine.SetMouseButton( 0, true );
        Frames( 10 );
        Assert.Equal( 0, shots );
        Assert.True( Vector3.Distance( position, Hero.transform.position ) < 0.01f );
        Assert.True( Vector3.Distance( look, camera.rotation.eulerAngles ) < 0.01f );

        // A hit after death raises no second DiedEvent, and the HUD stays at 0%.
        Hit( Hero, 10f );
        Assert.Equal( 1, deaths );
        Assert.Equal( "0%", Text( "HUD/HudLabels/HealthText" ) );
    }

    [Fact]
    public void DroppedBlocksOfAKindGatherIntoOneReconstructorThatRebuildsTheirEnemy()
    {
        // Room 2 holds a rat and a zombie; walking 4 past its start and waiting 20 frames spawns
        // them.
        LoadRoom( 2 );
        WalkTo( RoomZ + 4f );
        Frames( 20 );
        // Rats are not rebuilt.
        Kill( GameObject.Find( "Rat" ), 0f );
        // A frame after the rat dies, no reconstructor exists.
        Frames( 1 );
        Assert.Equal( 0, Count( "EnemyReconstructor" ) );

        // The zombie's blocks are kept before the kill, so that afterwards it can be checked which
        // of them were consumed.
        DestructivePart[] parts = GameObject.Find( "Zombie" ).GetComponentsInChildren<DestructivePart>();
        Kill( GameObject.Find( "Zombie" ), Mathf.PI );
        Frames( 1 );
        // Killing the zombie makes one reconstructor for blocks tagged Zombie, and its sparkle
        // does not emit yet.
        EnemyReconstructor reconstructor = GameObject.FindGameObjectsWithTag( "EnemyReconstructor" )[0].GetComponent<EnemyReconstructor>();
        Assert.Equal( 1, Count( "EnemyReconstructor" ) );
        Assert.Equal( "Zombie", reconstructor.blockTag );
        ParticleSystem sparkle = reconstructor.transform.Find( "SpawnSparkle" ).GetComponent<ParticleSystem>();
        Assert.Equal( 0f, sparkle.emissionRate );

        // at keeps the reconstructor's position from the frame before the zombie reappears, since
        // that last frame may remove it; the wait ends after 1000 frames at most.
        Vector3 at = reconstructor.transform.position;
        int frames = 0;
        while( GameObject.Find( "Zombie" ) == null && frames++ < 1000 )
        {
            at = reconstructor.transform.position;
            Frames( 1 );
        }
        // At least 60% of a zombie's blocks stood close, within its radius, and were consumed.
        Assert.Equal( 50f, sparkle.emissionRate );
        // Blocks that are gone were consumed; each one left must be farther than 1.25 from where
        // the reconstructor stood, or not dropped.
        int consumed = 0;
        foreach( DestructivePart part in parts )
        {
            consumed += part == null ? 1 : 0;
            Assert.True( part == null || Vector3.Distance( part.transform.position, at ) > 1.25f || part.state != DestructivePart.eState.DROPPED );
        }
        // Five to eight of the zombie's blocks are consumed.
        Assert.InRange( consumed, 5, 8 );
        EnemyAI zombie = GameObject.Find( "Zombie" ).GetComponent<EnemyAI>();
        // The rebuilt zombie goes through SPAWN and is ALIVE 16 frames later, as at the start of a
        // room.
        Assert.Equal( EnemyAI.eState.SPAWN, zombie.state );
        Assert.NotNull( GameObject.Find( "EnemyRespawnAnim(Clone)" ) );
        Frames( 16 );
        Assert.Equal( EnemyAI.eState.ALIVE, zombie.state );
    }

    [Fact]
    public void BlocksFarApartAlongZDoNotCountAsClose()
    {
        EnterRoom1();
        DestructivePart[] parts = GameObject.Find( "Zombie" ).GetComponentsInChildren<DestructivePart>();
        Kill( GameObject.Find( "Zombie" ), Mathf.PI );
        // 60 frames (1.2 s) let the blocks drop.
        Frames( 60 );
        Transform reconstructor = GameObject.FindGameObjectsWithTag( "EnemyReconstructor" )[0].transform;
        // The reconstructor is put on the floor at y 0.2, where dropped blocks come to rest.
        Vector3 at = new Vector3( reconstructor.position.x, 0.2f, reconstructor.position.z );
        reconstructor.position = at;
        for( int i = 0; i < parts.Length; i++ )
        {
            // Blocks are lined up along z, two apart, around it: for eight blocks, i − 3.5 gives
            // offsets −7, −5, …, 7, so no block is nearer than 2 to its neighbour. Their velocity
            // is zeroed so that they stay in place.
            parts[i].transform.position = at + new Vector3( 0f, 0f, 2f * ( i - 3.5f ) );
            parts[i].rigidbody.velocity = Vector3.zero;
        }
        Frames( 1 );
        // After a frame nothing has been rebuilt and every block is still there.
        Assert.Equal( 0, Count( "Enemy" ) );
        Assert.All( parts, p => Assert.True( p != null ) );
    }

    [Theory]
    [InlineData( "Zombie", 6 )]
    [InlineData( "Ogre", 4 )]
    public void NoEnemyIsRebuiltWhileTheCapOfEnemiesExists( string kind, int cap )
    {
        EnterRoom1();
        GameObject victim = GameObject.Find( "Zombie" );
        // For the ogre case the room's zombie is replaced by an ogre at (1, 0.5, 10), which
        // SetState makes ALIVE at once.
        if( kind == "Ogre" )
        {
            Object.Destroy( victim );
            victim = Object.Instantiate( Resources.Load( "Enemies/Ogre" ), new Vector3( 1f, 0.5f, 10f ), Quaternion.identity ) as GameObject;
            Frames( 1 );
            victim.GetComponent<EnemyAI>().SetState( EnemyAI.eState.ALIVE );
            Frames( 1 );
        }
        List<Object> waiting = new List<Object>();
        // Copies of the kind are added at (−4, 0.5, 18) until there are cap + 1 enemies counting
        // the victim, 7 for the zombie, so that cap remain once the victim dies.
        while( Count( "Enemy" ) <= cap )
        {
            waiting.Add( Object.Instantiate( Resources.Load( "Enemies/" + kind ), new Vector3( -4f, 0.5f, 18f ), Quaternion.identity ) );
        }
        Frames( 1 );
        // The victim's blocks are taken before the kill.
        DestructivePart[] parts = victim.GetComponentsInChildren<DestructivePart>();
        Kill( victim, 0f );
        // Gathered on the floor at once, so that the reconstructor could rebuild them.
        foreach( DestructivePart part in parts )
        {
            part.transform.position = new Vector3( 1f, 0.2f, 10f );
            part.rigidbody.velocity = Vector3.zero;
        }
        // After 600 frames (12 s) there are still cap enemies, so the gathered blocks were not
        // rebuilt.
        Frames( 600 );
        Assert.Equal( cap, Count( "Enemy" ) );

        // Removing one copy brings the count to cap − 1; within at most 600 frames the rebuild
        // brings it back to cap.
        Object.Destroy( waiting[0] );
        Frames( 1 );
        for( int i = 0; i < 600 && Count( "Enemy" ) < cap; i++ )
        {
            Frames( 1 );
        }
        Assert.Equal( cap, Count( "Enemy" ) );
        // Copies carry (Clone) in their names, so an object named exactly as the kind is the
        // rebuilt one.
        Assert.NotNull( GameObject.Find( kind ) );
    }

    [Fact]
    public void AfterTheGameIsWonAKilledPrincessIsRebuilt()
    {
        // Room 6 is loaded directly, and walking 5 past its start ends the game, so that after a
        // frame the game-over screen exists.
        LoadRoom( 6 );
        WalkTo( RoomZ + 5f );
        Frames( 1 );
        Transform gameOver = ( (Component)Object.FindObjectsOfType( typeof( HUDGameOverController ) )[0] ).transform;
        GameObject princess = GameObject.Find( "Princess" );
        // Killing the princess destroys her by the next frame. Waiting up to 1000 frames sees her
        // rebuilt, and one frame later the text is back to 100%.
        Kill( princess, 0f );
        Frames( 1 );
        Assert.True( princess == null );
        for( int i = 0; i < 1000 && GameObject.Find( "Princess" ) == null; i++ )
        {
            Frames( 1 );
        }
        Frames( 1 );
        Assert.Equal( "You saved 100% of the princess", gameOver.Find( "CongratulationsDescription" ).GetComponent<tk2dTextMesh>().text );
    }
}
