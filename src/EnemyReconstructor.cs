/*
 * Gathers the loose blocks of one enemy type and rebuilds an enemy from them. Every physics step
 * it collects all parts carrying blockTag and keeps the DROPPED ones. It drifts toward their
 * centre, pulls them in, and scales its sparkle particles by progress toward the respawn
 * threshold. When enough dropped parts lie within checkRadius and the enemy cap allows, it
 * consumes them and spawns a fresh enemy. It destroys itself once no part with its tag remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyReconstructor : MonoBehaviour 
{
	public const int kMaxEnemiesActiveOnce = 6;
	public const int kMaxOgreEnemiesActiveOnce = 4;

	private const float _kMoveEase = 6f;
	private const float _kSparkleMinY = 0f;

	public string blockTag;

	public bool canRespawn;
	public bool isRoomComplete;

	public float checkRadius;

	private List<DestructivePart> _parts;
	private List<DestructivePart> _droppedParts;
	private List<DestructivePart> _closeParts;
	
	public string enemyResourcePath;

	public float blocksPercentToRespawn;
	public float blocksMergeSpeed;
	public int totalPartsPerEnemy;
	
	private GameObject _sparkleObj;
	private GameObject _sparkleObj2;
	private GameObject _columnObj;
	private ParticleSystem _sparkleParticleSys;
	private ParticleSystem _sparkleParticleSys2;
	private float _partSys1MaxEmissionRate;
	private float _partSys2MaxEmissionRate;

	private const float _kColumnAnimDur = 0.3f;
	private const float _kColumnScale = 0.2f;
	// ===============================
	// Unity hooks 
	// ===============================

	void Awake()
	{
		// The tag lets DestructiveParent find existing reconstructors, so only one is made per
		// block tag.
		tag = "EnemyReconstructor";
		
		_sparkleObj = transform.Find("SpawnSparkle").gameObject;
		_columnObj = transform.Find("SpawnColumn").gameObject;
		_sparkleObj2 = _sparkleObj.transform.Find("spawningSpakle").gameObject;
		
		_sparkleParticleSys = _sparkleObj.GetComponent<ParticleSystem>();
		_sparkleParticleSys2 = _sparkleObj2.GetComponent<ParticleSystem>();
		
		_partSys1MaxEmissionRate = _sparkleParticleSys.emissionRate;
		_partSys2MaxEmissionRate = _sparkleParticleSys2.emissionRate;
		
		_parts = new List<DestructivePart>();
		_droppedParts = new List<DestructivePart>();
		_closeParts = new List<DestructivePart>();
	}

	void Start()
	{
		_columnObj.SetActive(false);
	}

	void FixedUpdate()
	{
		// The order matters: each step reads the list filled by the one before, and all the lists
		// are rebuilt from scratch every step.
		FindParts();
		UpdateDroppedParts();
		UpdateCloseParts();

		UpdateCanRespawn();

		UpdatePosition();
		UpdateSparkle();
		ApplyForces();
		CheckRespawn();
	}

	private void FindParts()
	{
		_parts.Clear();

		GameObject[] blocksWithTag = GameObject.FindGameObjectsWithTag(blockTag);
		foreach (GameObject obj in blocksWithTag)
		{
			DestructivePart part = obj.GetComponent<DestructivePart>();
			if (part != null)
			{
				_parts.Add(part);
			}
		}
	}

	private void UpdateCanRespawn()
	{
		int numDroppedParts = 0;

		foreach (DestructivePart part in _parts)
		{
			if (part != null)
			{
				if (part.state == DestructivePart.eState.DROPPED || part.state == DestructivePart.eState.FALLING)
				{
					numDroppedParts++;
				}
			}
		}

		if (_parts.Count == 0)
		{
			canRespawn = false;
		}
		else
		{
			// FALLING and DROPPED parts are counted against the full enemy size. With 8 parts and
			// a threshold of 0.6, 5 loose parts give 0.625 and set this true, while 4 give 0.5.
			canRespawn = (float)numDroppedParts/(float)totalPartsPerEnemy >= blocksPercentToRespawn;
		}
	}

	private void UpdateDroppedParts()
	{
		_droppedParts.Clear();
		bool partsFound = false;
		foreach (DestructivePart part in _parts)
		{
			if (part != null)
			{
				partsFound = true;
				if (part.state == DestructivePart.eState.DROPPED)
					_droppedParts.Add(part);
			}
		}

		// Destroy is deferred to the end of the frame, so the rest of this step still runs, on
		// empty lists.
		if (partsFound == false)
			Destroy (gameObject);
	}

	private void UpdateCloseParts()
	{
		_closeParts.Clear();

		foreach (DestructivePart part in _droppedParts)
		{
			if (Vector3.Distance(part.transform.position, gameObject.transform.position) < checkRadius)
			{
				_closeParts.Add(part);
			}
		}
	}

	private void UpdatePosition()
	{
		if (_droppedParts.Count <= 1)
			return;

		Vector3 newPos = Vector3.zero;
		foreach (DestructivePart part in _droppedParts)
		{
			if (part != null)
				newPos += part.transform.position;
		}
		newPos /= _droppedParts.Count;

		// Moves one sixth of the remaining gap each step: a centre 6 units away brings it 1 unit
		// closer. With one dropped part or none, it stays put.
		transform.Translate((newPos - transform.position)/_kMoveEase);
	}

	private void UpdateSparkle()
	{
		if (_parts.Count == 0)
			return;


		// Emission follows progress toward the threshold. For example, 3 close parts of 8 with a
		// threshold of 0.6 give 0.375 / 0.6 = 0.625 of the maximum rate; the value is capped at 1.
		float percentFull = ((float)_closeParts.Count/(float)totalPartsPerEnemy)/blocksPercentToRespawn;
		if (percentFull > 1)
			percentFull = 1;

		_sparkleParticleSys.emissionRate = _partSys1MaxEmissionRate * percentFull;
		_sparkleParticleSys2.emissionRate = _partSys2MaxEmissionRate * percentFull;
	}

	private void ApplyForces()
	{
		if (_droppedParts.Count <= 1)
			return;

		foreach (DestructivePart part in _droppedParts)
		{
			if (part == null)
				continue;

			Vector3 forceVector = transform.position - part.transform.position;
			float angle = Mathf.Atan2(forceVector.z, forceVector.x);

			// Atan2 reduces the offset to a horizontal direction, so each part gains
			// blocksMergeSpeed of velocity toward the reconstructor per step whatever its
			// distance. The vertical offset is ignored.
			part.rigidbody.AddForce(new Vector3(Mathf.Cos(angle) * blocksMergeSpeed, 0, Mathf.Sin(angle) * blocksMergeSpeed), ForceMode.VelocityChange);
		}
	}

	private void CheckRespawn()
	{
		// Once the room is complete, only Princess blocks can still respawn.
		if (isRoomComplete == true  
		    && blockTag != "Princess")
			return;

		if (_parts.Count == 0)
			return;

		if ((float)_closeParts.Count/(float)totalPartsPerEnemy >= blocksPercentToRespawn)
		{
			int maxEnemies;

			if (blockTag == "Ogre")
				maxEnemies = kMaxOgreEnemiesActiveOnce;
			else
				maxEnemies = kMaxEnemiesActiveOnce;

			// The count covers every object tagged Enemy, not only this type; Ogre blocks use a
			// cap of 4 instead of 6. While below the threshold or at the cap, the parts stay and
			// are checked again next step.
			if (GetNumberOfActiveEnemies() < maxEnemies)
			{
				RespawnEnemy();
			}
		}
	}

	private int GetNumberOfActiveEnemies()
	{
		return GameObject.FindGameObjectsWithTag("Enemy").Length;
	}

	private void RespawnEnemy()
	{
		foreach (DestructivePart part in _closeParts)
		{
			// Every part within the radius is consumed, even beyond the number the threshold
			// needed.
			Destroy(part.gameObject);
		}

		GameObject enemyObj = Instantiate(Resources.Load(enemyResourcePath), gameObject.transform.position, default(Quaternion)) as GameObject;
		EnemyAI enemy = enemyObj.GetComponent<EnemyAI>();
		// Remove throws if the path is shorter than eight characters.
		enemy.name = enemyResourcePath.Remove(0,8);
		enemy.SetState(EnemyAI.eState.SPAWN);
	}

}
