/*
 * Checks the audio manager that Managers exposes. The first Managers object plays the ambient
 * track looped at volume 0.9 and keeps its manager when a loaded scene brings a second Managers.
 * Sound effects play on separate sources at the volume and pitch given, and finished sources are
 * used again instead of new ones being added.
 */
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
    [Fact]
    public void ManagersPlaysTheAmbientTrackLoopedAndAManagerOfALoadedSceneDoesNotReplaceIt()
    {
        GameObject first = new GameObject( "Managers" );
        first.AddComponent<Managers>();
        Frames( 1 );
        AudioManagerClass manager = Managers.AudioManager;

        AudioSource track = first.GetComponent<AudioSource>();
        Assert.Same( Resources.Load( AudioDefs.kSndTrkAmbient ), track.clip );
        Assert.True( track.isPlaying && track.loop );
        Assert.Equal( 0.9f, track.volume );

        // The main menu brings a Managers of its own.
        Engine.LoadScene( "MainMenu" );
        Frames( 1 );
        // Only one Managers is left after the load, and the next check shows it is the first one:
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.Single( Object.FindObjectsOfType( typeof( Managers ) ) );
        Assert.True( first != null );
        Assert.Same( manager, Managers.AudioManager );
    }

    [Fact]
    public void SoundsOverlapOnFreeSourcesWithoutPilingUp()
    {
        new GameObject( "Managers" ).AddComponent<Managers>();
        Frames( 1 );
        AudioClip hit = Resources.Load( AudioDefs.kSFXBlockHit ) as AudioClip;

        Managers.AudioManager.PlaySFX( hit, false, 0.35f );
        Managers.AudioManager.PlaySFX( hit, false, 0.5f, 1.05f );
        Object[] sources = Object.FindObjectsOfType( typeof( AudioSource ) );
        // Three sources: the music source on the Managers object and one for each effect, because
        // the first effect is still playing when the second starts; the newest is last.
        Assert.Equal( 3, sources.Length );
        AudioSource last = (AudioSource)sources[2];
        Assert.True( last.isPlaying && !last.loop && last.volume == 0.5f && last.pitch == 1.05f );

        // Once the clips have ended, their sources are used again.
        Frames( 60 );
        Managers.AudioManager.PlaySFX( hit, false, 0.35f );
        // The count stays at three, so the new effect took a finished source instead of adding
        // one.
        Assert.Equal( 3, Object.FindObjectsOfType( typeof( AudioSource ) ).Length );
    }
}
