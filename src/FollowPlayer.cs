/*
 * Moves its object to the door, waits, then glides to the target and follows it. Once it reaches
 * the target, it marks the Level component on the same object as started and follows the target
 * with smoothing plus an offset. In the TheEnd scene it instead snaps its x and y onto the target
 * every frame.
 */
using UnityEngine;
using System;

[Serializable]
public class FollowPlayer : MonoBehaviour
{
	public float speedFromDoor = 1.0f;
	public float smoooth = 0.2f;
	public Vector2 offset;
	public Transform target;
	public float waitTime = 0.5f;
	private bool playerReached;
	public bool doorFound;

	
	public virtual void Start ()
	{

	}
	
	public virtual void Update ()
	{
		if (Levels.currentLevelName == "TheEnd") {
			Vector3 pos = transform.position;
			pos.x = target.position.x;
			pos.y = target.position.y;
			transform.position = pos;
		} else if(!doorFound){
			// The door is searched for every frame until one is found. waitTime grows by each
			// frame spent searching, so the later wait is measured from when the door appears.
			GameObject doorGo = GameObject.FindWithTag("Door");
			if (doorGo) {
				Transform door = doorGo.transform;
				Vector3 pos = transform.position;
				pos.x = door.position.x;
				pos.y = door.position.y;
				transform.position = pos;
				doorFound = true;
				return;
			} else {
				waitTime += Time.deltaTime;
			}
		}
		
		if (Time.timeSinceLevelLoad < waitTime) {
			return;
		}
		
		if (!playerReached) {
			// The step covers speedFromDoor * deltaTime * 40 units, about 0.67 per frame at 60 fps
			// with speed 1. Once the gap is below speedFromDoor, it jumps the rest of the way
			// exactly. Only x and y change.
			Vector3 delta = new Vector3( transform.position.x-target.position.x, transform.position.y-target.position.y, 0).normalized * speedFromDoor * Time.deltaTime * 40;
			if ( new Vector3(transform.position.x-target.position.x, transform.position.y-target.position.y, 0).magnitude < speedFromDoor ) {
				delta =  new Vector3(transform.position.x-target.position.x, transform.position.y-target.position.y, 0);
				playerReached = true;
			}
			transform.position = transform.position - delta;
		} else {
			// started is set only once, and timeBeforeStart records how long the approach took.
			if (!((Level) transform.GetComponent(typeof(Level))).started) {
				((Level) transform.GetComponent(typeof(Level))).started = true;
				((Level) transform.GetComponent(typeof(Level))).timeBeforeStart = Time.timeSinceLevelLoad;
			}

			Vector3 pos = transform.position;
			// Lerp from the target toward the current position keeps a smoooth share of the gap.
			// With 0.2, each frame closes 80% of the remaining distance.
			pos.x = Mathf.Lerp(target.position.x, transform.position.x, smoooth) + offset.x;
			pos.y = Mathf.Lerp(target.position.y, transform.position.y, smoooth) + offset.y;
			transform.position = pos;
		}
	}
}
