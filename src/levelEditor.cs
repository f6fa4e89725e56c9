/*
 * Runs an in-game level editor on the camera object: Update turns pointer, touch, key and wheel
 * input into panning, zooming, placing, selecting, dragging and linking elements, and OnGUI draws
 * the sliding file bar, the item panel, the property bar and the modal dialogs. Both methods share
 * the picked objects, the target-choosing flags and the panel offsets, and Update does nothing
 * while any dialog flag is set. Save writes every EditorElement through XmlLevelHandler under
 * Levels.currentLevelName. The load, try and upload actions first save the work as "TestTrial" and
 * keep the real name in Levels.oldCurrentLevelName, and Awake restores that name when the editor
 * scene opens again.
 */
using System;


/// <summary>
/// The component must sit on an object with a Camera, because panning moves this transform and
/// zooming, ray casts and world-point conversions use GetComponent&lt;Camera&gt;() or Camera.main.
/// </summary>
[Serializable]
public class levelEditor :  UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Prefab type name picked in the item panel. The next canvas click places one element of this
	/// type and then sets the field to null, so each pick places exactly one element.
	/// </summary>
	public string objectToInstantiate;

	/// <summary>
	/// Element being dragged while the button is held. Update sets it on press, moves it each frame
	/// and clears it on release after snapping.
	/// </summary>
	public UnityEngine.GameObject pickedObject;

	/// <summary>
	/// Element currently selected and highlighted. The property bar acts on it, the target-choosing
	/// modes link other elements to it, and Deselect restores its materials.
	/// </summary>
	public UnityEngine.GameObject lastPickedObject;

	/// <summary>
	/// Screen position from the previous drag or pan step; each step moves by the world delta from
	/// this point to the current pointer.
	/// </summary>
	public UnityEngine.Vector2 lastMousePos;

	/// <summary>
	/// Any of askLevelName, requireText, inExit, askNewLevel or uploadScreen stops all of Update,
	/// so scene input only happens when no dialog is open.
	/// </summary>
	public bool askLevelName;

	public bool requireText;

	/// <summary>
	/// Name typed in the save-as dialog. It is cleared on both cancel and confirm.
	/// </summary>
	public string tmpName = string.Empty;

	/// <summary>
	/// While set, the next selecting click links the clicked teleporter with lastPickedObject
	/// instead of selecting it. Any click clears the flag.
	/// </summary>
	public bool teleporterTargetChoosing;

	public bool receiverTargetChoosing;

	/// <summary>
	/// While set, pressing or dragging writes the pointer's world point into the selected room's
	/// roomTarget. roomTargetChoosingStart marks that the press has begun, and releasing the button
	/// ends both flags.
	/// </summary>
	public bool roomTargetChoosing;

	public bool roomTargetChoosingStart;

	/// <summary>
	/// Edge-pan step is speed * deltaTime * 40 per frame, so 0.2 gives 8 world units per second for
	/// the camera and for any dragged object.
	/// </summary>
	private float speed = 0.2f;

	/// <summary>
	/// Orthographic size change per pixel of pinch distance change. Spreading the fingers 100 px
	/// further apart lowers the size by 5, which zooms in.
	/// </summary>
	public float pinchSensitivity = 0.05f;

	/// <summary>
	/// A value of -1 means no pinch sample from the previous frame, so the first frame of a pinch
	/// only records the distance.
	/// </summary>
	private float lastDistance = -1f;

	/// <summary>
	/// Vertical offset of the file bar in GUI units: 0 is fully open and -78 is fully closed.
	/// Update animates it between these values using fileCurrentSpeed.
	/// </summary>
	private float fileOffset = -78f;

	private float fileCurrentSpeed;

	/// <summary>
	/// The file bar moves at 300 units per second, so a full 78-unit open or close takes about 0.26
	/// s.
	/// </summary>
	private float fileOpenSpeed = 300f;

	/// <summary>
	/// Item panel offset: 0 is open and -270 is closed. Because it is an int, each frame's step is
	/// truncated, so at 60 fps and 600 units per second it moves 10 units per frame.
	/// </summary>
	private int itemsOffset = -270;

	private float itemsCurrentSpeed;

	private float itemsOpenSpeed = 600f;

	/// <summary>
	/// Textures for the file bar, item panel, property bar and dialogs, all drawn by OnGUI.
	/// </summary>
	public UnityEngine.Texture fileBG;

	public UnityEngine.Texture fileBarArrow;

	public UnityEngine.Texture newButton;

	public UnityEngine.Texture loadButton;

	public UnityEngine.Texture saveButton;

	public UnityEngine.Texture saveAsButton;

	public UnityEngine.Texture tryButton;

	public UnityEngine.Texture uploadButton;

	public UnityEngine.Texture helpButton;

	public UnityEngine.Texture exitButton;

	public UnityEngine.Texture itemsBG;

	public UnityEngine.Texture itemsBarArrow;

	public UnityEngine.Texture propertyBG;

	public UnityEngine.Texture angleMinusButton;

	public UnityEngine.Texture anglePlusButton;

	public UnityEngine.Texture defaultActiveOnButton;

	public UnityEngine.Texture defaultActiveOffButton;

	public UnityEngine.Texture defaultActiveOnTargetButton;

	public UnityEngine.Texture defaultActiveOffTargetButton;

	public UnityEngine.Texture deleteButton;

	public UnityEngine.Texture plusButton;

	public UnityEngine.Texture minusButton;

	public UnityEngine.Texture moveOnButton;

	public UnityEngine.Texture moveOffButton;

	public UnityEngine.Texture targetButton;

	public UnityEngine.Texture textButton;

	/// <summary>
	/// Drawn over the item-panel slot of selectedObject.
	/// </summary>
	public UnityEngine.Texture selectionIcon;

	/// <summary>
	/// Index into Global.global.prefabTypeName of the highlighted item slot, or -1 for none. Update
	/// resets it to -1 when the item panel finishes closing.
	/// </summary>
	public int selectedObject = -1;

	public UnityEngine.Texture dialogBox;

	public UnityEngine.Texture yes;

	public UnityEngine.Texture no;

	public UnityEngine.Texture yesPressed;

	public UnityEngine.Texture noPressed;

	public UnityEngine.GUISkin skin;

	/// <summary>
	/// Edit buffer for the Text dialog. It is filled from the element's textRef when the dialog
	/// opens and written back to both textRef and the TextMesh on confirm.
	/// </summary>
	public string text = string.Empty;

	/// <summary>
	/// hlMat marks the selected element, and hlredMat marks its linked teleporter or receiver
	/// target.
	/// </summary>
	public UnityEngine.Material hlMat;

	public UnityEngine.Material hlredMat;

	/// <summary>
	/// Scratch slot holding a renderer's mainTexture while its material is swapped, so the
	/// highlight material shows the object's own texture.
	/// </summary>
	public UnityEngine.Texture t;

	public bool inExit;

	public bool askNewLevel;

	public UnityEngine.Texture menuExitBG;

	public UnityEngine.Texture menuExitYes;

	public UnityEngine.Texture menuExitNo;

	public UnityEngine.Texture menuExitYesPressed;

	public UnityEngine.Texture menuExitNoPressed;

	public UnityEngine.GameObject player;

	public UnityEngine.Texture switchBar;

	public UnityEngine.Texture viewPanButton;

	public UnityEngine.Texture selectionButton;

	/// <summary>
	/// On devices other than PC, a one-finger drag pans the view unless this is true. On PC,
	/// selection always works regardless of this flag.
	/// </summary>
	public bool selectionMode;

	public bool uploadScreen;

	public UnityEngine.Texture uploadBG;

	/// <summary>
	/// Name and description sent by UploadLevel. Opening the upload screen prefills the name with
	/// the current level name and clears the description.
	/// </summary>
	public string uploadname = string.Empty;

	public string desc = string.Empty;

	public UnityEngine.GUIStyle suggestionStyle;

	/// <summary>
	/// Set once two touches are seen. It blocks dragging and panning until every finger is lifted,
	/// so the end of a pinch does not turn into a drag.
	/// </summary>
	private bool multitouch;

	/// <summary>
	/// Prepares the level name before other components start.
	/// </summary>
	public virtual void Awake()
	{
		// Editor sessions never count as web levels, even when returning from an uploaded test
		// run.
		Levels.fromTheWeb = false;
		// Returning from a test, load or upload, the working copy was saved as "TestTrial". The
		// real name comes back from oldCurrentLevelName (empty if none was stashed), which is then
		// cleared, and LevelLoad.loadOld is set.
		if (Levels.oldCurrentLevelName != string.Empty || Levels.currentLevelName == "TestTrial") {
			UnityEngine.Debug.Log("PASSO");
			Levels.currentLevelName = Levels.oldCurrentLevelName;
			Levels.oldCurrentLevelName = string.Empty;
			LevelLoad.loadOld = true;
			Levels.inEditor = true;
		} else if (!Levels.inEditor) {
			UnityEngine.Debug.Log("PASSO2");
			Levels.currentLevelName = string.Empty;
			Levels.inEditor = true;
		}
	}

	/// <summary>
	/// Marks the session as a user level that returns to this scene, registers the existing player
	/// as an editor element, and centres the camera on the player's x and y while keeping its own
	/// z.
	/// </summary>
	public virtual void Start()
	{
		Levels.isUserLevel = true;
		Levels.backScene = "levelEditor";
		player = Player.player.gameObject;
		((EditorElement)player.GetComponent(typeof(EditorElement))).InitNoInc("Player", 0);
		UnityEngine.Vector3 position = transform.position;
		position.x = player.transform.position.x;
		position.y = player.transform.position.y;
		transform.position = position;
	}

	public virtual void Update()
	{
		// Every modal dialog flag is checked here; while any is set, no panning, zooming,
		// selecting or panel animation happens.
		if ((!askLevelName && !requireText && !inExit && !askNewLevel) && !uploadScreen) {
			// The multitouch latch is cleared only after all fingers are up.
			if (multitouch && UnityEngine.Input.touchCount == 0) {
				multitouch = false;
			}
			// The file bar slides by speed * deltaTime and is clamped at 0 when opening or at -78
			// when closing, where its speed is set back to 0. The clamp only applies in the
			// direction of travel.
			fileOffset += fileCurrentSpeed * UnityEngine.Time.deltaTime;
			if (fileOffset > 0 && fileCurrentSpeed > 0) {
				fileOffset = 0;
				fileCurrentSpeed = 0f;
			}
			if (fileOffset < -78 && fileCurrentSpeed < 0) {
				fileOffset = -78;
				fileCurrentSpeed = 0f;
			}
			// Same animation for the item panel, between 0 and -270.
			itemsOffset = (int)((itemsOffset + itemsCurrentSpeed * UnityEngine.Time.deltaTime));
			if (itemsOffset > 0 && itemsCurrentSpeed > 0) {
				itemsOffset = 0;
				itemsCurrentSpeed = 0f;
			}
			if (itemsOffset < -270 && itemsCurrentSpeed < 0) {
				itemsCurrentSpeed = 0f;
				itemsOffset = -270;
				// Fully closing the item panel clears the highlighted slot. objectToInstantiate
				// stays set, so a pending placement still happens.
				selectedObject = -1;
			}
			// Two or more touches pinch-zoom. Example: from 200 px to 260 px apart with
			// sensitivity 0.05 and size 10, the new size is 10 - 60 * 0.05 = 7, clamped to 3 to
			// 50.
			if (UnityEngine.Input.touchCount >= 2) {
				float distance = UnityEngine.Vector2.Distance(UnityEngine.Input.GetTouch(0).position, UnityEngine.Input.GetTouch(1).position);
				if (lastDistance >= 0f) {
					GetComponent<UnityEngine.Camera>().orthographicSize = UnityEngine.Mathf.Clamp(GetComponent<UnityEngine.Camera>().orthographicSize - (distance - lastDistance) * pinchSensitivity, 3f, 50f);
				}
				lastDistance = distance;
				multitouch = true;
			} else {
				// Any frame with fewer than two touches resets the pinch baseline, so a new pinch
				// does not jump.
				lastDistance = -1f;
			}
			// Escape opens the exit dialog, which then suspends Update.
			if (UnityEngine.Input.GetKeyDown("escape")) {
				inExit = true;
			}
			UnityEngine.Vector3 mousePosition = UnityEngine.Input.mousePosition;
			// A press only counts as an editor click when it is left of the item panel, below the
			// file bar, outside the property panel at the bottom left and the mode button at the top
			// left, and made with at most one finger.
			// The panel bounds move with itemsOffset and fileOffset, so a click inside an open
			// panel is ignored here and left to OnGUI. Example: with the item panel closed
			// (itemsOffset -270) the right bound is the full screen width; with it open (0) it
			// shrinks by 270 of MyUtils.w.
			if (UnityEngine.Input.GetMouseButtonDown(0) && mousePosition.x < UnityEngine.Screen.width - (270 + itemsOffset) / MyUtils.w * UnityEngine.Screen.width && mousePosition.y < UnityEngine.Screen.height - (78 + fileOffset) / MyUtils.h * UnityEngine.Screen.height && (mousePosition.y > 72 / MyUtils.h * UnityEngine.Screen.height || mousePosition.x > 281 / MyUtils.w * UnityEngine.Screen.width) && (mousePosition.y < UnityEngine.Screen.height - 78 / MyUtils.h * UnityEngine.Screen.height || mousePosition.x > 141 / MyUtils.w * UnityEngine.Screen.width) && UnityEngine.Input.touchCount <= 1) {
				// A click on the canvas closes whichever panels are fully open. Panels still
				// moving are left alone.
				if (fileOffset == 0) {
					fileCurrentSpeed = -fileOpenSpeed;
				}
				if (itemsOffset == 0) {
					itemsCurrentSpeed = -itemsOpenSpeed;
				}
				// In room target mode the click only sets the room's target point; objects under
				// the pointer are still selected below unless another mode applies.
				if (roomTargetChoosing) {
					roomTargetChoosingStart = true;
					((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).roomTarget = GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 0f));
				} else if (!string.IsNullOrEmpty(objectToInstantiate)) {
					// A depth of 1 gives the world point one unit in front of the camera; only its
					// x and y are used for the new element.
					UnityEngine.Vector3 worldPoint = GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 1f));
					UnityEngine.GameObject element = XmlLevelHandler.InstantiateElement(worldPoint.x, worldPoint.y, string.Empty, objectToInstantiate);
					// Active objects other than rooms, laser receivers and doors get a SnapToRoom
					// component and snap at once. The component also lets them snap again after
					// each drag.
					if (((bool)element.GetComponent(typeof(ActiveObject)) && !(bool)element.GetComponent(typeof(Room))) || (bool)element.GetComponent(typeof(LaserReceiver)) || (bool)element.GetComponent(typeof(Door))) {
						element.AddComponent(typeof(SnapToRoom));
						((SnapToRoom)element.GetComponent(typeof(SnapToRoom))).Snap();
					}
					// A new Hexagon is moved onto the nearest object tagged Room and parented to
					// it.
					if (objectToInstantiate == "Hexagon") {
						UnityEngine.Transform parent = MyUtils.GetNearestTaggedObjectOld("Room", element.transform, null);
						element.transform.position = parent.position;
						element.transform.parent = parent;
					}
					// The Player is not given a new EditorElement, because Start already
					// initialised the scene's player. Each other element gets an id, which also
					// becomes its GameObject name.
					if (objectToInstantiate != "Player") {
						element.AddComponent(typeof(EditorElement));
						((EditorElement)element.GetComponent(typeof(EditorElement))).Init(objectToInstantiate);
						element.name = ((EditorElement)element.GetComponent(typeof(EditorElement))).id.ToString();
					}
					objectToInstantiate = null;
					// On touch devices, placing an element switches to selection mode, so the same
					// touch can pick the new element below for dragging.
					if (!MyUtils.OnPc()) {
						selectionMode = true;
					}
				}
				// The element under the pointer comes from a physics ray cast. If nothing is hit,
				// the nearest EditorElement within 5 world units of the click is used instead.
				UnityEngine.Ray ray = GetComponent<UnityEngine.Camera>().ScreenPointToRay(new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 0f));
				UnityEngine.RaycastHit hit;
				UnityEngine.Transform clicked = ((!UnityEngine.Physics.Raycast(ray, out hit)) ? ObjectNearClick((UnityEngine.Vector2)UnityEngine.Input.mousePosition, 5f) : hit.transform);
				if ((bool)clicked && (MyUtils.OnPc() || selectionMode)) {
					// The hit may be a child collider, so the loop climbs parents until it reaches
					// the transform holding the EditorElement, or the root.
					if (teleporterTargetChoosing) {
						UnityEngine.Transform target = clicked;
						while (!(bool)target.GetComponent(typeof(EditorElement)) && (bool)target.parent) {
							target = target.parent;
						}
						// Only another teleporter can be linked. The previous target's
						// "Teleporter" child is reset to white, the new one turns red, and the
						// ActiveObject transforms and EditorElement ids are set in both
						// directions.
						if (((EditorElement)target.GetComponent(typeof(EditorElement))).type == "Teleporter" && target != lastPickedObject.transform) {
							if ((bool)((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget && ((EditorElement)((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.GetComponent(typeof(EditorElement))).type == "Teleporter") {
								((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.Find("Teleporter").GetComponent<UnityEngine.Renderer>().material = Global.global.whiteMat;
							}
							target.Find("Teleporter").GetComponent<UnityEngine.Renderer>().material = hlredMat;
							((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget = target;
							((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).teleporterTarget = ((EditorElement)target.GetComponent(typeof(EditorElement))).id;
							((ActiveObject)target.GetComponent(typeof(ActiveObject))).teleporterTarget = lastPickedObject.transform;
							((EditorElement)target.GetComponent(typeof(EditorElement))).teleporterTarget = ((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).id;
						}
						// Teleporter choosing ends after one click, whether or not a valid target
						// was hit.
						teleporterTargetChoosing = false;
					} else if (receiverTargetChoosing) {
						// Climbs from the hit collider to the element root, as for teleporters.
						UnityEngine.Transform target = clicked;
						while (!(bool)target.GetComponent(typeof(EditorElement)) && (bool)target.parent) {
							target = target.parent;
						}
						if ((bool)lastPickedObject.GetComponent(typeof(ActiveObject)) && target != lastPickedObject.transform) {
							// The receiver link is held by the LaserReceiver on the scene object
							// named "Receiver_point". Its current target's renderers get back the
							// materials kept in their OldMaterial components before the target
							// changes.
							if ((bool)((LaserReceiver)UnityEngine.GameObject.Find("Receiver_point").GetComponent(typeof(LaserReceiver))).target && (bool)lastPickedObject.GetComponent(typeof(ActiveObject))) {
								foreach (UnityEngine.Component part in ((LaserReceiver)UnityEngine.GameObject.Find("Receiver_point").GetComponent(typeof(LaserReceiver))).target.GetComponentsInChildren(typeof(UnityEngine.Renderer))) {
									if ((bool)part.GetComponent<UnityEngine.Renderer>() && (bool)part.gameObject.GetComponent(typeof(OldMaterial))) {
										part.GetComponent<UnityEngine.Renderer>().material = ((OldMaterial)part.gameObject.GetComponent(typeof(OldMaterial))).mat;
									}
								}
							}
							// Renderers of the new target that already carry an OldMaterial get
							// hlredMat with their own texture, and their current material is
							// stored in a further OldMaterial.
							if ((bool)((LaserReceiver)UnityEngine.GameObject.Find("Receiver_point").GetComponent(typeof(LaserReceiver))).target && (bool)lastPickedObject.GetComponent(typeof(ActiveObject))) {
								foreach (UnityEngine.Component part in target.GetComponentsInChildren(typeof(UnityEngine.Renderer))) {
									if ((bool)part.GetComponent<UnityEngine.Renderer>() && (bool)part.gameObject.GetComponent(typeof(OldMaterial))) {
										t = part.GetComponent<UnityEngine.Renderer>().material.mainTexture;
										part.gameObject.AddComponent(typeof(OldMaterial));
										((OldMaterial)part.gameObject.GetComponent(typeof(OldMaterial))).mat = part.GetComponent<UnityEngine.Renderer>().material;
										part.GetComponent<UnityEngine.Renderer>().material = hlredMat;
										part.GetComponent<UnityEngine.Renderer>().material.mainTexture = t;
									}
								}
							}
							((LaserReceiver)UnityEngine.GameObject.Find("Receiver_point").GetComponent(typeof(LaserReceiver))).target = (ActiveObject)target.GetComponent(typeof(ActiveObject));
							((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).receiverTarget = ((EditorElement)target.GetComponent(typeof(EditorElement))).id;
						}
						// Receiver choosing also ends after one click.
						receiverTargetChoosing = false;
					} else {
						// Plain selection climbs to the element root, so clicking any child picks
						// the whole element.
						pickedObject = clicked.gameObject;
						while (!(bool)pickedObject.GetComponent(typeof(EditorElement)) && (bool)pickedObject.transform.parent) {
							pickedObject = pickedObject.transform.parent.gameObject;
						}
						// Active objects are switched off while dragged and switched back on at
						// release.
						if ((bool)pickedObject.GetComponent(typeof(ActiveObject))) {
							((ActiveObject)pickedObject.GetComponent(typeof(ActiveObject))).TurnOff();
						}
						// The player's Rigidbody is kinematic while dragged, so physics does not
						// fight the drag; release restores it.
						if ((bool)pickedObject.GetComponent(typeof(Player))) {
							((UnityEngine.Rigidbody)pickedObject.GetComponent(typeof(UnityEngine.Rigidbody))).isKinematic = true;
						}
						// Deselect must run before lastPickedObject changes, because it restores
						// the materials of the element selected before.
						Deselect();
						lastPickedObject = pickedObject;
						// Each renderer except any named "glow" keeps its material in an
						// OldMaterial for Deselect. Text parts turn blueMat; other parts turn
						// hlMat with their own texture copied back through t.
						foreach (UnityEngine.Component part in lastPickedObject.GetComponentsInChildren(typeof(UnityEngine.Renderer))) {
							if ((bool)part.GetComponent<UnityEngine.Renderer>() && part.name != "glow") {
								if ((bool)part.GetComponent(typeof(EditorElement)) && ((EditorElement)part.GetComponent(typeof(EditorElement))).type == "Text") {
									part.gameObject.AddComponent(typeof(OldMaterial));
									((OldMaterial)part.gameObject.GetComponent(typeof(OldMaterial))).mat = part.GetComponent<UnityEngine.Renderer>().material;
									part.GetComponent<UnityEngine.Renderer>().material = Global.global.blueMat;
								} else {
									t = part.GetComponent<UnityEngine.Renderer>().material.mainTexture;
									part.gameObject.AddComponent(typeof(OldMaterial));
									((OldMaterial)part.gameObject.GetComponent(typeof(OldMaterial))).mat = part.GetComponent<UnityEngine.Renderer>().material;
									part.GetComponent<UnityEngine.Renderer>().material = hlMat;
									part.GetComponent<UnityEngine.Renderer>().material.mainTexture = t;
								}
							}
						}
						// Selecting a teleporter linked to another teleporter also shows the
						// partner's "Teleporter" child in red.
						if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).type == "Teleporter" && (bool)((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget && ((EditorElement)((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.GetComponent(typeof(EditorElement))).type == "Teleporter") {
							t = ((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.Find("Teleporter").GetComponent<UnityEngine.Renderer>().material.mainTexture;
							((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.Find("Teleporter").gameObject.AddComponent(typeof(OldMaterial));
							((OldMaterial)((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.Find("Teleporter").gameObject.GetComponent(typeof(OldMaterial))).mat = ((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.Find("Teleporter").GetComponent<UnityEngine.Renderer>().material;
							((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.Find("Teleporter").GetComponent<UnityEngine.Renderer>().material = hlredMat;
							((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).teleporterTarget.Find("Teleporter").GetComponent<UnityEngine.Renderer>().material.mainTexture = t;
						}
						// Selecting a laser receiver shows the receiver target in red, again only
						// on renderers that already carry an OldMaterial.
						if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).type == "LaserReceiver" && (bool)((LaserReceiver)UnityEngine.GameObject.Find("Receiver_point").GetComponent(typeof(LaserReceiver))).target && (bool)lastPickedObject.GetComponent(typeof(ActiveObject))) {
							foreach (UnityEngine.Component part in ((LaserReceiver)UnityEngine.GameObject.Find("Receiver_point").GetComponent(typeof(LaserReceiver))).target.GetComponentsInChildren(typeof(UnityEngine.Renderer))) {
								if ((bool)part.GetComponent<UnityEngine.Renderer>() && (bool)part.gameObject.GetComponent(typeof(OldMaterial))) {
									t = part.GetComponent<UnityEngine.Renderer>().material.mainTexture;
									part.gameObject.AddComponent(typeof(OldMaterial));
									((OldMaterial)part.gameObject.GetComponent(typeof(OldMaterial))).mat = part.GetComponent<UnityEngine.Renderer>().material;
									part.GetComponent<UnityEngine.Renderer>().material = hlredMat;
									part.GetComponent<UnityEngine.Renderer>().material.mainTexture = t;
								}
							}
						}
					}
					// Drag anchor for the press frame, so the first drag step moves by zero.
					lastMousePos = (UnityEngine.Vector2)UnityEngine.Input.mousePosition;
				}
			}
			// Holding the button keeps dragging, unless a pinch has happened since the last full
			// lift.
			if (UnityEngine.Input.GetMouseButton(0) && !multitouch) {
				if (roomTargetChoosing) {
					roomTargetChoosingStart = true;
					((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).roomTarget = GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 0f));
				}
				// The element moves by the world-space difference between this frame's pointer and
				// lastMousePos, both taken at depth 1, so it stays under the pointer at any zoom.
				if ((bool)pickedObject && UnityEngine.Input.touchCount <= 1) {
					pickedObject.transform.position = pickedObject.transform.position + (GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 1f)) - GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(new UnityEngine.Vector3(lastMousePos.x, lastMousePos.y, 1f)));
					lastMousePos = (UnityEngine.Vector2)UnityEngine.Input.mousePosition;
				} else if (!MyUtils.OnPc() && !selectionMode && UnityEngine.Input.touchCount == 1 && mousePosition.x < UnityEngine.Screen.width - (270 + itemsOffset) / MyUtils.w * UnityEngine.Screen.width && mousePosition.y < UnityEngine.Screen.height - (78 + fileOffset) / MyUtils.h * UnityEngine.Screen.height && (mousePosition.y > 72 / MyUtils.h * UnityEngine.Screen.height || mousePosition.x > 281 / MyUtils.w * UnityEngine.Screen.width)) {
					// A new touch only sets the anchor, so the pan starts without a jump.
					if ((UnityEngine.Input.touches[0].phase == UnityEngine.TouchPhase.Began)) {
						lastMousePos = (UnityEngine.Vector2)UnityEngine.Input.mousePosition;
					}
					// The camera moves opposite to the finger's world delta, so the scene follows
					// the finger.
					if ((UnityEngine.Input.touches[0].phase == UnityEngine.TouchPhase.Moved)) {
						transform.position = transform.position - (GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 1f)) - GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(new UnityEngine.Vector3(lastMousePos.x, lastMousePos.y, 1f)));
						lastMousePos = (UnityEngine.Vector2)UnityEngine.Input.mousePosition;
					}
				}
			}
			// Release ends room target choosing, but only if a press started it, so the click on
			// the target button itself does not end the mode.
			if (UnityEngine.Input.GetMouseButtonUp(0)) {
				if (roomTargetChoosingStart) {
					roomTargetChoosing = false;
					roomTargetChoosingStart = false;
				}
				// After a drag the element snaps back to a room if it has SnapToRoom, and active
				// objects switch on again.
				if ((bool)pickedObject) {
					if ((bool)pickedObject.GetComponent(typeof(SnapToRoom))) {
						((SnapToRoom)pickedObject.GetComponent(typeof(SnapToRoom))).Snap();
					}
					if ((bool)pickedObject.GetComponent(typeof(ActiveObject))) {
						((ActiveObject)pickedObject.GetComponent(typeof(ActiveObject))).TurnOn();
					}
					// A dragged Hexagon is moved onto the parent of the nearest object tagged
					// Block and parented there.
					if (((EditorElement)pickedObject.GetComponent(typeof(EditorElement))).type == "Hexagon") {
						UnityEngine.Transform parent3 = MyUtils.GetNearestTaggedObject("Block", pickedObject.transform, null);
						pickedObject.transform.position = parent3.parent.position;
						pickedObject.transform.parent = parent3.parent;
					}
					if ((bool)pickedObject.GetComponent(typeof(Player))) {
						((UnityEngine.Rigidbody)pickedObject.GetComponent(typeof(UnityEngine.Rigidbody))).isKinematic = false;
					}
					// Only pickedObject is cleared; lastPickedObject stays selected for the
					// property bar.
					pickedObject = null;
				}
			}
			// The Delete key destroys the selected element unless it is tagged Player.
			if (UnityEngine.Input.GetKeyDown("delete") && (bool)lastPickedObject && !((lastPickedObject.transform.tag == "Player"))) {
				UnityEngine.Object.Destroy(lastPickedObject);
			}
			// Edge panning starts within 3 px of the screen border on PC and within 100 px on
			// touch screens.
			float edgeMargin = 100f;
			if (MyUtils.OnPc()) {
				edgeMargin = 3f;
			}
			if ((UnityEngine.Input.mousePosition.x < edgeMargin || UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftArrow))) {
				// On PC the view pans at the edges or with the arrow keys. On touch screens it
				// pans only while dragging or choosing a room target. A dragged element moves by
				// the same step, so it stays under the pointer.
				if (MyUtils.OnPc() || (bool)pickedObject || roomTargetChoosingStart) {
					UnityEngine.Vector3 position = transform.position;
					position.x -= speed * UnityEngine.Time.deltaTime * 40f;
					transform.position = position;
				}
				if ((bool)pickedObject) {
					UnityEngine.Vector3 position = pickedObject.transform.position;
					position.x -= speed * UnityEngine.Time.deltaTime * 40f;
					pickedObject.transform.position = position;
				}
			}
			if ((UnityEngine.Input.mousePosition.x > UnityEngine.Screen.width - edgeMargin || UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightArrow))) {
				if (MyUtils.OnPc() || (bool)pickedObject || roomTargetChoosingStart) {
					UnityEngine.Vector3 position = transform.position;
					position.x += speed * UnityEngine.Time.deltaTime * 40f;
					transform.position = position;
				}
				if ((bool)pickedObject) {
					UnityEngine.Vector3 position = pickedObject.transform.position;
					position.x += speed * UnityEngine.Time.deltaTime * 40f;
					pickedObject.transform.position = position;
				}
			}
			if ((UnityEngine.Input.mousePosition.y < edgeMargin || UnityEngine.Input.GetKey(UnityEngine.KeyCode.DownArrow))) {
				if (MyUtils.OnPc() || (bool)pickedObject || roomTargetChoosingStart) {
					UnityEngine.Vector3 position = transform.position;
					position.y -= speed * UnityEngine.Time.deltaTime * 40f;
					transform.position = position;
				}
				if ((bool)pickedObject) {
					UnityEngine.Vector3 position = pickedObject.transform.position;
					position.y -= speed * UnityEngine.Time.deltaTime * 40f;
					pickedObject.transform.position = position;
				}
			}
			if ((UnityEngine.Input.mousePosition.y > UnityEngine.Screen.height - edgeMargin || UnityEngine.Input.GetKey(UnityEngine.KeyCode.UpArrow))) {
				if (MyUtils.OnPc() || (bool)pickedObject || roomTargetChoosingStart) {
					UnityEngine.Vector3 position = transform.position;
					position.y += speed * UnityEngine.Time.deltaTime * 40f;
					transform.position = position;
				}
				if ((bool)pickedObject) {
					UnityEngine.Vector3 position = pickedObject.transform.position;
					position.y += speed * UnityEngine.Time.deltaTime * 40f;
					pickedObject.transform.position = position;
				}
			}
			// Each wheel step moves the main camera's size by 1: scrolling down zooms in to no
			// less than 3, and scrolling up zooms out to no more than 30.
			if (!(UnityEngine.Input.GetAxis("Mouse ScrollWheel") >= 0)) {
				UnityEngine.Camera.main.orthographicSize = UnityEngine.Mathf.Max(UnityEngine.Camera.main.orthographicSize - 1f, 3f);
			}
			if (!(UnityEngine.Input.GetAxis("Mouse ScrollWheel") <= 0)) {
				UnityEngine.Camera.main.orthographicSize = UnityEngine.Mathf.Min(UnityEngine.Camera.main.orthographicSize + 1f, 30f);
			}
		}
	}

	/// <summary>
	/// Draws whichever dialogs are flagged. Text entry and upload replace the editor GUI, while the
	/// save-as, exit and new-level dialogs draw over it.
	/// </summary>
	public virtual void OnGUI()
	{
		UnityEngine.GUI.skin = skin;
		// MyUtils.Resize is called before any drawing, so the fixed rectangles below are in its
		// scaled GUI space.
		MyUtils.Resize();
		// Save-as dialog: cancel clears the typed name. Confirm is ignored while the name is
		// empty; otherwise it adopts the name and saves.
		if (askLevelName) {
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(200f, 150f, 400f, 200f), dialogBox);
			UnityEngine.GUI.Label(new UnityEngine.Rect(MyUtils.w / 2 - 125f, 181f, 250f, 38f), Language.localizedGlobalText("fileName"), Global.global.gtScoreStyle);
			tmpName = UnityEngine.GUI.TextField(new UnityEngine.Rect(300f, 260f, 200f, 25f), tmpName);
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 - 83f - 49f, 303f, 98f, 90f), no, noPressed)) {
				tmpName = string.Empty;
				askLevelName = false;
			}
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 + 83f - 49f, 303f, 98f, 90f), yes, yesPressed) && !(tmpName == string.Empty)) {
				Levels.currentLevelName = tmpName;
				Save();
				tmpName = string.Empty;
				askLevelName = false;
			}
		}
		// Exit confirmation: yes leaves through Exit, and no just closes the dialog.
		if (inExit) {
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(-100f, 0f, MyUtils.w + 200f, MyUtils.h), Global.global.pauseOpacity);
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(200f, 191.6f, 400f, 116.8f), menuExitBG);
			UnityEngine.GUI.Label(new UnityEngine.Rect(MyUtils.w / 2 - 125f, 215.6f, 250f, 38f), Language.localizedGlobalText("suretoexit"), Global.global.gtScoreStyle);
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 - 83f - 49f, 261.6f, 98f, 90f), menuExitNo, menuExitNoPressed)) {
				inExit = false;
			}
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 + 83f - 49f, 261.6f, 98f, 90f), menuExitYes, menuExitYesPressed)) {
				Exit();
			}
		}
		// New-level confirmation reloads the editor scene with an empty name. Since
		// oldCurrentLevelName is empty and the name is not "TestTrial", Awake keeps it empty.
		if (askNewLevel) {
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(-100f, 0f, MyUtils.w + 200f, MyUtils.h), Global.global.pauseOpacity);
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(200f, 191.6f, 400f, 116.8f), menuExitBG);
			UnityEngine.GUI.Label(new UnityEngine.Rect(MyUtils.w / 2 - 125f, 215.6f, 250f, 38f), Language.localizedGlobalText("suretonew"), Global.global.gtScoreStyle);
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 - 83f - 49f, 261.6f, 98f, 90f), menuExitYes, menuExitYesPressed)) {
				Levels.currentLevelName = string.Empty;
				UnityEngine.Application.LoadLevel("levelEditor");
			}
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 + 83f - 49f, 261.6f, 98f, 90f), menuExitNo, menuExitNoPressed)) {
				askNewLevel = false;
			}
		}
		// Text dialog for the selected Text element. Cancel keeps the element's old text.
		if (requireText) {
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(200f, 150f, 400f, 200f), dialogBox);
			UnityEngine.GUI.Label(new UnityEngine.Rect(MyUtils.w / 2 - 125f, 181f, 250f, 38f), Language.localizedGlobalText("text"), Global.global.gtScoreStyle);
			text = UnityEngine.GUI.TextField(new UnityEngine.Rect(300f, 260f, 200f, 25f), text);
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 - 83f - 49f, 303f, 98f, 90f), no, noPressed)) {
				requireText = false;
			}
			// Confirm writes the text both to the saved textRef and to the visible TextMesh.
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 + 83f - 49f, 303f, 98f, 90f), yes, yesPressed)) {
				((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).textRef = text;
				((UnityEngine.TextMesh)lastPickedObject.GetComponent(typeof(UnityEngine.TextMesh))).text = text;
				requireText = false;
			}
		} else if (uploadScreen) {
			// Upload form over a full-screen background. Its fields are bound to uploadname and
			// desc.
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(-100f, 0f, MyUtils.w + 200f, MyUtils.h), uploadBG);
			UnityEngine.GUI.Label(new UnityEngine.Rect(325f, 57f, 150f, 38f), Language.localizedGlobalText("upload"), Global.global.gtScoreStyle);
			UnityEngine.GUI.Label(new UnityEngine.Rect(MyUtils.w / 2 - 300f, 123f, 250f, 38f), Language.localizedGlobalText("name"), Global.global.whiteScoreStyleLeft);
			uploadname = UnityEngine.GUI.TextField(new UnityEngine.Rect(MyUtils.w / 2 - 50f, 123f, 350f, 25f), uploadname);
			UnityEngine.GUI.Label(new UnityEngine.Rect(MyUtils.w / 2 - 300f, 173f, 250f, 38f), Language.localizedGlobalText("description"), Global.global.whiteScoreStyleLeft);
			desc = UnityEngine.GUI.TextField(new UnityEngine.Rect(MyUtils.w / 2 - 50f, 173f, 350f, 25f), desc);
			// The upload runs as a coroutine. The form closes at once and the file bar starts
			// closing, whatever the result.
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 + 83f - 38f, 372f, 76f, 68f), yes, yesPressed)) {
				StartCoroutine_Auto(UploadLevel(uploadname, desc));
				uploadScreen = false;
				fileCurrentSpeed = -fileOpenSpeed;
			}
			if (Button(new UnityEngine.Rect(MyUtils.w / 2 - 83f - 38f, 372f, 76f, 68f), no, noPressed)) {
				uploadScreen = false;
				fileCurrentSpeed = -fileOpenSpeed;
			}
		} else {
			// On touch devices a corner button switches modes. Leaving selection mode cancels
			// every target-choosing mode and deselects.
			if (!MyUtils.OnPc()) {
				if (selectionMode) {
					if (MyButton(new UnityEngine.Rect(-MyUtils.b + 10f, 4f, 65f, 65f), selectionButton, "panMode", -UnityEngine.Vector2.up)) {
						selectionMode = false;
						teleporterTargetChoosing = false;
						receiverTargetChoosing = false;
						roomTargetChoosing = false;
						roomTargetChoosingStart = false;
						Deselect();
					}
				} else if (MyButton(new UnityEngine.Rect(-MyUtils.b + 10f, 4f, 65f, 65f), viewPanButton, "selectionMode", -UnityEngine.Vector2.up)) {
					selectionMode = true;
				}
			}
			// The item panel and its arrow slide right by the panel offset. At -270 they sit 270
			// units further right than when open.
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(MyUtils.w + MyUtils.b - 269 - itemsOffset, 20f, 330f, 460f), itemsBG);
			// The arrow only acts while the panel is still, and reverses its current state.
			if (UnityEngine.GUI.Button(new UnityEngine.Rect(MyUtils.w + MyUtils.b - 327 - itemsOffset, 190f, 67f, 120f), itemsBarArrow) && itemsCurrentSpeed == 0) {
				if (itemsOffset < 0) {
					itemsCurrentSpeed = itemsOpenSpeed;
				} else {
					itemsCurrentSpeed = -itemsOpenSpeed;
				}
			}
			// Item buttons are drawn unless the panel is fully closed.
			if (itemsOffset > -270) {
				for (int i = 0; i < Global.global.prefabTypeName.Length; i++) {
					// Slots fill columns of five from the right. For i = 7, (19 - 7) / 5 is
					// integer 2, giving x 170 units left of the panel anchor and row 7 % 5 = 2 at
					// y 220. For i = 0 the column is 3, so x is 255 units left, at y 50.
					if (MyButton(new UnityEngine.Rect(MyUtils.w + MyUtils.b - 85 * UnityEngine.Mathf.CeilToInt((19 - i) / 5) - itemsOffset, i % 5 * 85 + 50, 80f, 80f), Global.global.prefabTypeIcons[i], Global.global.prefabTypeName[i], UnityEngine.Vector2.left)) {
						objectToInstantiate = Global.global.prefabTypeName[i];
						selectedObject = i;
					}
				}
				if (selectedObject != -1) {
					// The selection icon sits on the chosen slot, 5 units lower than the button.
					UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(MyUtils.w + MyUtils.b - 85 * UnityEngine.Mathf.CeilToInt((19 - selectedObject) / 5) - itemsOffset, selectedObject % 5 * 85 + 55, 80f, 80f), selectionIcon);
				}
			}
			// The file bar slides down with fileOffset, and its arrow toggles it only while it is
			// still.
			UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(114.75f, -30 + fileOffset, 570.5f, 108f), fileBG);
			if (UnityEngine.GUI.Button(new UnityEngine.Rect(357f, 74 + fileOffset, 86f, 48f), fileBarArrow) && fileCurrentSpeed == 0) {
				if (fileOffset != 0) {
					fileCurrentSpeed = fileOpenSpeed;
				} else {
					fileCurrentSpeed = -fileOpenSpeed;
				}
			}
			// File buttons are drawn unless the bar is fully closed.
			if (!(fileOffset <= -78)) {
				if (MyButton(new UnityEngine.Rect(142.5f, 4 + fileOffset, 65f, 65f), newButton, "new", -UnityEngine.Vector2.up)) {
					askNewLevel = true;
				}
				// Load saves the work as "TestTrial" and stashes the real name, so Awake can
				// restore both on return from the level list.
				if (MyButton(new UnityEngine.Rect(217.5f, 4 + fileOffset, 65f, 65f), loadButton, "load", -UnityEngine.Vector2.up)) {
					Levels.oldCurrentLevelName = Levels.currentLevelName;
					Levels.currentLevelName = "TestTrial";
					Save();
					UnityEngine.Application.LoadLevel("levelList");
				}
				// Saving needs at least one object tagged Door. Without a name it opens the
				// save-as dialog; otherwise it saves and closes the bar.
				if (MyButton(new UnityEngine.Rect(292.5f, 4 + fileOffset, 65f, 65f), saveButton, "save", -UnityEngine.Vector2.up)) {
					if (UnityEngine.GameObject.FindGameObjectsWithTag("Door").Length > 0) {
						if (Levels.currentLevelName == string.Empty) {
							askLevelName = true;
						} else {
							Save();
							fileCurrentSpeed = -fileOpenSpeed;
						}
					} else {
						StartCoroutine_Auto(Dialog.ShowDialog("EditorNoDoor"));
					}
				}
				if (MyButton(new UnityEngine.Rect(367.5f, 4 + fileOffset, 65f, 65f), saveAsButton, "saveas", -UnityEngine.Vector2.up)) {
					if (UnityEngine.GameObject.FindGameObjectsWithTag("Door").Length > 0) {
						askLevelName = true;
					} else {
						StartCoroutine_Auto(Dialog.ShowDialog("EditorNoDoor"));
					}
				}
				// Test play saves to "TestTrial", stashes the real name and loads the play scene
				// as a local level.
				if (MyButton(new UnityEngine.Rect(442.5f, 4 + fileOffset, 65f, 65f), tryButton, "try", -UnityEngine.Vector2.up)) {
					if (UnityEngine.GameObject.FindGameObjectsWithTag("Door").Length > 0) {
						Levels.oldCurrentLevelName = Levels.currentLevelName;
						Levels.currentLevelName = "TestTrial";
						Save();
						Levels.fromTheWeb = false;
						UnityEngine.Application.LoadLevel("Level");
					} else {
						StartCoroutine_Auto(Dialog.ShowDialog("EditorNoDoor"));
					}
				}
				// Upload also needs a door, and opens the upload form with the current name
				// prefilled.
				if (MyButton(new UnityEngine.Rect(517.5f, 4 + fileOffset, 65f, 65f), uploadButton, "upload", -UnityEngine.Vector2.up)) {
					if (UnityEngine.GameObject.FindGameObjectsWithTag("Door").Length > 0) {
						uploadScreen = true;
						uploadname = Levels.currentLevelName;
						desc = string.Empty;
					} else {
						StartCoroutine_Auto(Dialog.ShowDialog("EditorNoDoor"));
					}
				}
				if (MyButton(new UnityEngine.Rect(592.5f, 4 + fileOffset, 65f, 65f), exitButton, "exit", -UnityEngine.Vector2.up)) {
					inExit = true;
				}
			}
			// On PC a vertical slider on the left also sets the main camera's size from 3 to 30.
			if (MyUtils.OnPc()) {
				UnityEngine.Camera.main.orthographicSize = UnityEngine.GUI.VerticalSlider(new UnityEngine.Rect(0f, 50f, 20f, 400f), UnityEngine.Camera.main.orthographicSize, 3f, 30f);
			}
			// The property bar counts buttons in buttonCount to place the default-active and delete
			// buttons in the free slots.
			if ((bool)lastPickedObject && !(lastPickedObject.transform.tag == "Player")) {
				// Each kind of element lays out its own property buttons, and buttonCount decides
				// where the default-active and delete buttons go.
				float buttonX = 0f;
				int buttonCount = 0;
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect((0f - MyUtils.b), 428f, 281f, 72f), propertyBG);
				if ((bool)lastPickedObject.GetComponent(typeof(ActiveObject))) {
					// Laser receivers show an inverse toggle and a target button. Target starts
					// receiver choosing for the next click.
					if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).type == "LaserReceiver") {
						if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).receiverInverse) {
							if (MyButton(new UnityEngine.Rect(110.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), defaultActiveOffTargetButton, "defaultActive", UnityEngine.Vector2.up)) {
								((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).receiverInverse = false;
							}
						} else if (MyButton(new UnityEngine.Rect(110.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), defaultActiveOnTargetButton, "defaultActive", UnityEngine.Vector2.up)) {
							((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).receiverInverse = true;
						}
						buttonCount++;
						if (MyButton(new UnityEngine.Rect(215.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), targetButton, "target", UnityEngine.Vector2.up)) {
							receiverTargetChoosing = true;
						}
						buttonCount++;
					} else {
						// A teleporter's target button starts teleporter choosing.
						if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).type == "Teleporter") {
							if (MyButton(new UnityEngine.Rect(215.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), targetButton, "target", UnityEngine.Vector2.up)) {
								teleporterTargetChoosing = true;
							}
							buttonCount++;
						}
						// Rooms get a target-point button and a movement toggle, which sets
						// roomSpeed to 0 or 0.1.
						if ((bool)lastPickedObject.GetComponent(typeof(Room))) {
							if (MyButton(new UnityEngine.Rect(145.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), targetButton, "target", UnityEngine.Vector2.up)) {
								roomTargetChoosing = true;
							}
							buttonCount++;
							if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).roomSpeed != 0f) {
								if (MyButton(new UnityEngine.Rect(215.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), moveOnButton, "movement", UnityEngine.Vector2.up)) {
									((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).roomSpeed = 0f;
								}
							} else if (MyButton(new UnityEngine.Rect(215.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), moveOffButton, "movement", UnityEngine.Vector2.up)) {
								((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).roomSpeed = 0.1f;
							}
							buttonCount++;
						}
						// The default-active button goes in the first free slot. For a teleporter,
						// buttonCount 1 puts it at 110.5; for a room, 2 puts it at 75.5; for a
						// plain active object, 0 puts it at 215.5.
						buttonX = ((buttonCount == 0) ? (215.5f - MyUtils.b) : ((buttonCount == 1) ? (110.5f - MyUtils.b) : ((buttonCount == 2) ? (75.5f - MyUtils.b) : 0f)));
						// Toggling default-active also switches the object off or on, so the
						// editor view matches the saved setting.
						if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).defaultActive) {
							if (MyButton(new UnityEngine.Rect(buttonX, MyUtils.h - 60, 60f, 60f), defaultActiveOnButton, "defaultActive", UnityEngine.Vector2.up)) {
								((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).defaultActive = false;
								((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).TurnOff();
							}
						} else if (MyButton(new UnityEngine.Rect(buttonX, MyUtils.h - 60, 60f, 60f), defaultActiveOffButton, "defaultActive", UnityEngine.Vector2.up)) {
							((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).defaultActive = true;
							((ActiveObject)lastPickedObject.GetComponent(typeof(ActiveObject))).TurnOn();
						}
						buttonCount++;
					}
				} else if ((bool)lastPickedObject.GetComponent(typeof(Bridge))) {
					// Bridges have their own delete button at x = 1; their four buttons plus
					// delete make buttonCount 5, which skips the shared delete below.
					buttonX = 1f;
					// The bridge minus and plus buttons change the bridge itself, then copy its
					// block count into the EditorElement length that Save writes.
					if (MyButton(new UnityEngine.Rect(57 - MyUtils.b, MyUtils.h - 58.5f, 55f, 55f), minusButton, "subtract", UnityEngine.Vector2.up)) {
						((Bridge)lastPickedObject.GetComponent(typeof(Bridge))).RemoveBlock();
						((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).length = ((Bridge)lastPickedObject.GetComponent(typeof(Bridge))).blockList.length;
					}
					buttonCount++;
					if (MyButton(new UnityEngine.Rect(113 - MyUtils.b, MyUtils.h - 58.5f, 55f, 55f), plusButton, "add", UnityEngine.Vector2.up)) {
						((Bridge)lastPickedObject.GetComponent(typeof(Bridge))).AddBlock();
						((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).length = ((Bridge)lastPickedObject.GetComponent(typeof(Bridge))).blockList.length;
					}
					buttonCount++;
					// Rotation buttons turn the element 30 degrees about its own position around
					// the view axis.
					if (MyButton(new UnityEngine.Rect(169 - MyUtils.b, MyUtils.h - 58.5f, 55f, 55f), angleMinusButton, "rotateNeg", UnityEngine.Vector2.up)) {
						lastPickedObject.transform.RotateAround(lastPickedObject.transform.position, UnityEngine.Vector3.forward, -30);
					}
					buttonCount++;
					if (MyButton(new UnityEngine.Rect(225 - MyUtils.b, MyUtils.h - 58.5f, 55f, 55f), anglePlusButton, "rotatePos", UnityEngine.Vector2.up)) {
						lastPickedObject.transform.RotateAround(lastPickedObject.transform.position, UnityEngine.Vector3.forward, 30);
					}
					buttonCount++;
					if (MyButton(new UnityEngine.Rect(buttonX - MyUtils.b, MyUtils.h - 58f, 55f, 55f), deleteButton, "delete", UnityEngine.Vector2.up)) {
						UnityEngine.Object.Destroy(lastPickedObject);
					}
					buttonCount++;
				} else if (((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).type == "Text") {
					// The text button opens the text dialog preloaded with the element's current
					// text.
					if (MyButton(new UnityEngine.Rect(75.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), textButton, "text", UnityEngine.Vector2.up)) {
						requireText = true;
						text = ((EditorElement)lastPickedObject.GetComponent(typeof(EditorElement))).textRef;
					}
					buttonCount++;
					if (MyButton(new UnityEngine.Rect(145.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), angleMinusButton, "rotateNeg", UnityEngine.Vector2.up)) {
						lastPickedObject.transform.RotateAround(lastPickedObject.transform.position, UnityEngine.Vector3.forward, -30);
					}
					buttonCount++;
					if (MyButton(new UnityEngine.Rect(215.5f - MyUtils.b, MyUtils.h - 60, 60f, 60f), anglePlusButton, "rotatePos", UnityEngine.Vector2.up)) {
						lastPickedObject.transform.RotateAround(lastPickedObject.transform.position, UnityEngine.Vector3.forward, 30);
					}
					buttonCount++;
				}
				// The shared delete button appears for at most three other buttons. With none it
				// goes to the centre slot at 110.5; otherwise it goes to the left slot at 5.5.
				if (buttonCount <= 3) {
					buttonX = ((buttonCount == 0) ? (110.5f - MyUtils.b) : (5.5f - MyUtils.b));
					if (MyButton(new UnityEngine.Rect(buttonX, MyUtils.h - 60, 60f, 60f), deleteButton, "delete", UnityEngine.Vector2.up)) {
						UnityEngine.Object.Destroy(lastPickedObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the level file from scratch: XmlSaveInit starts a document, each live entry of
	/// EditorElement.elements adds its id, type, x, y, rotation, element data and whether it is
	/// active, and XmlSave writes it under the current level name.
	/// </summary>
	public virtual void Save()
	{
		XmlLevelHandler.XmlSaveInit();
		foreach (UnityEngine.GameObject element in EditorElement.elements) {
			// Entries whose objects were destroyed test false and are skipped, so deleted elements
			// are left out of the file.
			if ((bool)element) {
				XmlLevelHandler.XmlAddElement(((EditorElement)element.GetComponent(typeof(EditorElement))).id, ((EditorElement)element.GetComponent(typeof(EditorElement))).type, element.transform.position.x, element.transform.position.y, element.transform.rotation, (EditorElement)element.GetComponent(typeof(EditorElement)), (bool)element.GetComponent(typeof(ActiveObject)));
			}
		}
		XmlLevelHandler.XmlSave(Levels.currentLevelName);
	}

	/// <summary>
	/// Returns the EditorElement nearest to the screen point in world space, or null if none lies
	/// within maxDistance. Distances are compared squared and only the best is square-rooted; with
	/// no elements minDistance stays infinite and the result is null.
	/// </summary>
	public virtual UnityEngine.Transform ObjectNearClick(UnityEngine.Vector2 point, float maxDistance)
	{
		float minDistance = float.PositiveInfinity;
		UnityEngine.Transform result = null;
		foreach (EditorElement element in (EditorElement[])UnityEngine.Object.FindObjectsOfType(typeof(EditorElement))) {
			// A depth of minus the camera's z places the click on the world plane z = 0. With the
			// camera at z = -10 the depth is 10.
			float distance = (element.transform.position - UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(point.x, point.y, 0f - UnityEngine.Camera.main.transform.position.z))).sqrMagnitude;
			if (!(distance >= minDistance)) {
				result = element.transform;
				minDistance = distance;
			}
		}
		return ((!(UnityEngine.Mathf.Sqrt(minDistance) <= maxDistance)) ? null : result);
	}

	/// <summary>
	/// Leaving the editor loads the "menuOnline" scene.
	/// </summary>
	public virtual void Exit()
	{
		UnityEngine.Application.LoadLevel("menuOnline");
	}

	/// <summary>
	/// A button for dialogs that fires through MyUtils.MultitouchButtonUp and plays the menu click
	/// when it does.
	/// </summary>
	private bool Button(UnityEngine.Rect rect, UnityEngine.Texture texture, UnityEngine.Texture texturePressed)
	{
		if (MyUtils.MultitouchButtonUp(rect, texture, texturePressed)) {
			SoundMan.Play(Global.global.menuClick);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A toolbar button: while MyUtils.MultitouchButton returns true for the rect, a localized hint
	/// is drawn beside it and offset by sOffset. For Vector2.left the hint sits 170 units left of
	/// the button centre; for -Vector2.up it sits 50 units below.
	/// </summary>
	private bool MyButton(UnityEngine.Rect rect, UnityEngine.Texture texture, string suggestion, UnityEngine.Vector2 sOffset)
	{
		if (MyUtils.MultitouchButton(rect, null, null)) {
			UnityEngine.GUI.Label(new UnityEngine.Rect(rect.x + rect.width / 2 + sOffset.x * 120 - 50, rect.y + rect.height / 2 - sOffset.y * 60 - 10, 120f, 40f), Language.localizedText(suggestion), suggestionStyle);
		}
		if (UnityEngine.GUI.Button(rect, texture)) {
			SoundMan.Play(Global.global.menuClick);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gives every renderer under the selection back the material kept in its OldMaterial, then
	/// clears lastPickedObject. It does nothing if nothing is selected.
	/// </summary>
	private void Deselect()
	{
		if (!(bool)lastPickedObject) {
			return;
		}
		foreach (UnityEngine.Component part in lastPickedObject.GetComponentsInChildren(typeof(UnityEngine.Renderer))) {
			if ((bool)part.GetComponent<UnityEngine.Renderer>() && (bool)part.gameObject.GetComponent(typeof(OldMaterial))) {
				part.GetComponent<UnityEngine.Renderer>().material = ((OldMaterial)part.gameObject.GetComponent(typeof(OldMaterial))).mat;
			}
		}
		lastPickedObject = null;
	}

	/// <summary>
	/// Uploads the saved level file with a 512 x 512 screenshot, then on success opens the uploaded
	/// level for play.
	/// </summary>
	public virtual System.Collections.IEnumerator UploadLevel(string ulname, string desc)
	{
		((MyGPG)Global.global.GetComponent(typeof(MyGPG))).Login();
		// MyGPG.ok is read in the same frame that Login is called. If it is false, the coroutine
		// ends without any dialog.
		if (MyGPG.ok) {
			int imgsize = 512;
			// The main camera renders once into a 512 x 512 texture with a 24-bit depth buffer,
			// the pixels are read into an RGB texture and encoded as PNG, and the camera target
			// and active texture are reset before both textures are destroyed.
			UnityEngine.RenderTexture scrshootTexture = new UnityEngine.RenderTexture(imgsize, imgsize, 24);
			UnityEngine.Texture2D myTexture2D = new UnityEngine.Texture2D(scrshootTexture.width, scrshootTexture.height, UnityEngine.TextureFormat.RGB24, false);
			UnityEngine.Camera.main.targetTexture = scrshootTexture;
			UnityEngine.Camera.main.Render();
			UnityEngine.RenderTexture.active = scrshootTexture;
			myTexture2D.ReadPixels(new UnityEngine.Rect(0f, 0f, (float)scrshootTexture.width, (float)scrshootTexture.height), 0, 0);
			myTexture2D.Apply();
			byte[] bytes = null;
			bytes = myTexture2D.EncodeToPNG();
			UnityEngine.Camera.main.targetTexture = null;
			UnityEngine.RenderTexture.active = null;
			UnityEngine.Object.Destroy(scrshootTexture);
			UnityEngine.Object.Destroy(myTexture2D);
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			// The level is read from Levels/<name>.xml under persistentDataPath. If the file does
			// not exist, the upload stops silently, so only saved levels can be sent.
			string filename = Levels.currentLevelName + ".xml";
			string path = UnityEngine.Application.persistentDataPath + "/Levels/" + filename;
			byte[] levelData;
			if (System.IO.File.Exists(path)) {
				xmlDoc.Load(path);
				levelData = System.Text.Encoding.UTF8.GetBytes(xmlDoc.OuterXml);
			} else {
				yield break;
			}
			// The multipart form carries the action, user id, the token passed through
			// Encryptation.Encrypt, name, description, the level XML and the PNG.
			UnityEngine.WWWForm form = new UnityEngine.WWWForm();
			form.AddField("action", "level upload");
			form.AddField("userid", MyGPG.id);
			form.AddField("token", Encryptation.Encrypt(MyGPG.myidtoken));
			form.AddField("name", ulname);
			form.AddField("description", desc);
			form.AddField("file", "file");
			form.AddBinaryData("file", levelData, filename, "text/xml");
			form.AddField("image", "image");
			form.AddBinaryData("image", bytes, "image.png", "image/png");
			UnityEngine.WWW w = new UnityEngine.WWW(Global.serverUrl + "loadLevel.php", form);
			// The coroutine waits here for the server's response; its text is logged and stored in
			// MyGPG.asa.
			yield return w;
			UnityEngine.Debug.Log(w.text);
			MyGPG.asa = w.text;
			string mylids = string.Empty;
			int mylid = 0;
			string mylfilename = string.Empty;
			int separatorpos = 0;
			separatorpos = w.text.IndexOf(";");
			if (separatorpos < 0) {
				yield return StartCoroutine_Auto(Dialog.ShowDialog("NoUpload"));
				UnityEngine.Debug.Log("Continue");
				yield break;
			}
			mylids = w.text.Substring(0, separatorpos);
			mylfilename = w.text.Substring(separatorpos + 1);
			if (!int.TryParse(mylids, out mylid)) {
				yield return StartCoroutine_Auto(Dialog.ShowDialog("NoUpload"));
				UnityEngine.Debug.Log("Continue");
				yield break;
			}
			if (!(w.text.Substring(w.text.Length - 4) == ".xml")) {
				yield return StartCoroutine_Auto(Dialog.ShowDialog("NoUpload"));
				UnityEngine.Debug.Log("Continue");
				yield break;
			}
			// The success dialog is shown and awaited before the scene changes.
			yield return StartCoroutine_Auto(Dialog.ShowDialog("TryToUpload"));
			// Play returns to this scene and treats the level as a web level.
			Levels.backScene = UnityEngine.Application.loadedLevelName;
			Levels.fromTheWeb = true;
			Levels.oldCurrentLevelName = Levels.currentLevelName;
			// On success the uploaded copy is opened from the server for play, keeping the local
			// name in oldCurrentLevelName and the work in "TestTrial" for the return to the editor.
			Levels.currentLevelName = "TestTrial";
			// The work is saved as "TestTrial" before the current name is switched to the server
			// URL of the uploaded file, with its online id and a like count reset to 0.
			Save();
			Levels.currentLevelName = Global.serverUrl + "user_levels/" + mylfilename;
			Levels.onlineId = mylid;
			Levels.liked = 0;
			UnityEngine.Debug.Log("id=" + Levels.onlineId);
			UnityEngine.Application.LoadLevel("Level");
		}
	}
}
