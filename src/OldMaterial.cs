/*
 * Holds a Material assigned in the Inspector and has no behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class OldMaterial : MonoBehaviour
{
	public Material mat;

	public virtual void Main()
	{
	}
}
