/*
 * Sets the attached camera's background to solid black on start; Update does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraColorChange : MonoBehaviour
{
	public float speed = 30f;
	public float rangeMin;
	public float rangeMax = 0.05f;
	
	public virtual void Start ()
	{
		GetComponent<Camera>().backgroundColor = Color.black;
	}
	
	public virtual void Update ()
	{
	}
}
