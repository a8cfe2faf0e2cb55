/*
 * Deals periodic contact damage: on a fixed interval it sends an ApplyDamage message to every
 * collider held by the sibling ColliderList.
 */
using UnityEngine;

public class CloseAttack : MonoBehaviour 
{
	public float attackRate = 1f;
	public int damagePoints = 5;

	private float _currentAttackRate;
	private ColliderList _colliderList;

	private bool doAttack = true;

	//======================
	// Unity hooks
	//======================
	
	void Awake()
	{
		_colliderList = GetComponent<ColliderList>();
	}

	/// <summary>
	/// The countdown starts at zero, so the first attack fires on the first frame; after that one
	/// fires every attackRate seconds.
	/// </summary>
	void Update()
	{
		_currentAttackRate -= Time.deltaTime;
		if (_currentAttackRate > 0)
			return;
			
		if(doAttack)
			Attack();		
	}

	//======================
	// Private Methods
	//======================
	
	private void Attack()
	{
		_currentAttackRate = attackRate;

		foreach (Collider collider in _colliderList.list)
		{
			if (collider == null)
				continue;

			// The hit angle stays 0, so parts that receive this drop toward world +Z before their
			// random spread.
			ApplyDamageArgs applyDamageArgs = new ApplyDamageArgs();
			applyDamageArgs.damagePoints = damagePoints;
			collider.gameObject.SendMessage("ApplyDamage", applyDamageArgs, SendMessageOptions.DontRequireReceiver);
		}
	}
}
