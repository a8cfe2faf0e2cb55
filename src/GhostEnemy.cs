/*
 * Enemy variant that sets the ghost sound and its volume after base Awake seeds the random sound
 * delay.
 */
using UnityEngine;

public class GhostEnemy : EnemyAI 
{
	// ====================
	// Unity hooks
	// ====================

	protected override void Awake()
	{
		base.Awake();

        _enemySFXClip = Resources.Load(AudioDefs.kSFXGhost) as AudioClip;
        _enemySFXVolume = AudioDefs.kSFXGhostVol;
	}
}
