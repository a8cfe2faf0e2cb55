/*
 * Runs the game-over screen: it shows the final run time, toggles a new-best-time title and keeps
 * a message updated with how much of the princess was saved. Awake caches the child text meshes by
 * name and looks for a scene object named Princess. Update keeps retrying that lookup until it
 * succeeds, then rewrites the message every frame from the princess's dropped percentage. The
 * timer formatting and ten-minute label shift match the in-game HUD.
 */
using System;
using UnityEngine;

public class HUDGameOverController : MonoBehaviour
{
    /// <summary>
    /// Format template whose {0} placeholder takes the saved percentage.
    /// </summary>
    const string _kCongratulationsDescription = @"You saved {0}% of the princess";

    private tk2dTextMesh _timeMesh;
    private tk2dTextMesh _timeMillisecondsMesh;
    private tk2dTextMesh _congratulationsMesh;
    private tk2dTextMesh _newBestTimeTitle;

    private PrincessEnemy _princessEnemy;

    /// <summary>
    /// Previous time shown, so the hundredths label shifts only on the call that crosses ten
    /// minutes.
    /// </summary>
    protected TimeSpan _lastTimespan;

    private float _kDigetWidth = 33f;

    private void Awake()
    {
        _timeMesh = transform.FindChild("TimeText").GetComponent<tk2dTextMesh>();
        _timeMillisecondsMesh = transform.FindChild("TimeMillisecondsText").GetComponent<tk2dTextMesh>();
        _congratulationsMesh = transform.FindChild("CongratulationsDescription").GetComponent<tk2dTextMesh>();
        _newBestTimeTitle = transform.FindChild("NewBestTimeTitle").GetComponent<tk2dTextMesh>();

        _lastTimespan = TimeSpan.FromSeconds( 0f );

        // The princess may not exist yet, so Update repeats the lookup while the reference is
        // null.
        GetPrincess();
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        if( _princessEnemy != null )
        {
            // Percent saved is 100 minus the truncated percent dropped. Example: 37.8 dropped
            // becomes 37, giving 63.
            SetCongratulationsDescription( 100 -  (int)_princessEnemy.GetPercentDropped() );
        }
        else
        {
            GetPrincess();
        }
    }

    private void GetPrincess()
    {
        // Looks the object up by its exact scene name; when it is absent the reference stays null
        // and the next frame tries again.
        var princessObj = GameObject.Find( @"Princess" );
        if( princessObj )
        {
            _princessEnemy = princessObj.GetComponent<PrincessEnemy>();
        }
    }

    public void SetLevelTimeDisplay( float seconds )
    {
        var timeSpan = TimeSpan.FromSeconds( Mathf.Min( 5999.9900f, seconds ) );

        // Example: 615.25 s gives minutes 10 and seconds 15, shown as "10:15" with ":25"
        // hundredths.
        var minuteString  = string.Format("{0:0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        var millisecondString = string.Format(":{0:00}", timeSpan.Milliseconds / 10);

        if( timeSpan.TotalMinutes > 10f &&  _lastTimespan.TotalMinutes < 10f )
        {
            _timeMillisecondsMesh.transform.position += new Vector3( _kDigetWidth, 0f, 0f );
        }

        _timeMesh.text = minuteString;
        _timeMillisecondsMesh.text = millisecondString;

        _timeMesh.Commit();
        _timeMillisecondsMesh.Commit();

        _lastTimespan = timeSpan;
    }

    public void SetNewBestTime( bool isEnabled )
    {
        // Toggles only the renderer, so the title keeps its text and position while hidden.
        _newBestTimeTitle.GetComponent< MeshRenderer >().enabled = isEnabled;
    }

    private void SetCongratulationsDescription( int princesSavedPercent )
    {
        _congratulationsMesh.text = String.Format(_kCongratulationsDescription, princesSavedPercent );
        _congratulationsMesh.Commit();
    }
}
