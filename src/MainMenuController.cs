/*
 * Runs the main menu: it fills an optional version label from CrossSceneValues. Its button
 * handlers load the first room or open an external web page.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    protected GameObject _versionTextObj;
    protected tk2dTextMesh _versionTextMesh;

    private void Awake()
    {
        _versionTextObj = GameObject.Find( "VersionText" );

        // The version label is optional, and without it both the lookup and the text update are
        // skipped.
        if( _versionTextObj )
        {
            _versionTextMesh = _versionTextObj.GetComponent<tk2dTextMesh>();
        }
    }

    private void Start()
    {
        if( _versionTextMesh )
        {
            _versionTextMesh.text = CrossSceneValues.kVersionString;
        }
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
    }

    public void PlayButtonReleased()
    {
        Debug.Log( @"Play button pressed" );
        // Starts play by loading the scene named Room_1.
        UnityEngine.Application.LoadLevel( "Room_1" );
    }

    public void ELLERAButtonReleased()
    {
        Debug.Log( @"ELLERA button pressed" );
        UnityEngine.Application.OpenURL( "http://www.developer.example" );
    }

}
