/*
 * Attaches an object to the nearest Block: it turns the object out from the block face it is on,
 * offsets it along that face and parents it to the block. Doors go through DoorSnap, which in play
 * only registers the door with the block's parent ActiveObject, and in the editor places it with
 * world forward as its facing.
 */
using UnityEngine;

[System.Serializable]
public class SnapToRoom : MonoBehaviour {
public SnapToRoom() {
}
    public virtual void Start() {
	}

    public virtual void Update() {
	}

    public virtual void Snap() {
		if(((Door)gameObject.GetComponent(typeof(Door)))) ((SnapToRoom)gameObject.GetComponent(typeof(SnapToRoom))).DoorSnap();
		else{
			// Layer 2 is Unity's Ignore Raycast layer; afterwards the object goes to layer 0, not
			// its earlier layer.
			gameObject.layer = 2;
			Transform closestBlockTransform = MyUtils.GetNearestTaggedObject("Block", transform, null);
			gameObject.layer = 0;
			
			if(!closestBlockTransform) return;
			
			
			float upsideDown = 1.0f;
			// Negative z of a point above the object, in block space, means it sits on the block's
			// back face, so the 0.12 offset goes to that side.
			if( !(closestBlockTransform.InverseTransformPoint(transform.position + transform.up).z >= 0) ) upsideDown = -1;

			Vector3 rotZ = closestBlockTransform.forward * upsideDown;
			Vector3 rotY = closestBlockTransform.up;
			
			transform.rotation = Quaternion.LookRotation(rotZ, rotY);
			transform.position = closestBlockTransform.position + closestBlockTransform.forward * upsideDown * 0.12f;
			transform.parent = closestBlockTransform;
		}
	}

    public virtual void DoorSnap() {
		Transform closestBlockTransform = MyUtils.GetNearestTaggedObject("Block", transform, null);
		
		if(!closestBlockTransform) return;
		
		// If we are playing ...
		if(!Levels.inEditor){
			if(closestBlockTransform.parent && ((ActiveObject)closestBlockTransform.parent.GetComponent(typeof(ActiveObject)))) ((ActiveObject)closestBlockTransform.parent.GetComponent(typeof(ActiveObject))).myDoor = transform;
		}
		else{
			float upsideDown = 1.0f;
			if( !(closestBlockTransform.InverseTransformPoint(transform.position + transform.up).z >= 0) ) upsideDown = -1;

			Vector3 rotZ = Vector3.forward;
			Vector3 rotY = closestBlockTransform.forward * upsideDown;
			
			transform.rotation = Quaternion.LookRotation(rotZ, rotY);
			transform.position = closestBlockTransform.position + closestBlockTransform.forward * upsideDown * 0.1f;
			transform.parent = closestBlockTransform;
		}
	}

}
