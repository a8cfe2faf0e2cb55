/*
 * Models one breakable block through four states: attached (DEFAULT), knocked off and tumbling
 * (FALLING), resting loose (DROPPED) and gone (EXPLODED). The first ApplyDamage drops it with a
 * physics impulse. A second hit after it settles destroys it, and hits while FALLING do nothing.
 * Drop raises PartDroppedEvent for the owning DestructiveParent, and OnDestroy raises
 * DestroyedEvent so listeners can unsubscribe.
 */
using UnityEngine;

public class DestructivePart : MonoBehaviour 
{
	public delegate void PartDroppedHandler(DestructivePart part, float angle);
	public event PartDroppedHandler PartDroppedEvent;

	public delegate void DestroyedHandler(DestructivePart part);
	public event DestroyedHandler DestroyedEvent;

	public enum eState {DEFAULT=0, FALLING=1, DROPPED=2, EXPLODED=3};

    protected AudioClip _explodeSFXClip;
    protected AudioClip _hitSFXClip;

	protected eState _state;
	protected float _impactForce = 10f;
	protected float _fallDuration = 1f;
	protected float _drag = 0.5f;
	
	public eState state{get{return _state;}}
	
	// ==================================
	// Unity hooks
	// ==================================
	
	void Start()
	{
		gameObject.layer = 10;
		gameObject.AddComponent<BoxCollider>();
		// The collider starts as a trigger, so an attached part detects contacts without colliding
		// physically. Drop later makes it solid.
		collider.material = Resources.Load("Physics Materials/EnemyPartPhysicsMaterial") as PhysicMaterial;
		collider.isTrigger = true;

        _explodeSFXClip = Resources.Load(AudioDefs.kSFXBlockExplode) as AudioClip;
        _hitSFXClip = Resources.Load(AudioDefs.kSFXBlockHit) as AudioClip;
	}

	void OnDestroy()
	{
		if (DestroyedEvent != null)
			DestroyedEvent(this);
	}
	
	void Update()
	{
		if (_state == eState.FALLING)
		{
			// Falling lasts one second from the drop. The part then returns to layer 10 and
			// becomes DROPPED, the only state that explodes on a hit and that EnemyReconstructor
			// gathers.
			_fallDuration -= Time.deltaTime;
			if (_fallDuration < 0)
			{
				gameObject.layer = 10;
				_state = eState.DROPPED;
			}
		}
		
		// Parts that fall out of the level are destroyed, which also raises DestroyedEvent.
		if (gameObject.transform.position.y <= -40f)
		{
			Debug.Log (" Block detected below -40, so going to destroy it");
			Destroy(gameObject);
		}
	}
	
	// ==================================
	// Public methods
	// ==================================
	
	public void ApplyDamage(ApplyDamageArgs args)
	{
		switch (_state)
		{
			case eState.DEFAULT:
				Drop(args.worldHitAngleRad);
				break;
			case eState.DROPPED:
				Explode(args.worldHitAngleRad);
				break;
		}
	}

	public void Drop(float angle, bool isPSeffect = true, bool playSnd = true)
	{
		if (_state != eState.DEFAULT)
			return;

		_state = eState.FALLING;

		gameObject.layer = 11;

		transform.parent = null;
		collider.isTrigger = false;
		gameObject.AddComponent<Rigidbody>();
		rigidbody.drag = _drag;

		// Adds up to 45 degrees of random spread either way. The horizontal push has magnitude 10,
		// at an angle measured from +Z toward +X; with angle 0 and no spread the impulse is (0, 3
		// to 7, 10).
		float randomAngle = angle + Random.Range(-Mathf.PI/4f, Mathf.PI/4f);
		float forceX = Mathf.Sin(randomAngle) * _impactForce;
		float forceZ = Mathf.Cos(randomAngle) * _impactForce;
		float forceY = Random.Range(3f,7f);

		Vector3 force = new Vector3(forceX, forceY, forceZ);
		// VelocityChange changes the velocity by this vector whatever the part's mass.
		rigidbody.AddForce(force, ForceMode.VelocityChange);

		if (isPSeffect)
		{
		GameObject obj = Instantiate(Resources.Load("Particals/"+"BlockOnEnemyHitPS")) as GameObject;
		obj.transform.position = gameObject.transform.position;
		}

        if (_hitSFXClip && playSnd)
            Managers.AudioManager.PlaySFX(_hitSFXClip, false, AudioDefs.kSFXBlockHitVol);

		if (PartDroppedEvent != null)
		{
			PartDroppedEvent(this, angle);
		}
	}
	
	// may need access to this method when extending
	public virtual void Explode(float angle, bool isPSeffect = true)
	{
		// Guards against a second explosion before the deferred Destroy takes effect.
		if (_state == eState.EXPLODED)
			return;

		_state = eState.EXPLODED;

		if (isPSeffect)
		{
		GameObject obj = Instantiate(Resources.Load("Particals/"+"BlockOnGroundHitPS")) as GameObject;
		obj.transform.position = gameObject.transform.position;
		}

        if (_explodeSFXClip)
            Managers.AudioManager.PlaySFX(_explodeSFXClip, false, AudioDefs.kSFXBlockExplodeVol);

        Destroy(gameObject);
	}
}
