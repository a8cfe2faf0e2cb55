/*
 * An EnemyAI variant that differs only in its sound. After the base setup, Awake loads the ogre
 * clip and its volume.
 */
using UnityEngine;

public class OgreEnemy : EnemyAI
{
	//=========================================================================================
	// Unity Functions
	//=========================================================================================
	protected override void Awake()
	{
		base.Awake();

		_enemySFXClip = Resources.Load( AudioDefs.kSFXOgre ) as AudioClip;
		_enemySFXVolume = AudioDefs.kSFXOgreVol;
	}
}
