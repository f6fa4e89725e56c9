/*
 * Loads a level from XML into scene objects and writes editor elements back out as XML. The
 * coroutine XmlLevelLoad reads the document from Resources, from the persistent Levels folder or
 * from a URL. For each element node it gets an object from InstantiateElement, attaches an
 * EditorElement and applies settings by type. Only after every node has been processed does it
 * link teleporters and laser receivers to their targets by object name. Saving is a fixed
 * sequence: XmlSaveInit, then XmlAddElement once per element, then XmlSave. The loader and the
 * saver share the static xmlDoc and root, so a load must not run between XmlSaveInit and XmlSave.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.IO;
using System.Security;
using System.Globalization;

[Serializable]
public class XmlLevelHandler: MonoBehaviour
{
	/// <summary>
	/// Set by Init so that later calls return at once.
	/// </summary>
	[NonSerialized]
	public static bool init;
	/// <summary>
	/// Cached from Global.global in Init; the prefab tables and sfxVolume are read through it.
	/// </summary>
	[NonSerialized]
	public static Global global;

	/// <summary>
	/// Replaced by each XmlLevelLoad and each XmlSaveInit, so one call discards whatever the other
	/// built.
	/// </summary>
	[NonSerialized]
	static XmlDocument xmlDoc;
	[NonSerialized]
	static XmlNode root;

	void Start ()
	{

	}

	void Update ()
	{
		
	}

	/// <summary>
	/// Creates the Levels folder under persistentDataPath, where user levels are loaded from and
	/// saved to, and caches global.
	/// </summary>
	public static void Init ()
	{
		if (init) {
			return;
		}

		if (!Directory.Exists (Application.persistentDataPath + "/Levels")) {
			Directory.CreateDirectory (Application.persistentDataPath + "/Levels");
		}

		global = Global.global;
		init = true;
	}

	//
	// Level Loader
	//
	public static IEnumerator XmlLevelLoad (string filename, bool isUserLevel)
	{
		// Prepare Teleporter 
		UnityScript.Lang.Array teleporters = new UnityScript.Lang.Array ();
		// Parallel arrays: teleporterTarget[i] holds the target id string for teleporters[i].
		UnityScript.Lang.Array teleporterTarget = new UnityScript.Lang.Array ();
		// Prepare LaserReceiver 
		UnityScript.Lang.Array receivers = new UnityScript.Lang.Array ();
		// Parallel arrays as above: receiverTarget[i] belongs to receivers[i].
		UnityScript.Lang.Array receiverTarget = new UnityScript.Lang.Array ();

		// Must run first, because InstantiateElement and the volume code below read global.
		Init ();
		xmlDoc = new XmlDocument ();
		// With no resolver, external DTDs and entities are not fetched while parsing.
		xmlDoc.XmlResolver = null;

		if (!Levels.fromTheWeb) {
			if (!isUserLevel) {
				// A built-in level is a TextAsset named by filename without an extension; if it is
				// missing, the coroutine ends without spawning anything.
				TextAsset asset = (TextAsset)Resources.Load (filename, typeof(TextAsset));
				if (asset)
					xmlDoc.LoadXml (asset.text);
				else
					yield break;
			} else {
				// "myLevel" becomes persistentDataPath/Levels/myLevel.xml; if that file is
				// missing, the coroutine ends.
				filename = filename + ".xml";
				string path = Application.persistentDataPath + "/Levels/" + filename;
				if (File.Exists (path))
					xmlDoc.Load (path);
				else
					yield break;
			}
		} else {
			Debug.Log (filename);
			// Here filename is used as a URL. The first yield waits for the download and the
			// second waits one more frame; on any error the coroutine ends.
			WWW www = new WWW (filename);
			yield return www;
			yield return null;
			if (!string.IsNullOrEmpty (www.error))
				yield break;
			Debug.Log (www.text);
			xmlDoc.LoadXml (www.text);
		}

		XmlNodeList node = null;
		root = xmlDoc.DocumentElement;
		// Selects every "element" node at any depth under the root, in document order, so objects
		// are created in file order.
		string query = "descendant::element";
		node = root.SelectNodes (query);

		foreach (XmlNode n in node) {
			// Numbers are read and written with the invariant culture, so a file reads the same
			// under every culture.
			float posX = float.Parse (n.Attributes ["posX"].Value, CultureInfo.InvariantCulture);
			float posY = float.Parse (n.Attributes ["posY"].Value, CultureInfo.InvariantCulture);
			string rot = n.Attributes ["rot"].Value;
			string type = n.Attributes ["type"].Value;

			// Instantiate
			GameObject gO = InstantiateElement (posX, posY, rot, type);


			// The volume scale is 0 to 10: an sfxVolume of 7 gives 0.7.
			if (gO.GetComponent (typeof(AudioSource))) {
				((AudioSource)gO.GetComponent (typeof(AudioSource))).volume = global.sfxVolume / 10f;	
			}

			Component[] aS = gO.GetComponentsInChildren (typeof(AudioSource));
			foreach (AudioSource a  in aS) {
				a.volume = global.sfxVolume / 10f;
			}

			// The player is the existing scene object, so it gets no id, no EditorElement and no
			// snapping.
			if (type != "Player") {
				gO.name = n.Attributes ["id"].Value;	// set name 
				// Keeps nextId above the highest loaded id: ids 3, 9 and 5 leave it at least 10. A
				// non-numeric id makes int.Parse throw.
				if (int.Parse (gO.name) >= EditorElement.nextId) {
					EditorElement.nextId = int.Parse (gO.name) + 1;
				}

				gO.AddComponent (typeof(EditorElement));
				((EditorElement)gO.GetComponent (typeof(EditorElement))).InitNoInc (type, int.Parse (gO.name));

				// && binds tighter than ||, so this is (ActiveObject and not Room) or
				// (LaserReceiver and not Player) or Door. Of these, only doors are snapped right
				// away.
				if (gO.GetComponent (typeof(ActiveObject)) && !gO.GetComponent (typeof(Room)) || (gO.GetComponent (typeof(LaserReceiver)) && !gO.GetComponent (typeof(Player)) || gO.GetComponent (typeof(Door)))) {
					gO.AddComponent (typeof(SnapToRoom));
					if (gO.GetComponent (typeof(Door))) {
						((SnapToRoom)gO.GetComponent (typeof(SnapToRoom))).Snap ();
					}
				}
			}
			// Rooms: search for a target room and snap to it
			if (type == "Hexagon") {  // Hexagon: prevent it from becoming a room, snap to room instead
				// A hexagon is moved onto the nearest Room-tagged object and parented to it; if
				// there is none, it stays where it was placed.
				Transform target = MyUtils.GetNearestTaggedObjectOld ("Room", gO.transform, null);

				if (target) {
					gO.transform.position = target.position;
					gO.transform.parent = target;
				}
			}


			// Bridges: Instantiate blocks
			if (type == "Bridge") {
				// With length 4 the loop calls AddBlock three times, and a length of 1 or less
				// adds none. The length is kept on EditorElement so that saving writes it back.
				int length = int.Parse (n.Attributes ["length"].Value);
				((Bridge)gO.GetComponent (typeof(Bridge))).Init ();

				for (int i = 0; i < length - 1; i++) {
					((Bridge)gO.GetComponent (typeof(Bridge))).AddBlock ();					
				}

				((EditorElement)gO.GetComponent (typeof(EditorElement))).length = length;
			}

			// Teleporter: remember target
			if (type == "Teleporter" && n.Attributes ["target"] != null) {
				// The target is kept as a string so it can be looked up by name after the loop,
				// because the target may come later in the file.
				teleporters.Push (gO);
				teleporterTarget.Push (n.Attributes ["target"].Value);
				((EditorElement)gO.GetComponent (typeof(EditorElement))).teleporterTarget = int.Parse (n.Attributes ["target"].Value);
			}

			// LaserReceiver: remember target
			if (type == "LaserReceiver") {
				// rTarget is required here; int.Parse throws if it is missing or not a number.
				receivers.Push (gO);
				receiverTarget.Push (n.Attributes ["rTarget"].Value);
				((EditorElement)gO.GetComponent (typeof(EditorElement))).receiverTarget = int.Parse (n.Attributes ["rTarget"].Value);

				// Mirrors the saver, which writes "1" for inverse and an empty string for direct.
				// The LaserReceiver sits on the child "Receiver_point".
				if (!string.IsNullOrEmpty (n.Attributes ["inverse"].Value))
					((LaserReceiver)gO.transform.Find ("Receiver_point").GetComponent (typeof(LaserReceiver))).action = Action.inverse;
				else
					((LaserReceiver)gO.transform.Find ("Receiver_point").GetComponent (typeof(LaserReceiver))).action = Action.direct;	
				((EditorElement)gO.GetComponent (typeof(EditorElement))).receiverInverse = n.Attributes ["inverse"].Value != string.Empty;
			}

			// Text	
			if (type == "Text") {
				// A textRef attribute wins; otherwise the first child node, which is the CDATA
				// section XmlAddElement writes, supplies the text.
				if (n.Attributes ["textRef"] != null) {
					((EditorElement)gO.GetComponent (typeof(EditorElement))).textRef = n.Attributes ["textRef"].Value;
				} else {
					((EditorElement)gO.GetComponent (typeof(EditorElement))).textRef = n.ChildNodes [0].Value;
				}

				SecurityElement textFix = null;
				// If the reference has a non-empty localized text, that text is shown; otherwise
				// the reference itself is shown.
				if (!string.IsNullOrEmpty (Language.localizedText (((EditorElement)gO.GetComponent (typeof(EditorElement))).textRef))) {
					// SecurityElement.Text returns its content unescaped, which undoes the
					// SecurityElement.Escape applied when saving. For example, "&lt;b&gt;" comes
					// back as "<b>".
					textFix = new SecurityElement ("test", Language.localizedText (((EditorElement)gO.GetComponent (typeof(EditorElement))).textRef));
					((EditorElement)gO.GetComponent (typeof(EditorElement))).textRef = textFix.Text;
					((TextMesh)gO.GetComponent (typeof(TextMesh))).text = textFix.Text;
				} else {
					// The raw reference goes through the same unescaping as the localized branch.
					textFix = new SecurityElement ("test", ((EditorElement)gO.GetComponent (typeof(EditorElement))).textRef);
					((EditorElement)gO.GetComponent (typeof(EditorElement))).textRef = textFix.Text;
					((TextMesh)gO.GetComponent (typeof(TextMesh))).text = textFix.Text;
				}
			}

			// ActiveObject: Set target, default Active
			if (gO.GetComponent (typeof(ActiveObject))) {
				((ActiveObject)gO.GetComponent (typeof(ActiveObject))).defaultActive = true;
				((EditorElement)gO.GetComponent (typeof(EditorElement))).defaultActive = true;

				// Defaults to true when the attribute is absent. When present, any non-empty value
				// means true and an empty one means false, matching the "1" or empty value the
				// saver writes.
				if (n.Attributes ["defaultActive"] != null) {
					((ActiveObject)gO.GetComponent (typeof(ActiveObject))).defaultActive = n.Attributes ["defaultActive"].Value != string.Empty;	

					((EditorElement)gO.GetComponent (typeof(EditorElement))).defaultActive = n.Attributes ["defaultActive"].Value != string.Empty;	
				}

				// Rooms start with speed 0 and a zero target. When roomSpeed is present,
				// roomTargetX and roomTargetY must be present too; z is always 0.
				if (((ActiveObject)gO.GetComponent (typeof(ActiveObject))).isRoom) {
					((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomSpeed = 0;
					((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomTarget = Vector3.zero;			

					if (n.Attributes ["roomSpeed"] != null) {
						((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomSpeed = float.Parse (n.Attributes ["roomSpeed"].Value, CultureInfo.InvariantCulture);
						((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomTarget.x = float.Parse (n.Attributes ["roomTargetX"].Value, CultureInfo.InvariantCulture);
						((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomTarget.y = float.Parse (n.Attributes ["roomTargetY"].Value, CultureInfo.InvariantCulture);
						((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomTarget.z = 0;
					}

					((EditorElement)gO.GetComponent (typeof(EditorElement))).roomSpeed = ((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomSpeed;
					((EditorElement)gO.GetComponent (typeof(EditorElement))).roomTarget = ((ActiveObject)gO.GetComponent (typeof(ActiveObject))).roomTarget;

					// In the editor, the room's line renderer is drawn from the room to its
					// target.
					if (Levels.inEditor) { 
						LineRenderer lineRenderer = (LineRenderer)gO.GetComponent (typeof(LineRenderer));
						if (lineRenderer) {
							lineRenderer.SetPosition (0, gO.transform.position);
							lineRenderer.SetPosition (1, ((EditorElement)gO.GetComponent (typeof(EditorElement))).roomTarget);
						}
					}
				}
			}
		} // End reading xml nodes

		// Set references for Teleporters
		GameObject tObject = null;
		// Runs after every element exists, so GameObject.Find can match a target's name, which is
		// its id. If the target is not found, the teleporter keeps no target.
		int tIndex = 0;

		// Teleporter
		while (tIndex < teleporters.length) {
			tObject = (GameObject)teleporters [tIndex];
			ActiveObject tActiveObject = (ActiveObject)tObject.GetComponent (typeof(ActiveObject));
			GameObject tTarget = GameObject.Find ((string)teleporterTarget [tIndex]);
			if (tTarget)
				tActiveObject.teleporterTarget = tTarget.transform;
			tIndex++;
		}

		// LaserReceiver
		LaserReceiver[] recObjs = (LaserReceiver[])UnityEngine.Object.FindObjectsOfType (typeof(LaserReceiver));
		// Scans every LaserReceiver in the scene. Each one whose parent has an EditorElement is
		// linked to the object named by that parent's receiverTarget id.
		foreach (LaserReceiver rO in recObjs) {	// Check all LaserReceivers for a target
			if (rO.transform.parent && rO.transform.parent.GetComponent (typeof(EditorElement))) {
				GameObject rtarg = GameObject.Find (((EditorElement)rO.transform.parent.GetComponent (typeof(EditorElement))).receiverTarget.ToString ());
				if (rtarg)
					rO.target = (ActiveObject)rtarg.GetComponent (typeof(ActiveObject));
			}	
		}	
	}

	/// <summary>
	/// Instantiates the prefab type.
	/// </summary>
	/// <param name="posX">Position x.</param>
	/// <param name="posY">Position y.</param>
	/// <param name="rot">Rot.</param>
	/// <param name="type">Type.</param>
	public static GameObject InstantiateElement (float posX, float posY, string rot, string type)
	{
		Quaternion theRotation = new Quaternion ();
		string[] rotB = null;

		// Linear search by name; prefabTypeObject[i] is the prefab for prefabTypeName[i]. An
		// unknown type returns null.
		for (int i = 0; i < global.prefabTypeName.Length; i++) {
			if (type == global.prefabTypeName [i]) {
				float z = 0;
				// Doors and texts are placed at z = 1 and every other type at z = 0.
				if (type == "Door" || type == "Text")
					z = 1;
				Vector3 position = new Vector3 (posX, posY, z);

				// The player is never instantiated; the Player-tagged object already in the scene
				// is moved and rotated instead.
				if (type == "Player") {
					GameObject player = GameObject.FindWithTag ("Player");
					player.transform.position = position;
					theRotation = player.transform.rotation;

					if (!string.IsNullOrEmpty (rot)) {
						// rot has the form "(x, y, z)": "(0.0, 90.0, 0.0)" splits into "0.0", "
						// 90.0" and " 0.0". float.Parse accepts the leading spaces.
						rotB = rot.Replace ("(", string.Empty).Replace (")", string.Empty).Split ("," [0]);
						var x = float.Parse (rotB [0], CultureInfo.InvariantCulture);
						// eulerAngles returns a copy, so each axis is changed on the copy and then
						// assigned back.
						var tmp = theRotation.eulerAngles;
						tmp.x = x;
						theRotation.eulerAngles = tmp;
					
						var y = float.Parse (rotB [1], CultureInfo.InvariantCulture);
						var tmp2 = theRotation.eulerAngles;
						tmp2.y = y;
						theRotation.eulerAngles = tmp2;
					
						var z2 = float.Parse (rotB [2], CultureInfo.InvariantCulture);
						var tmp3 = theRotation.eulerAngles;
						tmp3.z = z2;
						theRotation.eulerAngles = tmp3;
					}
					player.transform.rotation = theRotation;

					return GameObject.FindWithTag ("Player");
				}
					
				// An existing Door-tagged object is reused. If there is none, the code falls
				// through and instantiates the door prefab like any other type.
				if (type == "Door") {
					GameObject door = GameObject.FindWithTag ("Door");
					if (door) {
						door.transform.position = position;
						theRotation = door.transform.rotation;

						if (!string.IsNullOrEmpty (rot)) {
							rotB = rot.Replace ("(", string.Empty).Replace (")", string.Empty).Split ("," [0]);
							var x = float.Parse (rotB [0], CultureInfo.InvariantCulture);
							var tmp = theRotation.eulerAngles;
							tmp.x = x;
							theRotation.eulerAngles = tmp;
						
							var y = float.Parse (rotB [1], CultureInfo.InvariantCulture);
							var tmp2 = theRotation.eulerAngles;
							tmp2.y = y;
							theRotation.eulerAngles = tmp2;
						
							var z2 = float.Parse (rotB [2], CultureInfo.InvariantCulture);
							var tmp3 = theRotation.eulerAngles;
							tmp3.z = z2;
							theRotation.eulerAngles = tmp3;
						}
						door.transform.rotation = theRotation;

						return GameObject.FindWithTag ("Door");
					}
				}

				// Starts from the prefab's own rotation; a non-empty rot string overrides all
				// three axes.
				theRotation = global.prefabTypeObject [i].transform.rotation;

				if (!string.IsNullOrEmpty (rot)) {
					rotB = rot.Replace ("(", string.Empty).Replace (")", string.Empty).Split ("," [0]);
					var x = float.Parse (rotB [0], CultureInfo.InvariantCulture);
					var tmp = theRotation.eulerAngles;
					tmp.x = x;
					theRotation.eulerAngles = tmp;
		
					var y = float.Parse (rotB [1], CultureInfo.InvariantCulture);
					var tmp2 = theRotation.eulerAngles;
					tmp2.y = y;
					theRotation.eulerAngles = tmp2;
		
					var z2 = float.Parse (rotB [2], CultureInfo.InvariantCulture);
					var tmp3 = theRotation.eulerAngles;
					tmp3.z = z2;
					theRotation.eulerAngles = tmp3;
				}

				GameObject instance = (GameObject)Instantiate (global.prefabTypeObject [i], position, theRotation);

				return instance;
			}
		}
		return null;
	}

	//
	// LEVEL SAVER
	//

	/// <summary>
	/// Xmls the save init.
	/// </summary>
	public static void XmlSaveInit ()
	{
		// Must run before XmlAddElement and XmlSave; it replaces the shared document with an empty
		// <level> root.
		Init ();
		xmlDoc = new XmlDocument ();
		xmlDoc.LoadXml ("<level></level>");
		root = xmlDoc.DocumentElement;
	}

	/// <summary>
	/// Add a new element to (xmlDoc).
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="type">Type.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posY">Position y.</param>
	/// <param name="rot">Rot.</param>
	public static void XmlAddElement (int id, string type, float posX, float posY, Quaternion rot, EditorElement eE, bool activeObject)
	{
		// element node
		XmlElement newElement = (XmlElement)xmlDoc.CreateElement ("element");

		// attributes: id, type, posX, posY, rot
		XmlAttribute newIdAttribute = xmlDoc.CreateAttribute ("id");
		// The loader uses this id as the object's name and as the value that teleporter and
		// receiver targets refer to.
		newIdAttribute.Value = id.ToString ();
		XmlAttribute newTypeAttribute = xmlDoc.CreateAttribute ("type");
		newTypeAttribute.Value = type;
		XmlAttribute newPosXAttribute = xmlDoc.CreateAttribute ("posX");
		newPosXAttribute.Value = posX.ToString (CultureInfo.InvariantCulture);
		XmlAttribute newPosYAttribute = xmlDoc.CreateAttribute ("posY");
		newPosYAttribute.Value = posY.ToString (CultureInfo.InvariantCulture);
		XmlAttribute newRotAttribute = xmlDoc.CreateAttribute ("rot");
		// Written as Vector3 text "(x, y, z)", which InstantiateElement parses by stripping the
		// parentheses and splitting on commas.
		newRotAttribute.Value = rot.eulerAngles.ToString ();

		newElement.SetAttributeNode (newIdAttribute);
		newElement.SetAttributeNode (newTypeAttribute);
		newElement.SetAttributeNode (newPosXAttribute);
		newElement.SetAttributeNode (newPosYAttribute);
		newElement.SetAttributeNode (newRotAttribute);

		// only for bridges: length
		if (type == "Bridge") {	
			XmlAttribute newLengthAttribute = xmlDoc.CreateAttribute ("length");
			newLengthAttribute.Value = eE.length.ToString ();
			newElement.SetAttributeNode (newLengthAttribute);				
		}

		// only for teleporters: target
		if (type == "Teleporter") {	
			XmlAttribute newTargetAttribute = xmlDoc.CreateAttribute ("target");
			newTargetAttribute.Value = eE.teleporterTarget.ToString ();
			newElement.SetAttributeNode (newTargetAttribute);				
		}

		// only for LaserReceiver: th behavior in connection with the active object and the id of the active object
		if (type == "LaserReceiver") {
			// "1" marks inverse; the loader only checks whether the value is non-empty.
			XmlAttribute newInverseAttribute = xmlDoc.CreateAttribute ("inverse");
			if (eE.receiverInverse)
				newInverseAttribute.Value = "1";
			else
				newInverseAttribute.Value = string.Empty;
			newElement.SetAttributeNode (newInverseAttribute);				

			XmlAttribute newRTargetAttribute = xmlDoc.CreateAttribute ("rTarget");
			newRTargetAttribute.Value = eE.receiverTarget.ToString ();
			newElement.SetAttributeNode (newRTargetAttribute);	
		}

		// only for active objects: default state
		if (activeObject) {
			// Stored as "1" or empty; when this attribute is omitted, the loader defaults to
			// active.
			XmlAttribute newActiveAttribute = xmlDoc.CreateAttribute ("defaultActive");
			if (eE.defaultActive)
				newActiveAttribute.Value = "1";
			else
				newActiveAttribute.Value = string.Empty;

			newElement.SetAttributeNode (newActiveAttribute);
		}

		// only for Text: wording
		if (type == "Text") {
			// The text is escaped and stored as a CDATA child rather than a textRef attribute; the
			// loader reads it back from the first child node and unescapes it.
			XmlCDataSection newDataSection = xmlDoc.CreateCDataSection (SecurityElement.Escape (eE.textRef));	// xmlcdatasection to encode Text
			newElement.AppendChild (newDataSection);
		}

		// only for Rooms: roomSpeed, roomTarget
		if (eE.roomSpeed != 0) {
			XmlAttribute newRoomSpeedAttribute = xmlDoc.CreateAttribute ("roomSpeed");
			newRoomSpeedAttribute.Value = eE.roomSpeed.ToString (CultureInfo.InvariantCulture);
			newElement.SetAttributeNode (newRoomSpeedAttribute);				

			XmlAttribute newRoomTargetXAttribute = xmlDoc.CreateAttribute ("roomTargetX");
			newRoomTargetXAttribute.Value = eE.roomTarget.x.ToString (CultureInfo.InvariantCulture);
			newElement.SetAttributeNode (newRoomTargetXAttribute);		

			XmlAttribute newRoomTargetYAttribute = xmlDoc.CreateAttribute ("roomTargetY");
			newRoomTargetYAttribute.Value = eE.roomTarget.y.ToString (CultureInfo.InvariantCulture);
			newElement.SetAttributeNode (newRoomTargetYAttribute);		
		}

		// add that node
		root.AppendChild (newElement);
	}

	/// <summary>
	/// Xmls the save.
	/// </summary>
	public static void XmlSave (string filename)
	{
		// Writes to the same Levels folder that user levels load from, adding ".xml" just as the
		// loader does.
		xmlDoc.Save (Application.persistentDataPath + "/Levels/" + filename + ".xml");
	}
}
