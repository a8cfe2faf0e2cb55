/*
 * An EnemyAI variant that puts itself in the ALIVE state in Start, so SetRoomStateToPlaying's
 * spawn pass skips it. It also loads its own sound clip and volume.
 */
using UnityEngine;

public class PrincessEnemy : EnemyAI
{
	//=========================================================================================
	// Unity Functions
	//=========================================================================================
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		SetState( eState.ALIVE );
		_enemySFXClip = Resources.Load( AudioDefs.kSFXPrincess ) as AudioClip;
		_enemySFXVolume = AudioDefs.kSFXPrincessVol;
	}
}
