using System;
using UnityEngine;

/// <summary>
/// A single block of a room. Overturning spreads to its two nearest sibling blocks, with a short
/// delay, as a chain reaction.
/// </summary>
[Serializable]
public class Block : MonoBehaviour
{
	private Transform nearestBlock1;
	private Transform nearestBlock2;
	private bool isOverturing = false;
	private bool isOverturned = false;
	private bool isPassedover = false;			// ha passato la coordinata di 90 gradi di rotazione
	private bool stopAtEnd;						// va fermata la ricorsivitÃ  dei blocchi
	public float turningTime = 0.5f;			// tempo impiegato per fare la rotazione
	public float timeSinceNextTurning = 0.2f;	// tempo prima che si faccia la rotazione dei blocchi adiacenti
	private float overturningStartTime;
	private Transform initialTransform;
	
	
	
	// SOLO PER CLONE TEMPORANEO
	private bool justTmp = false;		// mi assicura che non siano violate le condizioni di uscita dal metodo Overturn
											// facendo friggere il computer col la recorsivitÃ  infinita dell'azione
	
	
	private GameObject playerOnMe;		// giocatore sopra questo blocco
	private UnityScript.Lang.Array objectOnMe;			// oggetto sopra questo blocco
	public Room myRoom;
	
	/// <summary>
	/// Temporary clones are skipped so they never join the chain.
	/// </summary>
	public virtual void Start ()
	{
		// never overturn a tmp block
		if(justTmp)
			return;
		
		nearestBlock1 = MyUtils.GetNearestBrother(transform, null);
		nearestBlock2 = MyUtils.GetNearestBrother(transform, nearestBlock1);
		
		myRoom = (Room)transform.parent.GetComponent(typeof(Room));
	}
	
	public virtual void Update ()
	{
		if(justTmp)
			return;
		
		// turning finished?
		if(isOverturing && Time.time > (overturningStartTime + turningTime))
		{
			isOverturing = false;
			isOverturned = true;

			// set the correct rotation to match the overturned ghost cube
			initialTransform.RotateAround(transform.position, transform.right, 180);
			transform.rotation = initialTransform.rotation;
			Destroy(initialTransform.gameObject);
			
			if(stopAtEnd)
				((Room)transform.parent.GetComponent(typeof(Room))).EndOverturn();
		}
		
		// rotating to overturn
		if(isOverturing)
			transform.RotateAround(transform.position, transform.right, (180/turningTime) * Time.deltaTime);
		
		// i can overturn the next blocks, if not did
		if(isOverturing || isOverturned)
			if(!isPassedover && Time.time > (overturningStartTime + timeSinceNextTurning) && !stopAtEnd)
			{
				isPassedover = true;
				((Block)nearestBlock1.GetComponent(typeof(Block))).Overturn();
				((Block)nearestBlock2.GetComponent(typeof(Block))).Overturn();
			}
	}
	
	/// <summary>
	/// Ignored if the block is already turning or has already turned, which ends the recursion.
	/// </summary>
	public virtual void Overturn ()
	{
		if(IsYetToOverturn())
		{
			GetComponent<AudioSource>().Play();
			
			// set overturning status
			isOverturing = true;
			overturningStartTime = Time.time;
			myRoom.isOverturning = true; // set my room status as overturning...
			
			// create an unmovable and unactivable empty cube cloned from this block (the old position is very important)
			initialTransform = (Transform)Instantiate(transform, transform.position, transform.rotation);
			initialTransform.gameObject.layer = 2; // Rivelabile solo dai raggi

			// remove the children of the tmp so the player will not be sticked on it
			int count = initialTransform.childCount;
			for(int i=0; i<count; i++)
				Destroy(initialTransform.GetChild(i).gameObject);
			
			((Block)initialTransform.GetComponent(typeof(Block))).SetJustTmp();
			
			// se i blocchi vicini sono giÃ  sottosopra, fermo la ricorsivitÃ  dei blocchi overturn
			if(!((Block)nearestBlock1.GetComponent(typeof(Block))).IsYetToOverturn() 
				&& !((Block)nearestBlock2.GetComponent(typeof(Block))).IsYetToOverturn())
				stopAtEnd = true;
		}
	}
	
	/// <summary>
	/// Records each device's on state in wasOn before turning it off, so ResetOverturn can restore
	/// it.
	/// </summary>
	public virtual void TurnOffObject ()
	{
		if(objectOnMe != null && objectOnMe.length > 0)
		{
			foreach(GameObject go in objectOnMe)
			{
				ActiveObject obj = (ActiveObject)go.GetComponent(typeof(ActiveObject));
				obj.wasOn = obj.IsOn();
				obj.TurnOff();
			}
		}
	}
	
	/// <summary>
	/// Restores the pre-flip rotation from the clone, detaches the player and turns back on only
	/// the devices that were on.
	/// </summary>
	public virtual void ResetOverturn ()
	{
		// remove the tmp block
		if(initialTransform)
		{
			initialTransform.RotateAround(transform.position, transform.right, 180);
			transform.rotation = initialTransform.rotation;
			Destroy(initialTransform.gameObject);
		}
		
		isOverturing = false;
		isOverturned = false;
		isPassedover = false;
		stopAtEnd = false;
		
		// al reset, stacco il player da questo blocco
		if(playerOnMe)
		{
			playerOnMe.transform.parent = null;
			
			// fix a bug of index height error at start playing
			{
				int val = 0;
				Vector3 v = playerOnMe.transform.position;
				v.z = val;
				playerOnMe.transform.position = v;
			}
		}
		playerOnMe = null;
		
		if(objectOnMe != null && objectOnMe.length > 0)
		{
			foreach(GameObject go in objectOnMe)
			{
				ActiveObject obj = (ActiveObject)go.GetComponent(typeof(ActiveObject));
				// attach it again
				if(obj.wasOn)
				{
					obj.TurnOn();
					obj.Shoot();
				}
			}
		}
	}
	
	public virtual void SetJustTmp ()
	{
		justTmp = true;
	}
	
	public virtual bool IsYetToOverturn ()
	{
		return (!isOverturned && !isOverturing);
	}

	public virtual bool IsOverturning ()
	{
		return isOverturing;
	}
	
	public virtual void SetPlayerOnMe (GameObject player)
	{
		playerOnMe = player;
		playerOnMe.transform.parent = transform;
	}
	
	public virtual void SetObjectOnMe (GameObject _object)
	{
		if(objectOnMe == null)
			objectOnMe = new UnityScript.Lang.Array();
		
		objectOnMe.Push(_object);
		_object.transform.parent = transform;
	}
}
