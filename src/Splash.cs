/*
 * Shows a splash texture centred at half screen size, fading it in and out, then loads the menu
 * scene once timeOnSplashScreen seconds have passed.
 */
using UnityEngine;

[System.Serializable]
public class Splash : MonoBehaviour {
public Texture splashScreen;
public Splash() {
		timeOnSplashScreen = 2.0f;
		dissolveTime = 0.2f;
	}
    public virtual void Start() {
		Debug.Log("Hello!");	
	}

    public virtual void Update() {
				if(Time.timeSinceLevelLoad >= timeOnSplashScreen){
			Application.LoadLevel("menu");		
		}
		}
		
public float timeOnSplashScreen;
public float dissolveTime;
public float apparitionTime;

    public virtual void OnGUI() {
		MyUtils.Resize();
		Color apparitionColor;
		// Fade-in: with dissolveTime 0.2, alpha is 0.5 at 0.1 s.
		if(Time.timeSinceLevelLoad < dissolveTime){
			float dissolveAlpha = Time.timeSinceLevelLoad / dissolveTime;
			Color dissolveColor = GUI.color;
			dissolveColor.a = dissolveAlpha;
			GUI.color = dissolveColor;
		}
		// apparitionTime records the first GUI call at or after dissolveTime; fade-out starts once
		// time passes timeOnSplashScreen minus it, about 2 - 0.2 = 1.8 s.
		if(Time.timeSinceLevelLoad >= dissolveTime && apparitionTime == 0) apparitionTime = Time.timeSinceLevelLoad;
		else if(Time.timeSinceLevelLoad > timeOnSplashScreen - apparitionTime && apparitionTime != 0){
			// At 1.9 s, alpha is 1 - (1.9 - 1.8) / 0.2 = 0.5; values below zero are clamped.
			float apparitionAlpha = 1 - ((Time.timeSinceLevelLoad - (timeOnSplashScreen - dissolveTime)) / dissolveTime);
			apparitionColor = GUI.color;
			apparitionColor.a = apparitionAlpha;
			GUI.color = apparitionColor;
	
			if(GUI.color.a < 0){
				apparitionColor = GUI.color;
				apparitionColor.a = 0;
				GUI.color = apparitionColor;
			}
		}
		else if(Time.timeSinceLevelLoad >= dissolveTime){
			apparitionColor = GUI.color;
			apparitionColor.a = 1;
			GUI.color = apparitionColor;
		}

		
		GUI.DrawTexture(new Rect(MyUtils.w * 0.25f, MyUtils.h * 0.25f, MyUtils.w * 0.5f, MyUtils.h * 0.5f), splashScreen, ScaleMode.ScaleToFit, true);

		// GUI.color carries into later GUI drawing, so alpha is set back to 1.
		apparitionColor = GUI.color;
		apparitionColor.a = 1;
		GUI.color = apparitionColor;
        }

}
