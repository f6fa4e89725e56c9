/*
 * Drives a physics body that walks along, jumps on and turns over blocks, with gravity pulling
 * toward the current gravity target block instead of downward. On each fixed step, FixedUpdate
 * refreshes that target, turns the body to match the target's surface and pushes it toward it. It
 * then turns the level's horizontal, jump and overturn inputs into movement, animations and
 * footstep volume. Pose changes go through the Rigidbody and are copied to the transform by
 * RigidbodyToTransform before transform axes are read, and the body is kept in the z = 0 plane.
 */
using UnityEngine;

[System.Serializable]
public class Player : MonoBehaviour {
public float speed = 1.0f;
public float jumpForce = 200.0f;
public float gravityForce = 500.0f;
public Transform gravityTarget;

[System.NonSerialized]
static float lastMovementAmount;

/// <summary>
/// Sign of facing along the target's right axis, set by CalculateDirection and used by
/// RotateToFitBlock.
/// </summary>
int lookingDirection = -1;
bool jumpAnimation;
bool jumpposeAnimation;
bool landingAnimation;
bool fistAnimation;

/// <summary>
/// 1 or -1 for which face of the target block the body stands on, multiplied into both rotation and
/// gravity direction.
/// </summary>
int upsideDown = 1;

Vector3 startPosition;
Quaternion startRotation;

/// <summary>
/// Set when the previous FindGravityTarget call saw a new block.
/// </summary>
bool targetChange = false;

/// <summary>
/// Stops the idle fallback at the end of FixedUpdate from cutting off fistpose while the room
/// overturns.
/// </summary>
bool noIdle = false;
public bool noMove = false;

Level lvl;

public Rigidbody rb;
public Animation anim;


[System.NonSerialized]
public static Player player;


/// <summary>
/// Brightness and volume during a successful level end, lowered toward 0.
/// </summary>
public float countdown = 1;


public AudioClip steps;
public AudioClip stepsOnBridge;

/// <summary>
/// Name of the last surface walked on, so the footstep clip switches only when moving between
/// bridge and other ground.
/// </summary>
string old_bl_name = "";

/// <summary>
/// Last block FindGravityTarget found, which can differ from gravityTarget.
/// </summary>
Transform lastTarget = null;
    public virtual void Start() {
		// Registers the instance that Room.EndOverturn calls back into.
		player = this;
		lvl = (Level)Camera.main.GetComponent(typeof(Level));
		
		rb = GetComponent<Rigidbody>();
		anim = GetComponent<Animation>();

		// The target must exist before GravityReCalc, which does nothing without one.
		FindGravityTarget();
		GravityReCalc();

		anim.Play("idle");
		anim["idle"].speed = 0.01f;
		anim["run"].speed = 1.5f;
		anim["fist"].speed = 1;

		startPosition = transform.position;
		startRotation = transform.rotation;

		GetComponent<AudioSource>().volume = 0;
	}

    public virtual void FixedUpdate() {
		RaycastHit hit = default(RaycastHit);

		if(lvl){
		    if(lvl.isEndingLevel){
				Component[] renderes = GetComponentsInChildren(typeof(Renderer));
				for(int i=0; i<renderes.Length;i++){
				Renderer renderer = (Renderer)renderes[i];
				if(lvl.isSuccess){
					// countdown drops inside the renderer loop, so it falls 0.002 per renderer per
					// step; with one renderer it goes from 1 to 0 in 500 steps.
					countdown -= 0.002f;
					if(countdown < 0) countdown = 0;
					Color fadeColor = renderer.material.color;
					fadeColor.r = countdown;
					fadeColor.g = countdown;
					fadeColor.b = countdown;
					renderer.material.color = fadeColor;
					GetComponent<AudioSource>().volume = countdown;
				}
				else{
					GetComponent<AudioSource>().volume = 0;
					// On failure, each step removes green and blue, leaving the color red.
					Color failColor = renderer.material.color;
					failColor.g = failColor.g - 0.01f;
					failColor.b = failColor.b - 0.01f;
					renderer.material.color = failColor;
				}
				}				
			}
		
			// With no Level, everything below still runs.
			if(!Levels.inEditor && !lvl.started) return;
			if(lvl.isEndLevel || lvl.isEndingLevel) return;
		}

		// The target is searched again on each step except while its room is overturning, so the
		// body stays bound to one block during the turn.
		if(!gravityTarget || !gravityTarget.parent || ((Room)gravityTarget.parent.GetComponent(typeof(Room))) == null || !((Room)gravityTarget.parent.GetComponent(typeof(Room))).isOverturning) FindGravityTarget();
		if(gravityTarget) if(((Block)gravityTarget.GetComponent(typeof(Block))) == null || !((Block)gravityTarget.GetComponent(typeof(Block))).IsOverturning()) GravityReCalc();
		
		// Input is handled only when the target has a parent room that is not overturning and the
		// level is in play; otherwise the body is muted and idled below.
		if(gravityTarget && gravityTarget.parent) if(((Room)gravityTarget.parent.GetComponent(typeof(Room))) == null || !((Room)gravityTarget.parent.GetComponent(typeof(Room))).isOverturning) if(lvl && !lvl.isEndLevel && !noMove) {

			noIdle = false;

			CalculateDirection();
			// Pins the body to z = 0; repeated after each position change.
			rb.position = new Vector3(rb.position.x, rb.position.y, 0);
			
			// Syncs so transform axes match the rotation GravityReCalc set this step.
			RigidbodyToTransform();

			float movementAmount;

			movementAmount = speed * Mathf.Abs(Level.horizontal);

			if(fistAnimation) movementAmount = 0;

			// Looks ahead from 0.3 up the body for this step's move plus the capsule radius; a
			// Block in the way becomes the new target, so the body climbs onto it.
			if(movementAmount > 0 && Physics.Raycast(transform.position + transform.up * 0.3f, transform.forward, out hit, movementAmount + ((CapsuleCollider)transform.GetComponent(typeof(CapsuleCollider))).radius)) {
				rb.position = new Vector3(rb.position.x, rb.position.y, 0);
				if(hit.transform.tag == "Block") ForceOnABlock(hit);
			}
			// Moves along forward, which ForceOnABlock may just have turned.
			rb.position += movementAmount * transform.forward;

			rb.position = new Vector3(rb.position.x, rb.position.y, 0);
			RigidbodyToTransform();
			
			Transform underTransform;

			underTransform = BlockUnderMyFeet(0.2f);

			// Volume gates the footsteps; the clip is only changed and restarted when the surface
			// named Bridge_ray is entered or left, or no clip is set yet.
			if(underTransform && !(movementAmount <= 0)) {

				if(underTransform.gameObject.name == "Bridge_ray" && old_bl_name != "Bridge_ray") {
					GetComponent<AudioSource>().clip = stepsOnBridge;
					GetComponent<AudioSource>().Play();
				}
				if((underTransform.gameObject.name != "Bridge_ray" && (old_bl_name == "Bridge_ray" || GetComponent<AudioSource>().clip == null))) {
					GetComponent<AudioSource>().clip = steps;
					GetComponent<AudioSource>().Play();
				}
				old_bl_name = underTransform.gameObject.name;

				GetComponent<AudioSource>().volume = 1;
			} else {
				GetComponent<AudioSource>().volume = 0;
			}


			if(movementAmount == 0 && !(lastMovementAmount <= 0) && !fistAnimation) {
				anim.CrossFade("idle");
			}
			if(!(movementAmount <= 0)) {
				anim.CrossFade("run");
			}

			lastMovementAmount = movementAmount;
			
			// The jump request is consumed even when not grounded, so it is not kept for later.
			if(Level.jump && !fistAnimation) {
				Level.jump = false;
				if(BlockUnderMyFeet(0.2f)) {
					// A standing jump waits for the jump animation and gets its impulse when it
					// ends; a running jump gets it at once.
					if(movementAmount == 0) {
						anim.CrossFade("jump");
						jumpAnimation = true;
					}
					else rb.AddForce(transform.up * jumpForce, ForceMode.Impulse);
				}
			}
			
			// Landing uses a 1-unit reach, wider than the 0.2 for take-off, and only once the
			// jumppose phase has begun.
			if(BlockUnderMyFeet(1) && jumpposeAnimation) {
				jumpAnimation = false;
				jumpposeAnimation = false;
				landingAnimation = true;

				anim.Play("landing");
			}
			
			if(jumpAnimation && !anim.IsPlaying("jump")) {
				jumpAnimation = false;
				jumpposeAnimation = true;

				anim.Play("jumppose");
				rb.AddForce(transform.up * jumpForce, ForceMode.Impulse);
			}
			
			if(landingAnimation && !anim.IsPlaying("landing")) {
				landingAnimation = false;

				anim.CrossFade("idle");
			}			

			// The fist move needs a Block target and ground within 1 unit; the overturn itself
			// happens when the fist animation ends.
			if(Level.overturn && ((Block)gravityTarget.GetComponent(typeof(Block))) != null && !fistAnimation && BlockUnderMyFeet(1)) {
				anim.CrossFade("fist");
				fistAnimation = true;
			}
			
			if(fistAnimation && !anim.IsPlaying("fist")) {
				anim.CrossFade("fistpose");
				// fistAnimation is still true here, so PrepareOverturn skips its idle cross-fade.
				PrepareOverturn();

				((Block)gravityTarget.GetComponent(typeof(Block))).Overturn();
				fistAnimation = false;
				noIdle = true;
			}

			// Overturn requests that cannot be acted on are dropped instead of kept.
			Level.overturn = false;

			// Sweeps the collider 1.1 times this step's travel; on a hit the velocity keeps its
			// direction with magnitude set to the hit distance, and a Block hit becomes the
			// target.
			if(rb.SweepTest(rb.velocity.normalized, out hit, rb.velocity.magnitude * Time.fixedDeltaTime * 1.1f)) {
				rb.velocity = rb.velocity.normalized * hit.distance;
				
				if(hit.transform.tag == "Block") ForceOnABlock(hit);
			}
			return;
		}

		GetComponent<AudioSource>().volume = 0;
		if(!noIdle) anim.CrossFade("idle");
	}

    public virtual void PrepareOverturn() {
		if(lvl){
			if(!Levels.inEditor && !lvl.started) return;
			if(lvl.isEndLevel || lvl.isEndingLevel) return;
		}

		// Nothing to overturn without a Block on the target.
		if(!((Block)gravityTarget.GetComponent(typeof(Block)))) return;

		((Block)gravityTarget.GetComponent(typeof(Block))).SetPlayerOnMe(gameObject);

		if(!fistAnimation) anim.CrossFade("idle");
	}

    /// <summary>
    /// Casts from 0.5 above the body along its down axis for 0.5 + distance, so the ray reaches
    /// distance below the origin (0.2 gives a 0.7 ray); returns only hits tagged Block, else null.
    /// </summary>
    public virtual Transform BlockUnderMyFeet( float distance ) {
		RaycastHit hit;
		RigidbodyToTransform();
		return(Physics.Raycast(rb.position + transform.up * 0.5f, -transform.up, out hit, 0.5f + distance) && hit.transform.tag == "Block") ? hit.transform : null;
	}
	
    public virtual void FindGravityTarget() {
	      
		  Transform newTarget = null;
		  
		  // Takes and clears the flag left by the previous call.
		  bool actualTargetChange = targetChange;
	      targetChange = false;
		  
		  transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		  
		  // Prefers a block within 1 unit underfoot, else the nearest Block.
		  newTarget = BlockUnderMyFeet(1);
		  if(!newTarget) {
				// If there is no block under my feet, search the nearest block.
				RigidbodyToTransform();
				newTarget = MyUtils.GetNearestTaggedObject("Block", transform, null);
		  }

		  if(newTarget != lastTarget || !gravityTarget) {
				targetChange = true;
				lastTarget = newTarget;

				// A new block replaces gravityTarget only if there is none or the previous call
				// saw no change; after A to B, finding C on the next call moves lastTarget to C
				// but keeps B.
				if(newTarget) if(!gravityTarget || newTarget != gravityTarget) if(!gravityTarget || actualTargetChange == false) gravityTarget = newTarget;

				// A child collider is raised to the parent, then the grandparent, carrying Block.
				if(gravityTarget && ((Block)gravityTarget.GetComponent(typeof(Block)))==null && gravityTarget.parent != null && ((Block)gravityTarget.parent.GetComponent(typeof(Block))) != null) gravityTarget = gravityTarget.parent;
				else if(gravityTarget && ((Block)gravityTarget.GetComponent(typeof(Block)))==null && gravityTarget.parent != null && gravityTarget.parent.parent != null && ((Block)gravityTarget.parent.parent.GetComponent(typeof(Block))) != null) gravityTarget = gravityTarget.parent.parent;
		  }
	}

    public virtual void CalculateUpsideDown() {

		if(!gravityTarget) return;

		RigidbodyToTransform();

		upsideDown = 1; 
		// A point one unit along the body's up, in target space, has negative z when the body is
		// on the target's back face.
		if(gravityTarget) if ( !(gravityTarget.InverseTransformPoint(transform.position + transform.up).z >= 0) ) upsideDown = -1;
	}

    public virtual void RotateToFitBlock() {

		if(!gravityTarget) return;

		Quaternion rotation = new Quaternion();
		Vector3 rotY = new Vector3();
		Vector3 rotZ = new Vector3();

		rb.position = new Vector3(rb.position.x, rb.position.y, 0);
		
		CalculateUpsideDown();
	      
		// Up is the target's forward axis on the body's side, and facing runs along its right
		// axis.
		rotZ = gravityTarget.forward * upsideDown;
		rotY = gravityTarget.right * lookingDirection * upsideDown;

		rotation = Quaternion.LookRotation(rotY, rotZ);

		rb.rotation = rotation;
		
		RigidbodyToTransform();
	}

    public virtual void GravityReCalc() {
		
		if(!gravityTarget) return;

		RotateToFitBlock();
		
		// With gravityForce 500 and a 0.02 s step, this adds a force of 10 in the default force
		// mode.
		rb.AddForce( -gravityTarget.forward * upsideDown * gravityForce * Time.fixedDeltaTime);
	}

    public virtual void RigidbodyToTransform() {
		transform.position = rb.position;
		transform.rotation = rb.rotation;
	}

    /// <summary>
    /// Zero input keeps the previous facing; the sign mapping flips when the room is inside-out.
    /// Reads gravityTarget.parent, so both must exist.
    /// </summary>
    public virtual void CalculateDirection() {
	      if(Level.horizontal < 0){
				if(((Room)gravityTarget.parent.GetComponent(typeof(Room))) == null || ((Room)gravityTarget.parent.GetComponent(typeof(Room))).isInsideOut) lookingDirection = -1;
				else lookingDirection = 1;
		  }
	      else if(Level.horizontal > 0){
				if(((Room)gravityTarget.parent.GetComponent(typeof(Room))) == null || ((Room)gravityTarget.parent.GetComponent(typeof(Room))).isInsideOut) lookingDirection = 1;
				else lookingDirection = -1;
		  }
	}

    /// <summary>
    /// Called by Spike on contact.
    /// </summary>
    public virtual void Die() {
		if(lvl) StartCoroutine_Auto(lvl.EndLevel(false));
	}

    public virtual Transform MyRoom() {
		return (gravityTarget && gravityTarget.parent) ? gravityTarget.parent : null;
	}

    /// <summary>
    /// Adopts a block hit while moving, or its Block parent or grandparent, turns to its surface
    /// and sets the body 0.1 behind the hit point before pushing toward it.
    /// </summary>
    public virtual void ForceOnABlock(RaycastHit hit) {
		gravityTarget = hit.transform;
		if(gravityTarget && ((Block)gravityTarget.GetComponent(typeof(Block)))==null && gravityTarget.parent != null && ((Block)gravityTarget.parent.GetComponent(typeof(Block))) != null) gravityTarget = gravityTarget.parent;
		if(((Block)gravityTarget.GetComponent(typeof(Block)))==null && gravityTarget.parent != null && gravityTarget.parent.parent != null && ((Block)gravityTarget.parent.parent.GetComponent(typeof(Block))) != null) gravityTarget = gravityTarget.parent.parent;
		RotateToFitBlock();
	    rb.position = hit.point - hit.normal.normalized * 0.1f;
	    rb.position = new Vector3(rb.position.x, rb.position.y, 0);
	    RigidbodyToTransform();
	    CalculateUpsideDown();
	    CalculateDirection();
	    GravityReCalc();
	}

    /// <summary>
    /// Called from Room.EndOverturn; restores idle only while the level is running.
    /// </summary>
    public virtual void EndOverturn() {
	      if(lvl){
		  
				if(!Levels.inEditor && !lvl.started) return;
				if(lvl.isEndLevel || lvl.isEndingLevel) return;
			}
		  anim.CrossFade("idle");
		
	}

}
