/*
 * Drives the guns and the damage rules through the running game: the rifle fired by holding the
 * mouse button, single shots from the pistol and shotgun, blocks that drop and explode, the
 * princess's parts that only get knocked away, and an enemy's death. Each test enters room 1
 * through EnterRoom1, then aims or calls Hit directly and steps frames of 0.02 s to check states,
 * sounds, particles, lights and the camera.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CombatTests : GameTest
{
    [Fact]
    public void HoldingTheButtonFiresTheRifleAlongTheCameraAtItsRateWithItsSoundFlashAndRecoil()
    {
        EnterRoom1();
        // The zombie's third block is the one aimed at; Aim turns the camera toward it in one
        // frame.
        DestructivePart target = GameObject.Find( "Zombie" ).GetComponentsInChildren<DestructivePart>()[2];
        Aim( target.transform.position );
        // Pitch stays in degrees; yaw goes to radians so that (sin yaw, 0, cos yaw) is the
        // horizontal heading, with yaw 0 facing +z and 90° facing +x.
        float pitch = Camera.main.transform.rotation.eulerAngles.x;
        float yaw = Camera.main.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
        ParticleSystem flash = Camera.main.GetComponentInChildren<AssultRifle>().transform.Find( "FlashParticals" ).GetComponent<ParticleSystem>();

        Engine.SetMouseButton( 0, true );
        // One frame with the button down fires the first shot.
        Frames( 1 );
        // The nearest box on the ray, through the enemy's close-attack box on layer 2.
        Assert.Equal( DestructivePart.eState.FALLING, target.state );
        // The block is pushed along the shot: its velocity, flattened onto the ground, lies within
        // 45° of the camera's heading.
        Vector3 push = target.rigidbody.velocity;
        Assert.True( Vector3.Angle( new Vector3( push.x, 0f, push.z ), new Vector3( Mathf.Sin( yaw ), 0f, Mathf.Cos( yaw ) ) ) <= 45f );

        // With the first frame this makes 50 frames, one second of holding the button.
        Frames( 49 );
        Assert.Equal( 10, flash.particleCount );
        int sounds = 0;
        foreach( AudioSource source in Object.FindObjectsOfType( typeof( AudioSource ) ) )
        {
            sounds += source.isPlaying && source.clip == Resources.Load( AudioDefs.kSFXGunFire ) ? 1 : 0;
        }
        // Five gun-fire sounds play at once, so each shot starts its own source while earlier ones
        // still play.
        Assert.Equal( 5, sounds );
        // The change in pitch is wrapped into −180..180 by adding 540, taking mod 360 and
        // subtracting 180: going from 10° to 8° gives (8 − 10 + 540) % 360 − 180 = −2, the recoil
        // expected to two decimals.
        Assert.Equal( -2f, ( Camera.main.transform.rotation.eulerAngles.x - pitch + 540f ) % 360f - 180f, 2 );
    }

    [Fact]
    public void PistolAndShotgunFireWithTheirOwnValuesBurstAndLightTheirFlashForOneFrame()
    {
        EnterRoom1();
        GameObject zombie = GameObject.Find( "Zombie" );
        Aim( zombie.GetComponentsInChildren<DestructivePart>()[2].transform.position );
        foreach( string name in new[] { "Pistol", "Shotgun" } )
        {
            // A fresh copy of each gun prefab is made and given one frame; shots and recoil are
            // declared inside the loop, so they start over for each gun.
            GunBase gun = ( Object.Instantiate( Resources.Load( "Guns/" + name ) ) as GameObject ).GetComponent<GunBase>();
            Frames( 1 );
            int shots = 0;
            float recoil = -1f;
            gun.FireEvent += delegate( float r ) { shots++; recoil = r; };
            Light light = gun.transform.Find( "FlashLight" ).GetComponent<Light>();
            int standing = zombie.GetComponentsInChildren<DestructivePart>().Length;

            // TryFire acts at once: the flash light is at 8 and both particle systems run in the
            // same frame.
            gun.TryFire();
            Assert.Equal( 8f, light.intensity );
            Assert.False( gun.transform.Find( "BurstParticals" ).GetComponent<ParticleSystem>().isStopped );
            Assert.False( gun.transform.Find( "FlashParticals" ).GetComponent<ParticleSystem>().isStopped );
            // The recoil passed to FireEvent is 1 for the pistol and 0 for the shotgun.
            Assert.Equal( name == "Pistol" ? 1f : 0f, recoil );
            // The shotgun's twelve pellets, all but the first spread, knock off more than one block.
            int knocked = standing - zombie.GetComponentsInChildren<DestructivePart>().Length;
            // A hit block is unparented, as
            // AHitBlockDropsAlongTheShotLandsAfterASecondAndASecondHitExplodesIt checks, so
            // knocked counts the blocks that left the zombie's hierarchy.
            Assert.True( name == "Pistol" ? knocked == 1 : knocked > 1 );
            Frames( 1 );
            // The light is off again one frame later.
            Assert.Equal( 0f, light.intensity );

            // Rates of 0.3 s and 1 s are 15 and 50 frames. The frame after the shot plus rate /
            // 0.02 − 2 frames leaves the clock one frame short: for the pistol 1 + 13 = 14 frames,
            // 0.28 s, so TryFire is refused and shots stays 1; two more frames reach 0.32 s and
            // the third try fires. The shotgun's tries fall at 0.98 s and 1.02 s.
            float rate = name == "Pistol" ? 0.3f : 1f;
            Frames( Mathf.RoundToInt( rate / 0.02f ) - 2 );
            gun.TryFire();
            Assert.Equal( 1, shots );
            Frames( 2 );
            gun.TryFire();
            Assert.Equal( 2, shots );
        }
    }

    [Fact]
    public void AHitBlockDropsAlongTheShotLandsAfterASecondAndASecondHitExplodesIt()
    {
        EnterRoom1();
        // The zombie's first block, hit at an angle of π so that the push goes toward −z.
        DestructivePart part = GameObject.Find( "Zombie" ).GetComponentsInChildren<DestructivePart>()[0];
        Hit( part.gameObject, 1f, Mathf.PI );
        // A hit block leaves the enemy and goes onto layer 11 while it falls, moving more along −z
        // than sideways.
        Assert.Null( part.transform.parent );
        Assert.Equal( 11, part.gameObject.layer );
        Assert.True( -part.rigidbody.velocity.z > System.Math.Abs( part.rigidbody.velocity.x ) );
        // The block-hit sound and a clone of the hit particles appear at once, without running a
        // frame.
        Assert.True( Playing( AudioDefs.kSFXBlockHit ) );
        Assert.NotNull( GameObject.Find( "BlockOnEnemyHitPS(Clone)" ) );
        // At 49 frames (0.98 s) after the hit the block still falls; at 51 (1.02 s) it has dropped
        // and moved to layer 10.
        Frames( 49 );
        Assert.Equal( DestructivePart.eState.FALLING, part.state );
        Frames( 2 );
        Assert.Equal( DestructivePart.eState.DROPPED, part.state );
        Assert.Equal( 10, part.gameObject.layer );
        // Another second lets it settle on the floor at y 0.2.
        Frames( 50 );
        Assert.Equal( 0.2f, part.transform.position.y, 2 );

        // A second hit on a dropped block explodes it: the sound and the ground particles come at
        // once, and the object is gone by the next frame.
        Hit( part.gameObject, 1f );
        Assert.True( Playing( AudioDefs.kSFXBlockExplode ) );
        Assert.NotNull( GameObject.Find( "BlockOnGroundHitPS(Clone)" ) );
        Frames( 1 );
        Assert.True( part == null );

        // A block below y -40 is removed.
        DestructivePart falling = GameObject.Find( "Zombie" ).GetComponentsInChildren<DestructivePart>()[0];
        // A newly hit block is still falling when it is moved below −40.
        Hit( falling.gameObject, 1f );
        falling.transform.position = new Vector3( 0f, -41f, 0f );
        Frames( 1 );
        Assert.True( falling == null );
    }

    [Fact]
    public void ANonDestructivePartIsKnockedAwayInsteadOfExploding()
    {
        EnterRoom1();
        // A princess prefab is added to room 1; her blocks are NonDestructivePart, a kind of
        // DestructivePart.
        GameObject princess = Object.Instantiate( Resources.Load( "Enemies/Princess" ) ) as GameObject;
        Frames( 1 );
        DestructivePart part = princess.GetComponentsInChildren<DestructivePart>()[0];
        Assert.IsType<NonDestructivePart>( part );
        Hit( part.gameObject, 1f );
        // 51 frames is past the one second of falling, so the part has dropped.
        Frames( 51 );
        Assert.Equal( DestructivePart.eState.DROPPED, part.state );
        Vector3 before = part.rigidbody.velocity;
        Hit( part.gameObject, 1f, Mathf.PI );
        // Only the change in velocity counts, so motion left over from the first hit is ignored:
        // the hit at π adds at least 3 upward and more than 5 toward −z.
        Vector3 knock = part.rigidbody.velocity - before;
        Assert.True( knock.y >= 3f && knock.z < -5f );
        Frames( 1 );
        // Unlike a dropped DestructivePart, it is still there a frame after the second hit.
        Assert.True( part != null );
    }

    [Fact]
    public void AnEnemyDiesOnceSeventyPercentOfItsBlocksAreDown()
    {
        EnterRoom1();
        GameObject zombie = GameObject.Find( "Zombie" );
        DestructivePart[] parts = zombie.GetComponentsInChildren<DestructivePart>();
        // Five blocks down leaves the zombie alive and the sixth kills it: with eight blocks, five
        // is 62.5% and six is 75%, the first count at or above 70%.
        for( int i = 0; i < 5; i++ )
        {
            Hit( parts[i].gameObject, 1f );
        }
        Frames( 1 );
        Assert.True( zombie != null );
        Hit( parts[5].gameObject, 1f );
        // Death takes every block out of DEFAULT, including those never hit, and plays the death
        // particles and sound at once.
        Assert.All( parts, p => Assert.NotEqual( DestructivePart.eState.DEFAULT, p.state ) );
        Assert.NotNull( GameObject.Find( "EnemyDiePS(Clone)" ) );
        Assert.True( Playing( AudioDefs.kSFXEnemyExplode ) );
        Frames( 1 );
        // The zombie is destroyed by the next frame and no object tagged Enemy remains.
        Assert.True( zombie == null );
        Assert.Equal( 0, Count( "Enemy" ) );
    }
}
