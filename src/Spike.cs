/*
 * Calls Player.Die when a collider tagged Player touches the spike.
 */
using UnityEngine;

[System.Serializable]
public class Spike : MonoBehaviour {
public Spike() {
}
    public virtual void Start() {
	}

    public virtual void Update() {
	}

    public virtual void OnCollisionEnter( Collision collision  ) {
		if(collision.collider.transform.tag == "Player") ((Player)collision.collider.GetComponent(typeof(Player))).Die();
	}

}
