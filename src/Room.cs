/*
 * Tracks a room's overturn by comparing isOverturning with last frame's value. The rising edge
 * counts the overturn on the Level and turns off each child Block; the falling edge flips
 * isInsideOut and resets them. EndOverturn clears the flag and notifies the player, and the next
 * Update handles the end.
 */
using UnityEngine;

[System.Serializable]
public class Room : MonoBehaviour {
	public bool isOverturning;
	public bool isInsideOut;
	bool lastIsOverturning;

	public LineRenderer lineRenderer;

	public Level lvl;

	public Transform blocks;

	public Room() {
		
	}
    public virtual void Start() {
		if(Levels.inEditor){
			lineRenderer = (LineRenderer)gameObject.AddComponent(typeof(LineRenderer));
			lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
			lineRenderer.material.mainTexture = Global.global.dottedLine;
			lineRenderer.SetWidth(0.2F, 0.2F);
			lineRenderer.SetVertexCount(2);
		}
		// GetComponentInChildren checks the object itself first, so this is the room's own
		// transform and the loops visit its direct children.
		blocks = (Transform)transform.GetComponentInChildren(typeof(Transform));
		
		lvl = (Level)Camera.main.GetComponent(typeof(Level));
	}

    public virtual void Update() {

		// Editor only: a line from the room to its target, shown when the speed is nonzero.
		if(Levels.inEditor && lineRenderer) {
			if(((EditorElement)gameObject.GetComponent(typeof(EditorElement))).roomSpeed != 0) lineRenderer.enabled = true;
			else lineRenderer.enabled = false;
			lineRenderer.SetPosition(0, transform.position);
			lineRenderer.SetPosition(1, ((EditorElement)gameObject.GetComponent(typeof(EditorElement))).roomTarget);
		}

		if(isOverturning && !lastIsOverturning) {
			lvl.overturnNum++;
			
			foreach(Transform block in blocks) if(((Block)block.GetComponent(typeof(Block))) != null) {((Block)block.GetComponent(typeof(Block))).TurnOffObject();}
		}
		if(!isOverturning && lastIsOverturning) {
			isInsideOut = !isInsideOut;
			
			foreach(Transform block in blocks) if(((Block)block.GetComponent(typeof(Block))) != null) {((Block)block.GetComponent(typeof(Block))).ResetOverturn();}
		}
		
		lastIsOverturning = isOverturning;
		
	}

    public virtual void EndOverturn() {
		isOverturning = false;
		Player.player.EndOverturn();
	}

}
