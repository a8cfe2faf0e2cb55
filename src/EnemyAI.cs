/*
 * Drives one enemy. While ALIVE it turns toward the object named Hero with torque, thrusts
 * forward, and plays its creature sound every 4 to 8 seconds. It listens to the DestructiveParent
 * found with GetComponentInChildren. Once the dropped fraction reaches _percentHitToDie, it
 * explodes the remaining parts and destroys itself. The states run READY_TO_SPAWN (children
 * hidden), SPAWN (respawn animation), ALIVE (children shown) and DEAD; subclasses supply the sound
 * clip in Awake.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour 
{
	protected const float _kDelayBetweenSFXMin = 4.0f;
	protected const float _kDelayBetweenSFXMax = 8.0f;

	public Transform targetTrans;

	public string cloneResource;

	public enum eState {READY_TO_SPAWN=0, SPAWN=1, ALIVE=2, DEAD=3};

	private eState _state = eState.ALIVE;
	
    public float _percentHitToDie = 0.7f;
    public float _rotateSpeed = 0.2f;
    public float _moveSpeed = 0.7f;
	public float _blocksMergeSpeed = 0.2f;
	
	public float _blocksPercentToRespawn = 0.6f;
	public float checkRadiusToRespawn = 1.25f;

	private DestructiveParent _destructiveParent;
	private EnemyRespawnAnim _respawnAnim;

    protected AudioClip _enemySFXClip;
    protected float _currentSFXDelay;
    protected float _enemySFXVolume = 1.0f;

	public eState state{get{return _state;}}
	
	// ===============================
	// Unity hooks 
	// ===============================
	
	protected virtual void Awake()
	{
		// This throws if no object named Hero exists, because GameObject.Find returns null.
		targetTrans = GameObject.Find("Hero").transform;
        _currentSFXDelay = Random.Range(_kDelayBetweenSFXMin, _kDelayBetweenSFXMax);
    }

	protected virtual void Start()
	{
		_destructiveParent = gameObject.GetComponentInChildren<DestructiveParent>();
		// These respawn settings must reach DestructiveParent before any part drops, since each
		// drop may create an EnemyReconstructor from them.
		_destructiveParent.cloneResource = cloneResource;
		_destructiveParent.blocksMergeSpeed = _blocksMergeSpeed;
		_destructiveParent.blocksPercentToRespawn = _blocksPercentToRespawn;
		_destructiveParent.checkRadiusToRespawn = checkRadiusToRespawn;

		AddEventHandlers(true);
		// EnemyReconstructor sets an enemy it creates to SPAWN right after Instantiate, before
		// this Start runs. Start then hides the children, and they reappear when the animation
		// completes and sets ALIVE.
		SetState(eState.READY_TO_SPAWN);
	}

	void OnDestroy()
	{
		AddEventHandlers(false);
	}

	private void AddEventHandlers(bool add)
	{
		if (add)
		{
			_destructiveParent.PartDroppedEvent += PartDroppedHandler;
		}
		else
		{
			_destructiveParent.PartDroppedEvent -= PartDroppedHandler;
		}
	}

	// ===============================
	// Public methods
	// ===============================
	
	public void SetState(eState newState)
	{
		switch  (newState)
		{
			case eState.READY_TO_SPAWN:
				SetStateReadyToSpawn();
				break;
			case eState.SPAWN:
				SetStateSpawn();
				break;
			case eState.ALIVE:
				SetStateAlive();
				break;
			case eState.DEAD:
				SetStateDead();
				break;
		}
	}

	// ===============================
	// Private methods
	// ===============================
	
	private void SetStateReadyToSpawn()
	{
		_state = eState.READY_TO_SPAWN;
		SetChildrenActive(false);
	}
	
	private void SetStateSpawn()
	{
		_state = eState.SPAWN;
		GameObject obj = Instantiate(Resources.Load("Enemies/"+"EnemyRespawnAnim"), transform.position, default(Quaternion)) as GameObject;
		_respawnAnim = obj.GetComponent<EnemyRespawnAnim>();
		_respawnAnim.AnimCompleteEvent += RespawnAnimComplete;
		_respawnAnim.Animate();
	}
	
	private void SetStateAlive()
	{
		_state = eState.ALIVE;
		SetChildrenActive(true);
	}
	
	private void SetStateDead()
	{
		_state = eState.DEAD;
	}
	
	void FixedUpdate()
	{
		if (targetTrans == null)
			return;

		if (_state == eState.ALIVE)
		{
			UpdateRotation();
			UpdateThrust();	

            // Time.deltaTime inside FixedUpdate is the fixed step, so this countdown runs in
            // seconds.
            _currentSFXDelay -= Time.deltaTime;
            if (_enemySFXClip && _currentSFXDelay <= 0)
            {
                _currentSFXDelay = Random.Range(_kDelayBetweenSFXMin, _kDelayBetweenSFXMax);
                Managers.AudioManager.PlaySFX(_enemySFXClip, false, _enemySFXVolume);
            }
		}
	}

	private void UpdateRotation()
	{
		Vector3 toTarget = targetTrans.position - transform.position;
		float angle = Vector3.Angle(transform.forward, toTarget);	
		Vector3 cross = Vector3.Cross(transform.forward, toTarget);
		// Vector3.Angle gives degrees from 0 to 180, and the cross product's length is |toTarget|
		// times the sine of that angle. Torque therefore grows with both the misalignment and the
		// distance to the hero.
		rigidbody.AddTorque(cross * angle * _rotateSpeed);
	}
	
	private void UpdateThrust()
	{
		// Each physics step adds 0.7 units per second of forward velocity, whatever the mass.
		rigidbody.AddRelativeForce(Vector3.forward * _moveSpeed, ForceMode.VelocityChange);	
	}

	/// <summary>
	/// Unlike the value passed to PartDroppedHandler, this one is on a 0 to 100 scale.
	/// </summary>
	public float GetPercentDropped()
	{
		return _destructiveParent.GetPercentDropped();
	}

	private void Die(float angle)
	{
		if (_state == eState.DEAD)
			return;

		// The state becomes DEAD before ExplodeAll because each part it drops re-enters Die
		// through PartDroppedEvent; the guard above turns those calls away.
		SetState(eState.DEAD);
		_destructiveParent.ExplodeAll(angle);
		Destroy(gameObject);
	}

	private void PartDroppedHandler(float percentDropped, float angle)
	{
		// percentDropped is a fraction from 0 to 1. With 8 parts and a limit of 0.7, the 5th drop
		// gives 0.625 and the enemy survives, and the 6th gives 0.75 and kills it.
		if (percentDropped >= _percentHitToDie)
		{
			Die(angle);
		}
	}

	private void RespawnAnimComplete()
	{
		_respawnAnim.AnimCompleteEvent -= RespawnAnimComplete;
		SetState(eState.ALIVE);
	}

	private void SetChildrenActive(bool active)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(active);
		}
	}
}
