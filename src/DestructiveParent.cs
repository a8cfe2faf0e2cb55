/*
 * Turns each direct child into a breakable part, counts how many have been knocked off, and
 * reports the dropped fraction through PartDroppedEvent. Each part is counted once, because its
 * drop event is unsubscribed when it drops. Each drop also makes sure an EnemyReconstructor exists
 * for this tag, built from the respawn fields that EnemyAI.Start copies in. ExplodeAll knocks off
 * all parts still attached for a death effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestructiveParent : MonoBehaviour 
{
	public delegate void PartDroppedHandler(float percentDropped, float angle);
	public event PartDroppedHandler PartDroppedEvent;

	public bool childrenAreNonDestructiveParts;

	[HideInInspector]public string cloneResource;
	[HideInInspector]public float blocksMergeSpeed;
	[HideInInspector]public float blocksPercentToRespawn;
	[HideInInspector]public float checkRadiusToRespawn;

	private int _totalPartsPerEnemy;
	private int _numDroppedParts;

	private List<DestructivePart> _parts;

    protected AudioClip _enemyExplodeSFXClip;

	// ===========================
	// Unity hooks 
	// ===========================

	void Awake()
	{
		// Only direct children present at Awake are counted. This is the denominator for every
		// fraction here, so with no children GetPercentDropped computes 0/0 and returns NaN.
		_totalPartsPerEnemy = transform.childCount;

		_parts = new List<DestructivePart>();
		for (int n = 0; n < _totalPartsPerEnemy; n++)
		{
			Transform child = transform.GetChild(n);
			// Parts take the parent's tag so EnemyReconstructor can find loose blocks of this
			// enemy type with FindGameObjectsWithTag.
			DestructivePart part = !childrenAreNonDestructiveParts ? child.gameObject.AddComponent<DestructivePart>() : child.gameObject.AddComponent<NonDestructivePart>();
			part.gameObject.tag = gameObject.tag;
			part.PartDroppedEvent += PartDropped;
			part.DestroyedEvent += PartDestroyed;
			_parts.Add(part);
		}

        _enemyExplodeSFXClip = Resources.Load(AudioDefs.kSFXEnemyExplode) as AudioClip;
	}

	/// <summary>
	/// Destroyed parts compare equal to null in Unity and are skipped; PartDestroyed already
	/// unsubscribed them.
	/// </summary>
	void OnDestroy()
	{
		foreach (DestructivePart part in _parts)
		{
			if (part == null)
				continue;
			part.PartDroppedEvent -= PartDropped;
			part.DestroyedEvent -= PartDestroyed;
		}
	}

	// ===========================
	// Public methods
	// ===========================

	public void ExplodeAll(float angle)
	{
		// Drop unparents each part, so only parts still attached are found here. These drops skip
		// the per-part particles and sound, and each one still raises PartDroppedEvent.
		DestructivePart[] parts = GetComponentsInChildren<DestructivePart>();
		foreach (DestructivePart part in parts)
		{
			part.Drop(angle, false, false);
		}

		GameObject obj = Instantiate(Resources.Load("Particals/"+"EnemyDiePS")) as GameObject;
		obj.transform.position = gameObject.transform.position;

        if (_enemyExplodeSFXClip)
            Managers.AudioManager.PlaySFX(_enemyExplodeSFXClip, false, AudioDefs.kSFXEnemyExplodeVol);
	}

	// ===========================
	// Private methods
	// ===========================

	private void PartDropped(DestructivePart part, float angle)
	{
		part.PartDroppedEvent -= PartDropped;

        AddReconstructorIfNeeded();

		_numDroppedParts++;

		if (PartDroppedEvent != null)
		{
			// Listeners get a fraction from 0 to 1, not a percent: the 3rd of 8 parts gives 0.375.
			PartDroppedEvent((float)_numDroppedParts / (float)_totalPartsPerEnemy, angle);
		}
	}

	/// <summary>
	/// Returns the percent of parts dropped, e.g. 5 of 8 gives 62.5.
	/// </summary>
	public float GetPercentDropped()
	{
		return (float)_numDroppedParts / (float)_totalPartsPerEnemy * 100f;
	}

	private void AddReconstructorIfNeeded()
	{
		if (gameObject == null)
			return;

		// special case for the rats, they don't respawn
		if (gameObject.tag == "Rat")
			return;

		// Only one reconstructor is made per block tag; if an existing one serves this tag,
		// nothing is created. A null object or one without the component also ends the search, and
		// nothing is created then either.
		GameObject[] reconstructors = GameObject.FindGameObjectsWithTag("EnemyReconstructor");
		foreach (GameObject reconstructorObj in reconstructors)
		{
			if (reconstructorObj == null)
				return;
			
			EnemyReconstructor reconstructor = reconstructorObj.GetComponent<EnemyReconstructor>();
			if (reconstructor == null)
				return;
			
			if (gameObject == null)
				return;

			if (reconstructor.blockTag == gameObject.tag)
				return;
		}

		// The reconstructor gets this enemy's part count along with the settings, so its
		// thresholds use the same total.
		GameObject obj = Instantiate(Resources.Load("Enemies/"+"EnemyReconstructor")) as GameObject;
		EnemyReconstructor newReconstructor = obj.GetComponent<EnemyReconstructor>();
		newReconstructor.blockTag = gameObject.tag;
		newReconstructor.enemyResourcePath = cloneResource;
		newReconstructor.blocksMergeSpeed = blocksMergeSpeed;
		newReconstructor.blocksPercentToRespawn = blocksPercentToRespawn;
		newReconstructor.totalPartsPerEnemy = _totalPartsPerEnemy;
		newReconstructor.checkRadius = checkRadiusToRespawn;
	}

	private void PartDestroyed(DestructivePart part)
	{
		part.PartDroppedEvent -= PartDropped;
		part.DestroyedEvent -= PartDestroyed;
	}
}
