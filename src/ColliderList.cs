using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the colliders now inside this object's trigger.
/// </summary>
public class ColliderList : MonoBehaviour 
{
	public List<Collider> list = new List<Collider>();

	//======================
	// Unity hooks
	//======================

	void OnTriggerEnter(Collider other)
	{
		list.Add(other);
	}

	void OnTriggerExit(Collider other)
	{
		list.Remove(other);
	}
}
