using UnityEngine;

/// <summary>
/// Raises this object's trigger enter and exit as events, each handed the other collider.
/// </summary>
public class ColliderTriggerEvents : MonoBehaviour 
{
	public delegate void TriggerHandler(Collider collider);
	public event TriggerHandler TriggerEnterEvent;
	public event TriggerHandler TriggerExitEvent;

	//======================
	// Unity hooks
	//======================

	void OnTriggerEnter(Collider collider)
	{
		if (TriggerEnterEvent != null)
			TriggerEnterEvent(collider);
	}

	void OnTriggerExit(Collider collider)
	{
		if (TriggerExitEvent != null)
			TriggerExitEvent(collider);
	}
}
