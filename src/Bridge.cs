using System;
using UnityEngine;

/// <summary>
/// A bridge made of child blocks; the last block in blockList is the end that grows and shrinks.
/// </summary>
[Serializable]
public class Bridge : MonoBehaviour
{
	public UnityScript.Lang.Array blockList = new UnityScript.Lang.Array();
	public bool init = false;
	
	public virtual void Start ()
	{
		Init();
	}
	
	public virtual void Init ()
	{
		if(init)
			return;
		
		// fill the list of blocks
		foreach(Transform block in transform)
		{
			blockList.Push(block);
		}
		
		init = true;
	}
	
	/// <summary>
	/// The new block is a copy of the last one, placed one unit along its right axis.
	/// </summary>
	public virtual void AddBlock ()
	{
		// clone the last of the list
		Transform last = (Transform)(blockList[blockList.length-1]);
		Transform newbe = (Transform)Instantiate(last,
			last.position + last.right,
			last.rotation);
		newbe.parent = transform; // new block goes in my hierarchy
		
		// push into the list
		blockList.Push(newbe.transform);
	}
	
	/// <summary>
	/// RemoveBlock always leaves at least one block.
	/// </summary>
	public virtual void RemoveBlock ()
	{
		// lasto block will nevet be destroyed
		if(blockList.length > 1)
		{
			// get last Transform (the last pushed) and list length
			Transform last = (Transform)(blockList.Pop());
			
			// destroy the block
			Destroy(last.gameObject);
		}
	}
}
