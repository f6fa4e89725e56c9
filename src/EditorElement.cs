/*
 * Gives a placed element an id and a type string, and pushes its GameObject onto the static
 * elements array, which every EditorElement shares. It also holds per-type settings such as target
 * ids, an inverse flag and a room move target and speed.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class EditorElement : MonoBehaviour
{
	public int id;
	[NonSerialized]
	public static int nextId = 0;
	public string type;
	public bool defaultActive = true;
	public int length = 1;
	public string textRef = string.Empty;
	public int teleporterTarget = 0;
	public int receiverTarget = 0;
	public bool receiverInverse = false;
	public Vector3 roomTarget = new Vector3(0,0,0);
	public float roomSpeed = 0;
	private bool init = false;

	[NonSerialized]
	public static UnityScript.Lang.Array elements = new UnityScript.Lang.Array();

	public virtual void Init (string t)
	{
		// Because of this guard, the first Init or InitNoInc call wins and later calls do nothing,
		// so each element is pushed onto elements at most once.
		if (init) {
			return;
		}

		id = nextId;
		nextId++;
		type = t;
		elements.Push (this.gameObject);

		init = true;
	}

	public virtual void InitNoInc (string  t, int  _id)
	{
		if (init) {
			return;
		}

		// Unlike Init, this takes the id from the caller and leaves nextId unchanged.
		id = _id;
		type = t;
		elements.Push (this.gameObject);
		
		init = true;
	}
}
