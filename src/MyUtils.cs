/*
 * Static helpers shared by menus and gameplay. Resize and ResizePoint map a fixed 800x500 GUI
 * canvas onto the screen, scaling by height and centring horizontally; they fill the shared w, h
 * and b. The Multitouch buttons draw a texture and test touches or the mouse against a canvas
 * rectangle. Other helpers find nearby objects, format times and check the platform and server
 * reachability. Resize must run inside OnGUI before drawing, because it sets GUI.matrix.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

[Serializable]
public class MyUtils : MonoBehaviour
{
	/// <summary>
	/// Canvas width and height in GUI units, set to 800 and 500 by each Resize or ResizePoint call.
	/// </summary>
	[NonSerialized]
	public static float w;
	[NonSerialized]
	public static float h;
	/// <summary>
	/// b is the horizontal screen inset expressed in canvas units. It is negative on screens
	/// narrower than 16:10.
	/// </summary>
	[NonSerialized]
	public static float b;

	/// <summary>
	/// Linear scan by squared distance that skips otherTrans and ignore; it returns null when no
	/// other tagged object exists.
	/// </summary>
	public static Transform GetNearestTaggedObjectOld(string searchTag, Transform otherTrans, Transform ignore)
	{
		float minDist;
		minDist = Mathf.Infinity;
		Transform nearest;
		nearest = null;
		GameObject[] tagged;
		tagged = GameObject.FindGameObjectsWithTag(searchTag);
		for (int i = 0; i < tagged.Length; i++)
		{
			GameObject gO;
			gO = tagged[i];
			if (gO.transform == otherTrans)
			{
				continue;
			}
			if (gO.transform == ignore)
			{
				continue;
			}
			Vector3 pos;
			pos = gO.transform.position;
			float dist;
			dist = (pos - otherTrans.position).sqrMagnitude;
			if (!(dist >= minDist))
			{
				nearest = gO.transform;
				minDist = dist;
			}
		}
		return nearest;
	}

	public static Transform GetNearestTaggedObject(string searchTag, Transform otherTrans, Transform ignore)
	{
		float minDist;
		minDist = Mathf.Infinity;
		Transform nearest;
		nearest = null;
		// The Bridge_ray child goes on layer 2, Unity's Ignore Raycast layer, during the sweep so
		// rays pass through it; it is then put back on layer 0.
		if (otherTrans.FindChild("BridgeRay") && otherTrans.FindChild("BridgeRay").FindChild("Bridge_ray"))
		{
			otherTrans.FindChild("BridgeRay").FindChild("Bridge_ray").gameObject.layer = 2;
		}
		// Casts one ray per degree in the XY plane from 0.2 along the object's up axis with z set
		// to 0. Each ray reports only its first collider, so objects hidden behind others are not
		// found.
		for (int angle = 0; angle < 360; angle++)
		{
			RaycastHit hit;
			hit = default(RaycastHit);
			Vector3 start;
			start = otherTrans.position + otherTrans.up * 0.2f;
			start.z = 0;
			if (Physics.Raycast(start, Vector3.up * Mathf.Sin(angle * Mathf.Deg2Rad) + Vector3.right * Mathf.Cos(angle * Mathf.Deg2Rad), out hit))
			{
				if (hit.collider.tag == searchTag)
				{
					if (hit.collider.transform != ignore)
					{
						Transform t;
						t = hit.transform;
						bool found;
						found = false;
						// Walks up from the hit object's transform to reject hits on otherTrans
						// itself or any of its children.
						for (; t; t = t.parent)
						{
							if (otherTrans == t)
							{
								found = true;
							}
						}
						if (!found)
						{
							if (!(hit.distance >= minDist))
							{
								nearest = hit.transform;
								minDist = hit.distance;
							}
						}
					}
				}
			}
		}
		if (otherTrans.FindChild("BridgeRay") && otherTrans.FindChild("BridgeRay").FindChild("Bridge_ray"))
		{
			otherTrans.FindChild("BridgeRay").FindChild("Bridge_ray").gameObject.layer = 0;
		}
		return nearest;
	}

	public static Transform GetNearestBrother(Transform otherTrans, Transform ignore)
	{
		float minDist;
		minDist = Mathf.Infinity;
		Component[] blocks;
		// Requires otherTrans to have a parent; GetComponentsInChildren includes the parent and
		// every deeper descendant, not just direct siblings.
		blocks = otherTrans.parent.GetComponentsInChildren(typeof(Block));
		Transform nearest;
		nearest = null;
		Block block;
		float dist;
		for (int i = 0; i < blocks.Length; i++)
		{
			block = (Block) blocks[i];
			if (block.transform == otherTrans)
			{
				continue;
			}
			if (block.transform == ignore)
			{
				continue;
			}
			dist = (block.transform.position - otherTrans.position).sqrMagnitude;
			if (!(dist >= minDist))
			{
				nearest = block.transform;
				minDist = dist;
			}
		}
		return nearest;
	}

	public static void Resize()
	{
		w = 800;
		h = 500;
		// Only the height sets the scale. Example: on 1920x1080, scale is 2.16, the canvas is 1728
		// wide, the inset is 96 pixels and b is about 44.4. The menus' backgrounds span from -100
		// to w+100, which covers insets of up to 100 canvas units.
		float scaleX = Screen.width / w;
		float scale = Screen.height / h;
		float inset = (int) ((Screen.width - Screen.width / scaleX * scale) / 2);
		b = inset / scale;
		GUI.matrix = Matrix4x4.TRS(new Vector3(inset, 0, 0), Quaternion.identity, new Vector3(scale, scale, 1));
	}

	public static Vector2 ResizePoint(Vector2 point)
	{
		w = 800;
		h = 500;
		float scaleX = Screen.width / w;
		float scale = Screen.height / h;
		float inset = (int) ((Screen.width - Screen.width / scaleX * scale) / 2);
		b = inset / scale;
		// Inverts Resize for input and flips y, because Input positions start at the bottom-left
		// while GUI positions start at the top-left. Example: on 1920x1080, the point (312, 1080)
		// maps to (100, 0).
		Vector2 v = point / scale - new Vector2(b, 0);
		v.y = h - v.y;
		return v;
	}

	public static bool MultitouchButton(Rect rect, Texture texture, Texture texturePressed)
	{
		bool pressed;
		pressed = false;
		// When no pressed texture is given, the normal texture is shown while pressed.
		if (!texturePressed)
		{
			texturePressed = texture;
		}
		Touch touch;
		int i = 0;
		Touch[] touches;
		touches = Input.touches;
		// Returns a held state: true on every frame any touch, or a held left mouse button, is
		// inside the rectangle.
		for (int count = touches.Length; i < count; i++)
		{
			touch = touches[i];
			if (rect.Contains(ResizePoint(touch.position)))
			{
				pressed = true;
			}
		}
		if (Input.GetMouseButton(0))
		{
			if (rect.Contains(ResizePoint(Input.mousePosition)))
			{
				pressed = true;
			}
		}
		if (pressed)
		{
			if (texturePressed)
			{
				GUI.DrawTexture(rect, texturePressed);
			}
		}
		else
		{
			if (texture)
			{
				GUI.DrawTexture(rect, texture);
			}
		}
		return pressed;
	}

	public static bool MultitouchButtonOnce(Rect rect, Texture texture, Texture texturePressed)
	{
		bool pressed;
		pressed = false;
		// Draws like MultitouchButton, but returns true only on the frame a touch begins or the
		// mouse goes down inside the rectangle.
		MultitouchButton(rect, texture, texturePressed);
		Touch touch;
		int i = 0;
		Touch[] touches;
		touches = Input.touches;
		for (int count = touches.Length; i < count; i++)
		{
			touch = touches[i];
			if (touch.phase == TouchPhase.Began)
			{
				if (rect.Contains(ResizePoint(touch.position)))
				{
					pressed = true;
				}
			}
		}
		if (Input.GetMouseButtonDown(0))
		{
			if (rect.Contains(ResizePoint(Input.mousePosition)))
			{
				pressed = true;
			}
		}
		return pressed;
	}

	public static bool MultitouchButtonUp(Rect rect, Texture texture, Texture texturePressed)
	{
		Global global;
		global = (Global) GameObject.FindGameObjectsWithTag("Global")[0].GetComponent(typeof(Global));
		bool pressed;
		pressed = false;
		MultitouchButton(rect, texture, texturePressed);
		// Reads the current GUI event, so it must be called from OnGUI. It returns true only
		// during a left-button MouseUp event inside the rectangle; Input.touches are not checked
		// here.
		if (Event.current != null && Event.current.button == 0 && Event.current.isMouse && Event.current.type == EventType.MouseUp)
		{
			if (rect.Contains(ResizePoint(Input.mousePosition)))
			{
				pressed = true;
			}
		}
		return pressed;
	}

	public static string TimeToString(float time)
	{
		// Negative and NaN times clamp to 0. Example: 75.4321 gives 1 minute, 15 seconds and 432
		// milliseconds, formatted as "01:15:432".
		if (!(time >= 0))
		{
			time = 0;
		}
		int minutes;
		minutes = Mathf.FloorToInt(time / 60);
		int seconds;
		seconds = Mathf.FloorToInt(time) - minutes * 60;
		int milliseconds;
		milliseconds = Mathf.FloorToInt(time * 1000) - (minutes * 60 * 1000 + seconds * 1000);
		return string.Format("{0:D2}:{1:D2}:{2:D3}", minutes, seconds, milliseconds);
	}

	public static bool OnPc()
	{
		// True for any device that is not handheld, excluding both web player builds.
		return SystemInfo.deviceType != DeviceType.Handheld && Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WindowsWebPlayer;
	}

	public static bool CheckForInternetConnection()
	{
		WebClient client;
		Stream stream;
		client = null;
		stream = null;
		try
		{
			client = new WebClient();
			// Blocks until Hi.html opens; its content is never read, and any exception means
			// false.
			stream = client.OpenRead(Global.serverUrl + "Hi.html");
			return true;
		}
		catch (Exception)
		{
			return false;
		}
		finally
		{
			if (client != null)
			{
				client.Dispose();
			}
			if (stream != null)
			{
				stream.Dispose();
			}
		}
	}

	public virtual void Main()
	{
	}
}
