using UnityEngine;
using System.Collections;

/// <summary>
/// A spread gun that overrides the GunBase tuning in Awake. Each shot plays the burst and flash
/// particles and turns up the muzzle light for one frame.
/// </summary>
public class Shotgun : GunBase 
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
		_rateOfFire = 1.0f;
		_recoil = 0.0f;
		_spread = 0.1f;
		// Twelve pellets: the first flies straight and the other eleven scatter up to 0.1 per
		// axis. Each pellet deals 1 damage on its own hit, so one target can take up to 12. Shots
		// are 1 second apart.
		_shotPerShell = 12;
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
		// Waiting for the end of the frame keeps the light bright while that frame renders.
		yield return new WaitForEndOfFrame();
		_flashLight.intensity = kFlashLightIntensityMin;
	}
}
