/*
 * Drives a level's interactive props (bridge emitters, lasers, tesla coils, overturn-ray guns,
 * teleporters and moving rooms) from one component whose behaviour is chosen by its type field.
 * Start links a non-room object to the Block behind it, or records a room's starting point, and
 * then turns the object on if defaultActive is set. TurnOn and TurnOff create and destroy the
 * per-type helpers: the bridge instance, the line renderer and spark, or the thunder generator.
 * The activeObj flag guards both calls. FixedUpdate runs the matching per-step effect only while
 * that flag is true, and paired teleporters coordinate by reading and writing each other's fields.
 */
using System;
using UnityEngine;

[Serializable]
public class ActiveObject : MonoBehaviour
{
	// GENERIC
	public ObjectType type;
	public Block block;
	// BRIDGE RAY
	public GameObject bridgeRay;
	private GameObject bridge;
	// LASER RAY
	public Texture laserTexture;
	public GameObject scintille;
	private GameObject myScintille;
	
	private Transform lastReceiver;
	// OVERTURN RAY
	public GameObject overturnBall;
	// TELEPORTER
	public Transform teleporterTarget;
	/// <summary>
	/// Seconds from stepping on the pad to being moved to the target; teleporterDelay2 is when
	/// control returns, so with 2 and 4 the player arrives after two seconds and is frozen for four
	/// in all.
	/// </summary>
	public float teleporterDelay = 2f;
	public float teleporterDelay2 = 4f;
	private bool teleporting = false;
	private float teleportingStartTime;
	private bool teleported = false;
	private bool teleporterJustUsed = false;			//the player has just used a teleporter!
	public float teleporterUseTime = 0;
	/// <summary>
	/// Once the player steps off the destination pad, its teleporterJustUsed flag is cleared after
	/// this many seconds, so arriving does not immediately send the player back.
	/// </summary>
	public float teleporterReuseTime = 0.5f;
	// ROOM
	private bool roomBackward = false;
	private Vector3 roomStartPosition;
	public Vector3 roomTarget;
	public float roomSpeed;
	public bool isRoom = false;
	/// <summary>
	/// Displacement applied by the most recent MoveRoom step.
	/// </summary>
	public Vector3 oldRoomMovement;
	
	private bool activeObj;
	public bool defaultActive;
	
	// door of this room
	public Transform myDoor;
	
	// 2nd TELEPORTER
	
	private ActiveObject targetActObj;
	/// <summary>
	/// Teleport step counter: set to 1 on start, 2 once the player is rotated toward the target, 3
	/// after the move.
	/// </summary>
	private int teleporting_phase;
	
	// ActiveObject "backup" [restored at the beginning of a game]
	public bool wasOn = false;

	public virtual void Start ()
	{
		RaycastHit hit = new RaycastHit();
		// Rooms only remember where they start, because MoveRoom shuttles them back to this point.
		if(type == ObjectType.room)
		{
			roomStartPosition = transform.position;
		}
		else
		{
			//assicurarsi che il raggio non rilevi questo oggetto
			gameObject.layer = 2;
			// Unity's layer 2 is Ignore Raycast, so this ray, starting 0.1 in front and going
			// backward, finds the Block this object sits on; SetObjectOnMe also parents the object
			// to that block.
			if(Physics.Raycast(transform.position + (transform.forward*0.1f), -transform.forward, out hit))
			{
				block = (Block)hit.transform.GetComponent(typeof(Block));
			  	if(block)
					block.SetObjectOnMe(gameObject);
			}
			// Back on the default layer so other rays, such as lasers, can hit the object again.
			gameObject.layer = 0;
		}
		if(defaultActive)
			TurnOn();
	}
	
	public virtual void FixedUpdate()
	{
		switch (type)
		{
			case ObjectType.bridge:
				if(activeObj)
					GenerateBridge();
						
				break;
			
			case ObjectType.laser:
				// When a laser is switched off, its last receiver is told once that it lost the
				// beam, and the reference is cleared so the call is not repeated.
				if(activeObj)
					GenerateLaser();
				else if(lastReceiver != null && lastReceiver.GetComponent(typeof(LaserReceiver)))
				{
					((LaserReceiver)lastReceiver.GetComponent(typeof(LaserReceiver))).OnNoLaserReceiving();
					lastReceiver = null;
				}
				break;
			
			case ObjectType.tesla:
				if(activeObj)
					((ThunderGenerator)transform.Find("ThunderGenerator").GetComponent(typeof(ThunderGenerator))).MyUpdate();
				break;
				
			case ObjectType.teleporter:
				if(activeObj)
					Teleporter();
				break;
				
			case ObjectType.room:
				// Rooms stay still while the level editor is open.
				if(activeObj && !Levels.inEditor)
					MoveRoom();
				break;
		}
	}
	
	#region Active/Deactive
	
	public virtual void TurnOn ()
	{
		// Early return keeps repeated calls from creating a second bridge, line renderer or spark.
		if(activeObj)
			return;

		activeObj = true;
		switch (type)
		{
			case ObjectType.bridge:
				Transform emitterPoint = transform.Find("BridgeEmitterPoint");
				bridge = (GameObject)Instantiate(bridgeRay, emitterPoint.position, emitterPoint.rotation);
				bridge.transform.parent = transform;	//to travel with rooms
				
				// bridge parented to an active/inactive room?
				if(transform.parent && transform.parent.parent)
				{
					Room room = (Room)transform.parent.parent.GetComponent(typeof(Room));
					if(room)
					{
						// The grandparent is the room, since the parent is the Block set in Start;
						// the room counts as active when not inside-out, flipped while
						// overturning, and an active room turns the bridge 180 degrees about the
						// emitter's forward axis.
						bool roomActive = !room.isInsideOut;
						if(room.isOverturning)
							roomActive = !roomActive;
						if(roomActive)
						{
							bridge.transform.RotateAround(transform.position, transform.forward, 180);
							int val = 180;
							Quaternion q = transform.Find("Collider").transform.localRotation;
							q.z = val;
							transform.Find("Collider").transform.localRotation = q;
						}
						else
						{
							int val = 0;
							Quaternion q = transform.Find("Collider").transform.localRotation;
							q.z = val;
							transform.Find("Collider").transform.localRotation = q;
						}
					}
				}
				
				break;
			case ObjectType.laser:
				// Two-point line, 0.2 wide, whose ends GenerateLaser sets every step.
				LineRenderer lr = (LineRenderer)gameObject.AddComponent(typeof(LineRenderer));
				lr.material = new Material(Shader.Find("Particles/Additive"));
				lr.material.mainTexture = laserTexture;
				lr.SetWidth(0.2f, 0.2f);
				lr.SetVertexCount(2);
				
				myScintille = (GameObject)Instantiate(scintille, Vector3.zero, Quaternion.identity);
				myScintille.transform.parent = gameObject.transform;
				// Spark stays hidden until GenerateLaser finds a hit; its volume is the global sfx
				// volume divided by ten, so 5 gives 0.5.
				myScintille.SetActive(false);
				
				((AudioSource)myScintille.GetComponent(typeof(AudioSource))).volume = Global.global.sfxVolume / 10f;

				break;
				
			case ObjectType.tesla:
				((ThunderGenerator)transform.Find("ThunderGenerator").GetComponent(typeof(ThunderGenerator))).MyStart();
				break;
		}
	}
	
	public virtual void TurnOff ()
	{
		// Mirrors TurnOn: only a switched-on object destroys its helpers, so a second call does
		// nothing.
		if(!activeObj)
			return;
		
		activeObj = false;
		switch (type)
		{
			case ObjectType.bridge:
				Destroy(bridge);
				bridge = null;
				break;
			case ObjectType.laser:
				Destroy((LineRenderer)GetComponent(typeof(LineRenderer)));
				Destroy(myScintille);
				break;
			case ObjectType.tesla:
				((ThunderGenerator)transform.Find("ThunderGenerator").GetComponent(typeof(ThunderGenerator))).MyStop();
				break;
		}
	}
	
	public virtual bool IsOn ()
	{
		return activeObj;
	}
	
	public virtual void Shoot ()
	{
		if(activeObj)
		{
			switch (type)
			{	
				// Only the overturn ray reacts, spawning one ball at its emitter and playing its
				// sound.
				case ObjectType.overturnRay:
					Transform emitterPoint = transform.Find("OverturnBallEmitter");
					Instantiate(overturnBall, emitterPoint.position, emitterPoint.rotation);
					GetComponent<AudioSource>().Play();
					break;
			}	
		}
	}
	
	#endregion
	
	#region Effects
	
	// Create a Bridge
	public virtual void GenerateBridge ()
	{
		RaycastHit hit = new RaycastHit();
		int bridgeCollisionLayer = 256;
		// Puts on 1 the bit 8, used to ignore it from the raycast
		//(whichever will not be hit by the raycast).
		bridgeCollisionLayer = ~bridgeCollisionLayer;
		
		// The ray starts one unit along the bridge's right axis and runs along it; the x scale
		// becomes hit distance plus one (a wall 6.5 away gives 7.5), or 1000 when nothing is hit.
		if(Physics.Raycast(bridge.transform.position + bridge.transform.right, bridge.transform.right, out hit, Mathf.Infinity, bridgeCollisionLayer))
		{
			float val = hit.distance + 1;
			Vector3 scale = bridge.transform.localScale;
			scale.x = val;
			bridge.transform.localScale = scale;
		}
		else
		{
			int val = 1000;
			Vector3 scale = bridge.transform.localScale;
			scale.x = val;
			bridge.transform.localScale = scale;
		}
	}
	
	public virtual void GenerateLaser ()
	{
		LineRenderer lr = (LineRenderer)GetComponent(typeof(LineRenderer));
		Transform emitterPoint = transform.Find("EmitterPoint").transform;
		lr.SetPosition(0, emitterPoint.position);
		RaycastHit hit = new RaycastHit();
		// Default layer mask, so anything not on Ignore Raycast ends the beam.
		if(Physics.Raycast(emitterPoint.position, emitterPoint.forward, out hit))
		{
			lr.SetPosition(1, hit.point);

			// During the first 0.01 s after level load nobody is notified and lastReceiver is left
			// unchanged, so a later step notifies the first receiver; the new receiver is told
			// before the old one loses the beam, and lastReceiver tracks any hit object, so
			// striking a wall also releases the previous receiver.
			LaserReceiver receiver = (LaserReceiver)hit.transform.GetComponent(typeof(LaserReceiver));
			// Se ho colpito un NUOVO ricevitore
			if(hit.transform != lastReceiver && Time.timeSinceLevelLoad > 0.01f)
			{
				if(receiver)
					receiver.OnLaserReceiving();
				if(lastReceiver != null && lastReceiver.GetComponent(typeof(LaserReceiver)))
					((LaserReceiver)lastReceiver.GetComponent(typeof(LaserReceiver))).OnNoLaserReceiving();
				lastReceiver = hit.transform;
			}
			
			// Sparks sit on the hit point, oriented along the surface normal.
			myScintille.transform.position = hit.point;
			myScintille.transform.rotation = Quaternion.LookRotation(hit.normal, Vector3.forward);
			myScintille.SetActive(true);
		}
		else
		{
			// sorgente di estremitÃ  per il raggio
			lr.SetPosition(1, emitterPoint.position + (emitterPoint.forward * 10000));
			// With no hit the beam was drawn 10000 units ahead, and the sparks are hidden.
			myScintille.SetActive(false);
			
			// Otherwise i will never knoy if the laser is still receiving from the old receiver
			// if my last receiver lost my laseeer
			if(lastReceiver != null && lastReceiver.GetComponent(typeof(LaserReceiver)))
				((LaserReceiver)lastReceiver.GetComponent(typeof(LaserReceiver))).OnNoLaserReceiving();
			lastReceiver = null;
		}
	}
	
	public virtual void Teleporter ()
	{
		// Runs on the departure pad, and only when teleporterTarget holds a teleporter-type
		// ActiveObject.
		if(!teleporterTarget)
			return;
		ActiveObject targetObj = (ActiveObject)teleporterTarget.GetComponent(typeof(ActiveObject));
		if(!targetObj || targetObj.type != ObjectType.teleporter)
			return;
		// Caches the partner's component for the cooldown below.
		if(!targetActObj)
			targetActObj = (ActiveObject)teleporterTarget.GetComponent(typeof(ActiveObject));
		
		Player player = Player.player;
		// Partner cooldown: once the player stands neither on the partner nor on its block, the
		// time is recorded, and after teleporterReuseTime its flag clears; stepping off at 10.0
		// with 0.5 reuse clears it on the first step past 10.5.
		if(targetActObj.teleporterJustUsed && !teleporting)
		{
			//if player was NOT near or ON me
			if(player.BlockUnderMyFeet(0.1f) != teleporterTarget 
				&& player.BlockUnderMyFeet(0.1f) != targetActObj.block
				&& targetActObj.teleporterUseTime == 0)
			{
				targetActObj.teleporterUseTime = Time.fixedTime;
			}
			if(targetActObj.teleporterUseTime > 0)
			{
				if(Time.fixedTime - targetActObj.teleporterReuseTime > targetActObj.teleporterUseTime)
				{
					targetActObj.teleporterJustUsed = false;
					targetActObj.teleporterUseTime = 0;
				}
			}
		}
		
		// Starts only when the player stands on this pad's own transform and this pad is not
		// flagged as just arrived on.
		if(!teleporting && teleporterTarget && !teleporterJustUsed
			 && player.BlockUnderMyFeet(0.1f) == transform)
		{
			GetComponent<AudioSource>().Play();
			
			// Player is frozen and snapped 0.1 in front of the pad while both pads flash.
			player.noMove = true;
			player.transform.position = transform.position + (transform.forward*0.1f);
			((ParticleSystem)transform.Find("Teleporter flash").GetComponent(typeof(ParticleSystem))).Play();
			((ParticleSystem)teleporterTarget.Find("Teleporter flash").GetComponent(typeof(ParticleSystem))).Play();
			teleporting = true;
			teleported = false;
			teleporting_phase = 1;
			teleportingStartTime = Time.fixedTime;
		}
		
		if(teleporting)
		{
			// piccolo ritardo, sia in partenza che in arrivo
			if (Time.fixedTime >= (teleportingStartTime + teleporterDelay)
				&& !teleported && teleporting_phase == 1)
			{
				((ActiveObject)teleporterTarget.GetComponent(typeof(ActiveObject))).teleporterJustUsed = true;
				
				// After the destination is flagged as just used, the body becomes kinematic and
				// the player is turned toward the target's parent block before being moved.
				player.rb.isKinematic = true;
				player.gravityTarget = teleporterTarget.parent;
				player.RotateToFitBlock();
				
				teleporting_phase++;
			}
			if (Time.fixedTime >= (teleportingStartTime + teleporterDelay)
				&& !teleported && teleporting_phase == 2)
			{
				((ActiveObject)teleporterTarget.GetComponent(typeof(ActiveObject))).teleporterJustUsed = true;
				
				// Player lands 1.2 units in front of the destination block, then z is forced to 0.
				player.rb.position = teleporterTarget.parent.position + (teleporterTarget.forward * 1.2f);
				{
					float val = 0;
					Vector3 v = player.rb.position;
					v.z = val;
					player.rb.position = v;
				}
				
				// Player helpers run on the new position before the body becomes non-kinematic
				// again, followed by GravityReCalc.
				player.RigidbodyToTransform();
				player.CalculateUpsideDown();
				player.CalculateDirection();
				player.rb.isKinematic = false;
				
				player.GravityReCalc();
				teleported = true;
				teleporting_phase++;
			}
			if (Time.fixedTime >= (teleportingStartTime + teleporterDelay)
				&& !teleported)
			{
				((ActiveObject)teleporterTarget.GetComponent(typeof(ActiveObject))).teleporterJustUsed = true;
				
				player.gravityTarget = teleporterTarget.parent;
				player.RotateToFitBlock();
				player.rb.position = teleporterTarget.parent.position + (teleporterTarget.forward * 1f);
				{
					int val = 0;
					Vector3 v = player.rb.position;
					v.z = val;
					player.rb.position = v;
				}
				
				player.RigidbodyToTransform();
				teleported = true;
			}
			// Control returns teleporterDelay2 seconds after the start, ending the teleport so the
			// pad can trigger again.
			if (Time.fixedTime >= (teleportingStartTime + teleporterDelay2))
			{
				player.noMove = false;
				teleporting = false;
			}
		}
	}
	
	public virtual void MoveRoom ()
	{
		// A speed of zero leaves the room in place.
		if(roomSpeed != 0f)
		{
			Vector3 d = new Vector3();
			if(!roomBackward)
				d = roomTarget - transform.position;
			else
				d = roomStartPosition - transform.position;
			// Step length is roomSpeed * smoothDeltaTime * 40 toward the current goal, so speed
			// 0.1 at 0.02 s gives 0.08; when that reaches the remaining distance the room lands
			// exactly on the goal and reverses, shuttling between its start and roomTarget.
			Vector3 move = d.normalized * roomSpeed * Time.smoothDeltaTime * 40f;
			if(move.magnitude >= d.magnitude)
			{
				move = d;
				roomBackward = !roomBackward;
			}
			transform.position = transform.position + move;
			
			// can be the player parented to this room?
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			// The player moves by the same step only when its gravityTarget's parent is this room
			// and the room is not overturning.
			if(((Player)player.GetComponent(typeof(Player))).gravityTarget && 
				((Player)player.GetComponent(typeof(Player))).gravityTarget.parent == transform 
				&& ! ((Room)gameObject.GetComponent(typeof(Room))).isOverturning)
				player.transform.position = player.transform.position + move;
			
			// Sposto anche la porta, se esiste...
			if(myDoor)
				myDoor.position = myDoor.position + move;
			
			oldRoomMovement = move;
		}
	}
	
	#endregion
}
