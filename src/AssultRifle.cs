/*
 * An automatic gun built on GunBase. Awake finds the muzzle flash particles and loads the fire
 * sound that GunBase.Fire plays. Each shot, after the base raycast, emits one flash particle.
 */
using UnityEngine;
using System.Collections;

public class AssultRifle : GunBase
{
	private const float kFlashLightIntensityMax = 8.0f;
	private float kFlashLightIntensityMin;

	private ParticleSystem _flashParticleSystem;
	private Light _flashLight;

	//=========================================================================================
	// Unity Functions
	//=========================================================================================
	protected override void Awake()
	{
		base.Awake();

		_flashParticleSystem = transform.FindChild( "FlashParticals" ).GetComponent<ParticleSystem>();

		// The clip goes into the base field so that GunBase.Fire plays it, throttled by the base
		// sound delay.
		_fireSFXClip = Resources.Load( AudioDefs.kSFXGunFire ) as AudioClip; 
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void Fire()
	{
		base.Fire();

		// Emits a single particle directly rather than playing the system, and only when the
		// system is not playing.
		if ( _flashParticleSystem.isStopped ) 
		{
			_flashParticleSystem.Emit( 1 );
		}
	}

	private IEnumerator FlashLightForFrameCo()
	{
		_flashLight.intensity = kFlashLightIntensityMax;
		yield return new WaitForEndOfFrame();
		_flashLight.intensity = kFlashLightIntensityMin;
	}
}
