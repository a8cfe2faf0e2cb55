/*
 * Slides a door's Mesh child up to open it and back down to close it, using Go tweens on its local
 * position. It plays the matching sound when the clip loaded. Each call cancels the running tween
 * first, so only one tween moves the mesh at a time. A reversing call starts from wherever the
 * mesh is at that moment.
 */
using UnityEngine;

using static Managers;

public class Door : MonoBehaviour 
{
	private const float _kDoorOpenY = 2.6f;
	private const float _kDoorCloseY = 0f;

	private const float _kDoorOpenDuration = 1.6f;
	private const float _kDoorCloseDuration = 1.6f;

    protected AudioClip _doorCloseSFXClip;
    protected AudioClip _doorOpenSFXClip;

	private GameObject _meshObj;

	private GoTween _tween;

	//======================
	// Unity hooks
	//======================

	void Awake()
	{
		// Awake requires a child named Mesh; without one, FindChild returns null and this line
		// throws.
		_meshObj = transform.FindChild("Mesh").gameObject;
        _doorCloseSFXClip = Resources.Load(AudioDefs.kSFXDoorClose) as AudioClip;
        _doorOpenSFXClip = Resources.Load(AudioDefs.kSFXDoorOpen) as AudioClip;
	}

	// Use this for initialization
	void Start () 
	{
	}

	void OnDestroy()
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	//======================
	// Public Methods
	//======================

	public void OpenDoor()
	{
		RemoveTween();

		GoTweenConfig config = new GoTweenConfig();
		// The target is in absolute local coordinates (the false flag): Y moves to 2.6 over 1.6
		// seconds, and X and Z are set to 0 as well.
		config.localPosition(new Vector3(0, _kDoorOpenY, 0), false);
		config.setEaseType(GoEaseType.BounceIn);
		_tween = new GoTween(_meshObj.transform, _kDoorOpenDuration, config);
		Go.addTween(_tween);

        if (_doorOpenSFXClip)
            AudioManager.PlaySFX(_doorOpenSFXClip, false, AudioDefs.kSFXDoorOpenVol);
	}
	
	public void CloseDoor()
	{
		RemoveTween();
		
		GoTweenConfig config = new GoTweenConfig();
		config.localPosition(new Vector3(0, _kDoorCloseY, 0), false);
		config.setEaseType(GoEaseType.BounceIn);
		_tween = new GoTween(_meshObj.transform, _kDoorCloseDuration, config);
		Go.addTween(_tween);

        if (_doorCloseSFXClip)
            AudioManager.PlaySFX(_doorCloseSFXClip, false, AudioDefs.kSFXDoorCloseVol);
	}
	
	//======================
	// Private Methods
	//======================

	private void RemoveTween()
	{
		if (_tween != null)
		{
			Go.removeTween(_tween);
			_tween = null;
		}
	}
}
