/*
 * A one-pellet gun that overrides the GunBase tuning in Awake: no spread, 0.3 seconds between
 * shots, and a recoil of 1. Each shot plays the burst and flash particles and turns up the muzzle
 * light for one frame.
 */
using UnityEngine;
using System.Collections;

public class Pistol : GunBase
{
	private const float kFlashLightIntensityMax = 8.0f;
	private float kFlashLightIntensityMin;

	private ParticleSystem _burstParticleSystem;
	private ParticleSystem _flashParticleSystem;
	private Light _flashLight;

	//=========================================================================================
	// Unity Functions
	//=========================================================================================
	protected override void Awake()
	{
		base.Awake();

		_burstParticleSystem = transform.FindChild( "BurstParticals" ).GetComponent<ParticleSystem>();
		_flashParticleSystem = transform.FindChild( "FlashParticals" ).GetComponent<ParticleSystem>();
		_flashLight = transform.FindChild( "FlashLight" ).GetComponent<Light>();
		// Set in Awake, these values replace whatever the Inspector held for the public fields.
		_rateOfFire = 0.3f;
		_recoil = 1.0f;
		_spread = 0.0f;
		_shotPerShell = 1;
		_damagePerShot = 1.0f;
	}

	protected override void Start()
	{
		base.Start();

		// The light starts at the low level and is raised only during a shot.
		_flashLight.intensity = kFlashLightIntensityMin;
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

		_burstParticleSystem.Play();
		_flashParticleSystem.Play();
		
		StartCoroutine( FlashLightForFrameCo() );
	}

	private IEnumerator FlashLightForFrameCo()
	{
		_flashLight.intensity = kFlashLightIntensityMax;
		// Waiting for the end of the frame keeps the light bright while that frame renders, then
		// dims it.
		yield return new WaitForEndOfFrame();
		_flashLight.intensity = kFlashLightIntensityMin;
	}
}
