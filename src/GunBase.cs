/*
 * Holds the shared gun behaviour. Update counts down the rate-of-fire and sound timers, and
 * TryFire fires only once the rate timer has run out. Fire casts one ray per pellet from the main
 * camera, sends ApplyDamage to whatever each ray hits, restarts the rate timer, plays the fire
 * sound if its own delay has passed, and raises FireEvent with the recoil. Subclasses set the
 * tuning fields and clip in Awake and add effects after calling base.Fire.
 */
using UnityEngine;

public class GunBase : MonoBehaviour
{
	public float _rateOfFire = 1.0f;	// Seconds
	public eGunType type;
	public float _recoil;
	public float _spread;
	public int _shotPerShell = 1;
	public float _damagePerShot = 1.0f;
	public float _shootDistance = 500.0f;

	protected float _rateOfFireTimer;
	/// <summary>
	/// Rays ignore layers 2 and 11 and hit every other layer.
	/// </summary>
	private const int _kRayMask = ~( 1 << 2 | 1 << 11 );

	protected const float _kDelayBetweenFireSFX = 0.175f;
	protected AudioClip _fireSFXClip;
	protected float _currentFireSFXDelay;
	
	//=========================================================================================
	// Callbacks
	//=========================================================================================
	public delegate void FireHandler( float recoil );
	public event FireHandler FireEvent;

	//=========================================================================================
	// Unity Functions
	//=========================================================================================
	protected virtual void Awake()
	{
		_rateOfFireTimer = 0.0f;	
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void Update()
	{
		// Both timers keep falling below zero between shots. The checks compare against zero, so
		// that is harmless.
		_rateOfFireTimer -= Time.deltaTime;
		_currentFireSFXDelay -= Time.deltaTime;
	}
	
	//=========================================================================================
	// GunBase Functions
	//=========================================================================================
	public void TryFire()
	{
		if( _rateOfFireTimer > 0.0f )
		{
			return;
		}

		Fire();
	}

	protected virtual void Fire()
	{
		Transform camTransform = Camera.main.transform;
		
		for( int index = 0; index < _shotPerShell; ++index )
		{
			float offsetX = 0f;
			float offsetY = 0f;
			float offsetZ = 0f;

			// The first pellet always goes straight along the camera's forward vector. Later
			// pellets offset each axis by a random amount within the spread, clamped to plus or
			// minus 0.5. For example, a spread of 0.1 keeps every offset within 0.1.
			if( index > 0 )
			{
				offsetX = Mathf.Min( 0.5f, Mathf.Max( -0.5f, Random.Range( -_spread, _spread ) ) );
				offsetY = Mathf.Min( 0.5f, Mathf.Max( -0.5f, Random.Range( -_spread, _spread ) ) );
				offsetZ = Mathf.Min( 0.5f, Mathf.Max( -0.5f, Random.Range( -_spread, _spread ) ) );	
			}

			Vector3 direction = camTransform.forward + new Vector3( offsetX, offsetY, offsetZ );
			Ray ray = new Ray( camTransform.position, direction );
			RaycastHit hit;

			if( Physics.Raycast( ray, out hit, _shootDistance, _kRayMask ) )	
			{
				ApplyDamageArgs applyDamageArgs = new ApplyDamageArgs();
				applyDamageArgs.damagePoints = _damagePerShot;
				// The hit angle is the camera's yaw in radians, not the direction of the scattered
				// ray.
				applyDamageArgs.worldHitAngleRad = camTransform.rotation.eulerAngles.y * Mathf.Deg2Rad;
				// Anything without an ApplyDamage receiver, such as a wall, is hit silently.
				hit.collider.gameObject.SendMessage( "ApplyDamage", applyDamageArgs, SendMessageOptions.DontRequireReceiver );
			}
		}

		_rateOfFireTimer = _rateOfFire;

		if( _fireSFXClip && _currentFireSFXDelay <= 0.0f )
		{ 
			_currentFireSFXDelay = _kDelayBetweenFireSFX;
			Managers.AudioManager.PlaySFX( _fireSFXClip, false, AudioDefs.kSFXGunFireVol ); 
		}

		if( FireEvent != null )
		{
			FireEvent( _recoil );
		}
	}
}
