/*
 * Builds an a-by-b Vector3 grid, every element Vector3.zero.
 */
using UnityEngine;

public class MultiDim
{
	public static Vector3[,] Vector3Array(int a, int b)
	{
		return new Vector3[a, b];
	}
}
