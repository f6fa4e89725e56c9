/*
 * Keeps a textured foreground plane and an instanced effect object at fixed depths while following
 * this object's x and y, and scrolls the plane's texture against that movement. Start builds both,
 * choosing the effect by campaign stage or at random, and Update repositions them each frame. On
 * the campaign TheEnd level, Start only sets up the glitch effect and Update does nothing.
 */
using UnityEngine;

public class LevelBackground : MonoBehaviour {
	private GameObject fg;
	public float fgPosition = 20.0f;
	
	private GameObject fgFx;
	
	public void Start () {
		int numFg = 0;
		// Campaign effects follow the stage at index stage-1; user and web levels pick index 0, 1
		// or 2 at random.
		if(!Levels.isUserLevel && !Levels.fromTheWeb) {
			numFg = Levels.currentStage - 1;
			if(Levels.currentLevelName == "TheEnd") {
				Camera.main.GetComponent<GlitchEffect>().enabled = true;
				Camera.main.GetComponent<GlitchEffect>().intensity = 0.2f;
				return;
			}
		}
		else {
			numFg = Random.Range(0, 3);
		}
		fg = GameObject.CreatePrimitive(PrimitiveType.Plane);
		fg.transform.Rotate(new Vector3(-90, 0, 0));
		fg.GetComponent<Renderer>().material = Global.global.levelFg;
		// The offset cancels this object's own z, so the plane sits at world z = fgPosition.
		fg.transform.position = transform.position + new Vector3(0, 0, fgPosition - transform.position.z);
		fg.transform.localScale = new Vector3(14.6f, 1, 8.5f);
		fgFx = (GameObject) Instantiate(Global.global.fgFx[numFg], fg.transform.position + new Vector3(0, 0, 1000), Quaternion.identity);
	}
	
	public void Update () {
		if(!Levels.isUserLevel && !Levels.fromTheWeb) {
			// TheEnd never creates fg, so Update must stop here.
			if(Levels.currentLevelName == "TheEnd") {
				return;
			}
		}
		fg.transform.position = transform.position + new Vector3(0, 0, fgPosition - transform.position.z);
		// The effect starts 1000 beyond the plane, but from here on it stays 100 beyond.
		fgFx.transform.position = transform.position + new Vector3(0, 0, fg.transform.position.z + 100 - transform.position.z);
		
		// Offsetting the texture opposite to x and y, scaled by 0.7 and 1.2, scrolls it as the
		// view moves.
		fg.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(-transform.position.x * 0.7f, -transform.position.y * 1.2f));
	}
}
