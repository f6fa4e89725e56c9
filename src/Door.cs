/*
 * Each frame casts a ray from one unit above the door, backward along its forward axis; hitting
 * the Player starts the level-ending coroutine.
 */
using System;
using UnityEngine;

[Serializable]
public class Door : MonoBehaviour
{
	public virtual void Start ()
	{
	}
	
	public virtual void Update ()
	{
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(transform.position + transform.up, -transform.forward, out hit))
		{
			if(hit.transform.tag == "Player")
			{
				StartCoroutine(
					((Level)Camera.main.GetComponent(typeof(Level))).EndLevel(true));
			}
		}
	}
}
