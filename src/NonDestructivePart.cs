/*
 * Explode pushes the rigidbody instead of breaking it. It sets drag, picks a horizontal direction
 * within a quarter pi on either side of the given angle, scales sine and cosine by the impact
 * force for x and z, and adds a random upward 3 to 7 as a single velocity change.
 */
using UnityEngine;

public class NonDestructivePart : DestructivePart
{
	protected float impactForceMult = 1f;

	public override void Explode( float angle, bool isPSeffect = true )
	{
		rigidbody.drag = _drag;

		float enemyDeathForceRange = Mathf.PI * 0.25f;
		float randomAngle = angle + Random.Range( -enemyDeathForceRange, enemyDeathForceRange );
		float xForce = Mathf.Sin( randomAngle ) * _impactForce * impactForceMult;
		float zForce = Mathf.Cos( randomAngle ) * _impactForce * impactForceMult;
		float yForce = Random.Range( 3f, 7f );
		Vector3 impactForceVector = new Vector3( xForce, yForce, zForce );
		rigidbody.AddForce( impactForceVector, ForceMode.VelocityChange );
	}
}
