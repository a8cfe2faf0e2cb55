using UnityEngine;

/// <summary>
/// Each physics step, walks the hero's rigidbody at speed from the Horizontal and Vertical axes,
/// relative to the way the hero faces. Falling is left to gravity.
/// </summary>
public class RigidbodyFPSController : MonoBehaviour
{
	public float speed = 6.0f;

	void FixedUpdate()
	{
		Vector3 velocity = transform.TransformDirection( new Vector3( Input.GetAxis( "Horizontal" ), 0f, Input.GetAxis( "Vertical" ) ) ) * speed;
		velocity.y = rigidbody.velocity.y;
		rigidbody.velocity = velocity;
	}
}
