/*
 * Drives the in-game heads-up display: it writes the run timer, best time and health into tk2d
 * text meshes, and shows or hides the pause label, the instruction sprite and the label group. It
 * also drives the hurt and death overlays through GoKit tweens. Awake looks up every child by its
 * hierarchy name and caches it, so the public setters can be called at any time after Awake. Both
 * timer displays format the same way and nudge their hundredths label right once when the minutes
 * reach two digits, remembering the previous value to do so.
 */
using System;
using UnityEngine;

public class HUDController : MonoBehaviour
{
    private float _kHurtAlphaFull = 1.0f;
    /// <summary>
    /// Never assigned in this class, so it keeps the float default of zero and the hurt fade ends
    /// fully transparent.
    /// </summary>
    private float _kHurtAlphaEmpty;
    private float _kHurtDuration = 1.0f;
    /// <summary>
    /// Horizontal shift, in world units, applied to a hundredths label when the minute text grows
    /// from one digit to two.
    /// </summary>
    private float _kDigetWidth = 33f;

    private GameObject  _hudLabels;

    private tk2dTextMesh _timeMesh;
    private tk2dTextMesh _timeMillisecondsMesh;
    private tk2dTextMesh _bestTimeTitleMesh;
    private tk2dTextMesh _bestTimeMesh;
    private tk2dTextMesh _bestTimeMillisecondsMesh;
    private tk2dTextMesh _healthMesh;

    private tk2dSprite _hurtOverlaySprite;
    private tk2dSprite _instructionsSprite;

    private MeshRenderer _redOverlay;

    protected GameObject _pauseTextObj;
    protected GoTween _hurtOverlayTween;
    /// <summary>
    /// Previous level time, compared on each call so the ten-minute label shift happens on the
    /// crossing call only.
    /// </summary>
    protected TimeSpan _lastTimespan;
    private TimeSpan _lastBestTimespan;
    /// <summary>
    /// Alpha the instruction sprite had in the scene, used as its shown level by ShowInstructions.
    /// </summary>
    private float _instructionsStartAlpha;

    private bool _areInstructionsDisplayed;

    private void Awake()
    {
        // Timer and health labels sit under the HudLabels child so ShowAllLabels can toggle them
        // together, while the overlays are direct children and stay unaffected.
        _hudLabels = transform.FindChild("HudLabels").gameObject;

        _timeMesh = _hudLabels.transform.FindChild("TimeText").GetComponent<tk2dTextMesh>();
        _timeMillisecondsMesh = _hudLabels.transform.FindChild("TimeMillisecondsText").GetComponent<tk2dTextMesh>();
        _bestTimeTitleMesh = _hudLabels.transform.FindChild("BestTimeTitle").GetComponent<tk2dTextMesh>();
        _bestTimeMesh = _hudLabels.transform.FindChild("BestTimeText").GetComponent<tk2dTextMesh>();
        _bestTimeMillisecondsMesh = _hudLabels.transform.FindChild("BestTimeMillisecondsText").GetComponent<tk2dTextMesh>();
        _healthMesh = _hudLabels.transform.FindChild("HealthText").GetComponent<tk2dTextMesh>();

        _hurtOverlaySprite = transform.FindChild("HurtOverlaySprite").GetComponent<tk2dSprite>();
        _redOverlay = transform.FindChild("RedOverlay").GetComponent<MeshRenderer>();
        _pauseTextObj = transform.FindChild("PausedText").gameObject;
        _instructionsSprite = transform.FindChild("PlayerInstructions").GetComponent<tk2dSprite>();

        _lastTimespan = TimeSpan.FromSeconds( 0f );

        _pauseTextObj.SetActive( false );

        // Best-time labels stay hidden until SetBestTimeDisplay first supplies a value.
        _bestTimeTitleMesh.GetComponent<MeshRenderer>().enabled = false;
        _bestTimeMesh.GetComponent<MeshRenderer>().enabled = false;
        _bestTimeMillisecondsMesh.GetComponent<MeshRenderer>().enabled = false;

        // Captured before any ShowInstructions call can change the alpha.
        _instructionsStartAlpha = _instructionsSprite.color.a;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
    }

    public void SetPaused( bool pause )
    {
        _pauseTextObj.SetActive( pause );
    }

    public void SetLevelTimeDisplay( float seconds )
    {
        // Capped at 5999.99 s (99 minutes 59.99 seconds) so minutes never need more than two
        // digits. Example: 75.5 s gives "1:15" and ":50" hundredths.
        var timeSpan = TimeSpan.FromSeconds( Mathf.Min( 5999.9900f, seconds ) );

        // Minutes come from the truncated total, so they keep counting past 59 rather than rolling
        // into hours.
        var minuteString  = string.Format("{0:0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        // Hundredths are the milliseconds divided by ten with integer division, so 999 ms shows as
        // ":99".
        var millisecondString = string.Format(":{0:00}", timeSpan.Milliseconds / 10);

        if( timeSpan.TotalMinutes > 10f &&  _lastTimespan.TotalMinutes < 10f )
        {
            // Makes room for the extra minute digit so the hundredths label does not overlap the
            // widened minute text.
            _timeMillisecondsMesh.transform.position += new Vector3( _kDigetWidth, 0f, 0f );
        }

        _timeMesh.text = minuteString;
        _timeMillisecondsMesh.text = millisecondString;

        // Commit rebuilds the tk2d mesh; without it the new text is not shown.
        _timeMesh.Commit();
        _timeMillisecondsMesh.Commit();

        _lastTimespan = timeSpan;
    }

    public void SetBestTimeDisplay( float seconds )
    {
        // Called only when a best time exists, so it reveals the labels that Awake hid.
        _bestTimeTitleMesh.GetComponent<MeshRenderer>().enabled = true;
        _bestTimeMesh.GetComponent<MeshRenderer>().enabled = true;
        _bestTimeMillisecondsMesh.GetComponent<MeshRenderer>().enabled = true;

        // Uses the same cap and formatting as SetLevelTimeDisplay, with its own previous value in
        // _lastBestTimespan.
        var timeSpan = TimeSpan.FromSeconds( Mathf.Min( 5999.9900f, seconds ) );

        var minuteString  = string.Format("{0:0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        var millisecondString = string.Format(":{0:00}", timeSpan.Milliseconds / 10);

        // As with the level time, only the call that crosses ten minutes moves the label.
        if( timeSpan.TotalMinutes > 10f && _lastBestTimespan.TotalMinutes < 10f )
        {
            _bestTimeMillisecondsMesh.transform.position += new Vector3( _kDigetWidth, 0f, 0f );
        }

        _bestTimeMesh.text = minuteString;
        _bestTimeMillisecondsMesh.text = millisecondString;

        _bestTimeMesh.Commit();
        _bestTimeMillisecondsMesh.Commit();

        _lastBestTimespan = timeSpan;
    }

    public void SetHealthDisplay( int health )
    {
        // Shown as a whole-number percent, so 75 renders as "75%".
        var healthString = string.Format(@"{0}%", health);
        _healthMesh.text = healthString;
        _healthMesh.Commit();
    }

    public void DisplayHurtSprite( bool withFade = true )
    {
        // Each hit snaps the overlay back to full alpha before any fade starts.
        _hurtOverlaySprite.color = new Color( 1f, 1f, 1f, _kHurtAlphaFull );

        if( _hurtOverlayTween != null )
        {
            // Removes the previous fade so two tweens do not animate the same color at once.
            Go.removeTween(_hurtOverlayTween);
            _hurtOverlayTween = null;
        }

        if( !withFade )
        {
            // Without a fade the overlay stays at full alpha until something else changes it.
            return;
        }

        var config = new GoTweenConfig();
        config.colorProp("color", new Color(1, 1, 1, _kHurtAlphaEmpty ), false );
        // Fades the sprite's color to the empty alpha over one second, keeping the handle so a
        // later hit can cancel it.
        _hurtOverlayTween = new GoTween(_hurtOverlaySprite, _kHurtDuration, config, null);
        Go.addTween(_hurtOverlayTween);
    }

    public void DisplayDeadSprite()
    {
        var tweenConfig = new GoTweenConfig();
        tweenConfig.setDelay( 1.5f );
        // Animates the DeadSpriteAlpha property on this controller by name to 1, starting after
        // 1.5 seconds and lasting 1 second, which fades in the red overlay.
        tweenConfig.floatProp( "DeadSpriteAlpha", 1f, false );
        Go.to( this, 1, tweenConfig );
    }

    public float HurtSpriteAlpha
    {
        set
        {
            // Only the alpha changes, and the sprite's RGB tint is preserved.
            _hurtOverlaySprite.color = new Color( _hurtOverlaySprite.color.r,
                _hurtOverlaySprite.color.g,
                _hurtOverlaySprite.color.b,
                        value );
        }
        get
        {
            return _hurtOverlaySprite.color.a;
        }
    }

    public float DeadSpriteAlpha
    {
        set
        {
            // The alpha lives in the material's _ColorTint property, so the setter reads the
            // color, replaces the alpha and writes it back.
            var color = _redOverlay.material.GetColor( "_ColorTint" );
            color = new Color( color.r, color.g, color.b, value );
            _redOverlay.material.SetColor( "_ColorTint", color );
        }
        get
        {
            return _redOverlay.material.GetColor( "_ColorTint" ).a;
        }
    }

    public void ShowInstructions( bool isShow, bool isFade )
    {
        Debug.Log( "ShowInstructions: " + isShow + " " + isFade );
        // Set at once, so AreInstructionsDisplayed reports the target state even while a fade is
        // still running.
        _areInstructionsDisplayed = isShow;

        var color = new Color( _instructionsSprite.color.r,
            _instructionsSprite.color.g,
            _instructionsSprite.color.b,
           isShow ?  _instructionsStartAlpha : 0f );

        // Stops any fade still running on the sprite so it cannot override the new target or the
        // instant assignment below.
        Go.killAllTweensWithTarget( _instructionsSprite );

        if( isFade )
        {
            var tweenConfig = new GoTweenConfig();
            tweenConfig.colorProp("color", color, false);
            // Fades the sprite's color toward the target over one second.
            Go.to( _instructionsSprite, 1, tweenConfig );
        }
        else
        {
            _instructionsSprite.color = color;
        }

    }

    public bool AreInstructionsDisplayed()
    {
        return _areInstructionsDisplayed;
    }

    public void ShowAllLabels( bool isShow )
    {
        _hudLabels.SetActive( isShow );
    }
}
