/*
 * Runs the configured action on a target ActiveObject when a laser starts or stops reaching this
 * receiver, and switches the texture of the sibling named Led to match. With action direct, the
 * target turns on while lit, and inverse does the opposite. An OverturnerEmitter target fires once
 * instead: on arrival with direct, on loss with inverse. The die action calls Die on the Player on
 * this object.
 */
using UnityEngine;
using System;

[Serializable]
public class LaserReceiver : MonoBehaviour
{
	public Action action;
	public ActiveObject target;

	public Texture ledOnTexture;
	public Texture ledOffTexture;
	
	public virtual void OnLaserReceiving ()
	{
		Transform parent = this.transform.parent;
		if (parent) {
			Transform led = parent.Find("Led");
			if (led) {
				led.GetComponent<Renderer>().material.mainTexture = ledOnTexture;
			}
		}
		//install control
		if (!target && action != Action.die) {
			return;
		}

		switch (action) {
		case Action.die:
			((Player) transform.GetComponent(typeof(Player))).Die();
			break;
		case Action.direct: 
			//hack overturn sx e dx
			if (((EditorElement) target.GetComponent(typeof(EditorElement))).type == "OverturnerEmitter") {
				target.Shoot();
				Debug.Log ("ASA");
			} else {
				target.TurnOn();
				target.wasOn = true;
			}
			break;
		case Action.inverse: 
			// Under inverse, an OverturnerEmitter is left alone here and fires in
			// OnNoLaserReceiving instead.
			if (((EditorElement) target.GetComponent(typeof(EditorElement))).type != "OverturnerEmitter") {					
				target.TurnOff();
				target.wasOn = false;
			}
			break;
		}
	}
	
	public virtual void OnNoLaserReceiving ()
	{
		Transform parent = this.transform.parent;
		if (parent) {
			Transform led = parent.Find("Led");
			if (led) {
				led.GetComponent<Renderer>().material.mainTexture = ledOffTexture;
			}
		}

		//install control
		if (!target) {
			return;
		}
		// die has no case here, so losing the laser undoes nothing for it.
		switch (action) {
		case Action.direct: 
			if (((EditorElement) target.GetComponent(typeof(EditorElement))).type != "OverturnerEmitter") {
				target.TurnOff();
				target.wasOn = false;
			}
			break;
		case Action.inverse: 
			//hack overturn sx e dx
			if (((EditorElement) target.GetComponent(typeof(EditorElement))).type == "OverturnerEmitter") {
				target.Shoot();
			} else {
				target.TurnOn();
				target.wasOn = true;
			}
			break;
		}
	}
}
