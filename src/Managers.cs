/*
 * Keeps one persistent manager object that owns the shared audio manager, exposed through a static
 * property. When a loaded scene brings another Managers, the newer one destroys itself, so the
 * first instance and its audio keep running across scenes.
 */
using UnityEngine;

public class Managers : MonoBehaviour
{
    private static AudioManagerClass audioManager;

    public static AudioManagerClass AudioManager
    {
        get 
        { 
            return audioManager; 
        }
    }

    private void Awake()
    {
        if (FindObjectsOfType(typeof(Managers)).Length > 1)
        {
            Destroy(gameObject);
            Destroy(this);
            return;
        }

        // The first instance creates the audio manager; later duplicates return above, so the
        // static reference keeps pointing at it.
        audioManager = gameObject.AddComponent<AudioManagerClass>();

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        var songClip = (AudioClip)Resources.Load( AudioDefs.kSndTrkAmbient );
        // Starts the ambient soundtrack at its defined volume and normal pitch.
        audioManager.PlaySoundtrack( songClip, AudioDefs.kSndTrkAmbientVol, 1f );
    }
}
