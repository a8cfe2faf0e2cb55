using UnityEngine;

/// <summary>
/// An EnemyAI variant that differs only in its sound. After the base setup, Awake loads the rat
/// clip and its volume.
/// </summary>
public class RatEnemy : EnemyAI 
{
	//=========================================================================================
	// Unity Functions
	//=========================================================================================
	protected override void Awake()
	{
		base.Awake();
		_enemySFXClip = Resources.Load( AudioDefs.kSFXRat ) as AudioClip;
		_enemySFXVolume = AudioDefs.kSFXRatVol;
	}
}
