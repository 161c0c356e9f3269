using UnityEngine;
using System.Collections.Generic;

/* Command Reference:
 * 
 * int GetStatus();
 * 
 * 0 = Idle
 * 1 = Recording
 * 2 = Playback - stopped
 * 3 = Playback - playing
 * 4 = Playback - paused - between data points
 * 5 = Playback - paused - at last data point
 * 
 */

public class OMS_Recorder : MonoBehaviour
{
	/* VARIABLES: PUBLIC - DEFAULT INSPECTOR VISIBILITY */

	public GUISkin optionalGUISkin = null; // pass pointer to custom gui skin into the script

	// objects and cameras
	public GameObject objectToRecord = null; // main object to record and playback - this can be reassigned in the Inspector at anytime prior to recording
	public GameObject wheelFLToRecord = null; // front left wheel object to record and playback
	public GameObject wheelFRToRecord = null; // front right wheel object to record and playback
	public GameObject wheelRLToRecord = null; // rear left wheel object to record and playback
	public GameObject wheelRRToRecord = null; // rear right wheel object to record and playback
    public GameObject playbackObject = null; // object used for playback - defaults objectToRecord if none specified
    public GameObject playbackObjectWFL = null; // front left wheel object used for playback - defaults to wheelFLToRecord if none specified
    public GameObject playbackObjectWFR = null; // front right wheel object used for playback - defaults to wheelFRToRecord if none specified
    public GameObject playbackObjectWRL = null; // rear left wheel object used for playback - defaults to wheelRLToRecord if none specified
    public GameObject playbackObjectWRR = null; // rear right wheel object used for playback - defaults to wheelRRToRecord if none specified
	public GameObject playbackGhost = null; // object created as the ghost trail during playback - defaults to playbackObject if none specified
    private GameObject ghostEmpty = null; // empty gameobject to parent ghost objects under, for a cleaner hierarchy
	public GameObject firstThirdPersonCamera = null; // optional first or third person camera - this camera will be disabled at the start of playback
	public GameObject playbackCamera = null; // camera used for recording and playback
	private bool usingFirstPersonCamera = false;
	private Vector3 savedCameraPosition;
	private Quaternion savedCameraRotation;
	private Transform savedParent;
	private int cameraPosition = 0; // saved here when changing the camera position after a playback has initiated
	private bool smoothFollowDisabled = false;
	private bool smoothFollowNoTarget = false;
	private float prevSmoothFollowCameraDistance;
	private float prevSmoothFollowCameraHeight;
	private float prevOverheadCameraDistance;

	// object and camera transform readout
	private float displayPosRotPosX;
	private float displayPosRotPosY = 10;
	private float displayPosRotEdge = 112;
	private string displayPosRotFormat = "0.00";

	private Vector3 recPosition;
	private Quaternion recRotation;
	private Quaternion recWFLRotation;
	private Quaternion recWFRRotation;
	private Quaternion recWRLRotation;
	private Quaternion recWRRRotation;
	private int dataCount = 0;
	private Vector3 objPosition;
	private Quaternion objRotation;

	private float timeKeeper = 0;

	public bool recordOnStart = false; // optionally initiate recording immediately (after one frame) upon starting the scene
	private bool recordMode = false;
	private bool playMode = false;
	private bool playbackMode = false; // different from playMode since you can pause during playback
	public bool autoSave = false; // automatically save data after recording session (after going back into play mode)
	private bool alertToSave = false;
	private int playbackIndex = 0;

	// sequence sidebar
	private float smoothFollowCameraDistance = 10;
	private float smoothFollowCameraHeight = 5;
	private float sfSliderMaxDistance = 100; // upper limit of the slider
	private float sfSliderMaxHeight = 50; // upper limit of the slider
	private float overheadCameraDistance = 28;
	private float overheadSliderMaxDistance = 100;

	private float sliderPosition;
	private float prevSliderPosition = 0;
	private int buttonPosX = 0;
	private int buttonPosY = 0;
	private int defaultButtonSize = 100;
	private int sliderIndex;
	private bool errorStatus = false;
	private string errorMessage = string.Empty;
	private string errorMessageHeader = "Object Motion Studio Recorder Error:";
	private bool hintStatus = false;
	private string hintMessage = string.Empty;
	private int ghostCount = 0; // controls how many of the playback ghosts appear in the playback scene - ranges from zero to ghostSliderMax
	private int savedGhostCount = 0;
	private int ghostDisplayInterval = 2; // displays one ghost for every X frames based on the ghostDisplayIntervalSlider setting - ranges from 1 to ghostSliderMax
	private float ghostDisplayIntervalSlider; // ranges from 1 to ghostSliderMax
	private float ghostSliderMax = 20f;
	private bool userHideDisplay = false; // user-selected display panel visibility toggle
    private float keyPressTime = 0;
    private float doubleTapTime = 0.5f;
	private float startTime;
	private string displayTotalTime = string.Empty;
	private int playbackSpeed = 0; // ranges from -5 to +5: 0 = normal playback speed, + increases playback speed, - decreases playback speed
	private float speedSliderStart = -5f;
	private float speedSliderEnd = 5f;
	private float playbackSpeedPosition;
	private float prevPlaybackSpeedPosition;
	private int playbackSpeedCounter = 0; // this variable only used by the negative speed setting for additional frame pauses between data points
	public string playbackScene = string.Empty; // optional playback scene that loads immediately after recording - if empty then no scene load occurs
	public bool pauseAutoNextScene = false; // if set then auto loading playbackScene is paused (use with ResetScene())
	private bool autoPlayMode = false;
	private string autoNextScene = string.Empty;
	public bool loopPlayback = false; // optionally loop the playback - if not set, when the playback ends, control returns to the manual playback panel
	private bool resetToPreviousScene = false; // optionally reload previous scene after playback ends
	private KeyCode hideLeftKey = KeyCode.LeftControl;
	private KeyCode hideRightKey = KeyCode.RightControl;

	public bool displayPosRot = false; // display position and rotation of objectToRecord and the main camera during recording, and when in playback mode the playback object and camera are displayed
	private float displayPosX;
	private float displayPosY;
	private float displayPosZ;
	private float displayRotX;
	private float displayRotY;
	private float displayRotZ;
	public bool hidePanelFromPlayer = false;
	private bool mixerControlledScript = false;

	/* ARRAYS */

	private List<Vector3> dataPosition = new List<Vector3>();
	private List<Quaternion> dataRotation = new List<Quaternion>();
	private List<Quaternion> wheelFLRotation = new List<Quaternion>();
	private List<Quaternion> wheelFRRotation = new List<Quaternion>();
	private List<Quaternion> wheelRLRotation = new List<Quaternion>();
	private List<Quaternion> wheelRRRotation = new List<Quaternion>();
	private List<float> dataTime = new List<float>();
	private List<int> dataKeyframe = new List<int>();

	/* OTHER */

	private static int recKeyframe = 0;
	private string playbackObjectName = string.Empty;
	private string objectToRecordName = string.Empty;

	/* AWAKE */
	
	void Awake()
	{
		prevSmoothFollowCameraDistance = smoothFollowCameraDistance;
		prevSmoothFollowCameraHeight = smoothFollowCameraHeight;
		prevOverheadCameraDistance = overheadCameraDistance;
		ghostDisplayIntervalSlider = ghostDisplayInterval;

		if (firstThirdPersonCamera != null)
		{
			usingFirstPersonCamera = true;
		}

		string mixerScriptName = gameObject.name;

		if (mixerScriptName == "OMS_Child" || mixerScriptName == "OMS_Parent")
		{
			mixerControlledScript = true;
			hidePanelFromPlayer = true;
		}

		if (!mixerControlledScript)
		{
			if (playbackCamera == null)
			{
				errorStatus = true;
				errorMessage = "Please specify the playback camera before starting";
			}
			else
			{
				EnablePlaybackCamera(false);
				
				if (playbackCamera == firstThirdPersonCamera && mixerScriptName != "OMS_Child")
				{
					errorStatus = true;
					errorMessage = "Playback camera has to be different from first/third person camera";
				}
			}
		}

		if (objectToRecord == null)
		{
			errorMessage += "No object specified to record. ";
			errorStatus = true;
		}
		else
		{
			objectToRecordName = objectToRecord.name;

			if (objectToRecord.transform.parent != null && mixerScriptName != "OMS_Child")
			{
				hintStatus = true;
				hintMessage = "You can record the movement of this object, but parented objects will not animate correctly. If you want to animate this object, make it its own object.";
			}
		}

		if (playbackObjectWFL == null)
		{
			playbackObjectWFL = wheelFLToRecord;
		}
		if (playbackObjectWFR == null)
		{
			playbackObjectWFR = wheelFRToRecord;
		}
		if (playbackObjectWRL == null)
		{
			playbackObjectWRL = wheelRLToRecord;
		}
		if (playbackObjectWRR == null)
		{
			playbackObjectWRR = wheelRRToRecord;
		}

		if (playbackObject == null)
		{
			errorMessage += "No object specified for playback. ";
			errorStatus = true;
		}
		else
		{
			playbackObjectName = playbackObject.name;

			if (!mixerControlledScript)
			{
				playbackObject.transform.parent = null;
			}
		}

		if (playbackScene != null && playbackScene.Length > 0 && !Application.CanStreamedLevelBeLoaded(playbackScene))
		{
			errorStatus = true;
			errorMessage += "PlaybackScene specified in inspector doesn't exist: " + playbackScene;
		}

		// show the optional panels if there is no setup error
		if (!errorStatus)
		{
			HidePanels(false);
        }
    }
	
	/* START */
	
	void Start()
	{
		if (recordOnStart)
		{
			recordMode = true;
		}
	}
	
	/* UPDATE */
	
	void Update()
	{
		if (recordMode)
		{
			if (objectToRecord != null)
			{
				recPosition = objectToRecord.transform.position;
				recRotation = objectToRecord.transform.rotation;
				// Wheels are sampled in local space so their turn is stored relative to the body; a
				// wheel that is not assigned is stored at rest.
				recWFLRotation = wheelFLToRecord != null ? wheelFLToRecord.transform.localRotation : Quaternion.identity;
				recWFRRotation = wheelFRToRecord != null ? wheelFRToRecord.transform.localRotation : Quaternion.identity;
				recWRLRotation = wheelRLToRecord != null ? wheelRLToRecord.transform.localRotation : Quaternion.identity;
				recWRRRotation = wheelRRToRecord != null ? wheelRRToRecord.transform.localRotation : Quaternion.identity;

				// timeKeeper restarts at zero in StartRecording, so dataTime holds seconds since
				// the recording began; a 60 fps run gives roughly 0.0167, 0.0333 and so on.
				timeKeeper += Time.deltaTime;
				
				// All eight lists are appended together so one index addresses the same frame in
				// each; anything that appends to only some of them breaks that alignment.
				dataPosition.Add(recPosition);
				dataRotation.Add(recRotation);
				wheelFLRotation.Add(recWFLRotation);
				wheelFRRotation.Add(recWFRRotation);
				wheelRLRotation.Add(recWRLRotation);
				wheelRRRotation.Add(recWRRRotation);
				dataTime.Add(timeKeeper);
				// Every sample gets the shared static recKeyframe, which nothing in this class
				// ever changes, so recorded keyframes start equal and are edited later through
				// SetDataKeyframe.
				dataKeyframe.Add(recKeyframe);

				// dataCount mirrors the list length and is the bound used by every public accessor
				// and by the playback loop.
				dataCount += 1;

				// optional display of data from recorded object
				if (displayPosRot)
				{
					GetObjectTransform(objectToRecord.transform);
				}
			}
			else
			{
				ReacquireObjectToRecord();
			}
		}
		else if (playbackMode)
		{
			if (playbackObject == null)
			{
				ReacquirePlaybackObject();
			}
			else if (playbackIndex < dataCount - 1)
			{
				// pause once for negative playback speeds before taking a step
				if (playbackSpeed < 0 && playbackSpeedCounter < 0)
				{
					playbackSpeedCounter += 1;
					// stay on this indexed data point
				}
				else
				{
					if (playbackSpeed < 0)
					{
						// Reloads the hold counter only when a step is about to be taken, so the
						// hold repeats before every data point.
						playbackSpeedCounter = playbackSpeed;
					}

					// take step forward or backward to new indexed data point
					if (playbackSpeed <= 0)
					{
						playbackIndex += 1;
					}
					else
					{
						// At speed +3 the index jumps by three per frame, for example 0, 3, 6, so
						// playback covers the data three times faster.
						playbackIndex += playbackSpeed;

						// just in case it's move than one previous (skipping over the last one)
						if (playbackIndex >= dataCount)
						{
							// Clamps to the last data point so the list lookups below stay in
							// range and the end-of-playback branch runs on the next frame.
							playbackIndex = dataCount - 1;
						}
					}

					// set the recording object to the new position and rotation of the next indexed data point
					playbackObject.transform.position = dataPosition[playbackIndex];
					playbackObject.transform.rotation = dataRotation[playbackIndex];

					// animate the wheels that are assigned
					if (playbackObjectWFL != null)
					{
						playbackObjectWFL.transform.localRotation = wheelFLRotation[playbackIndex];
					}
					if (playbackObjectWFR != null)
					{
						playbackObjectWFR.transform.localRotation = wheelFRRotation[playbackIndex];
					}
					if (playbackObjectWRL != null)
					{
						playbackObjectWRL.transform.localRotation = wheelRLRotation[playbackIndex];
					}
					if (playbackObjectWRR != null)
					{
						playbackObjectWRR.transform.localRotation = wheelRRRotation[playbackIndex];
					}

					// update the playback slider
					sliderPosition = playbackIndex;

					// optional display of data from recorded object
					if (displayPosRot)
					{
						GetObjectTransform(playbackObject.transform);
					}

					// turn on and off the ghost instances
					CheckGhosts();

					// optional top down overhead camera positioning
					if (cameraPosition == 1)
					{
						UpdateOverheadCameraView();
					}
				}
			}
			else
			{
				// Reached once playbackIndex is at dataCount - 1, meaning the last data point has
				// already been shown.
				if (loopPlayback)
				{
					// reset the index to zero and continue the loop
					playbackIndex = 0;
					// Ghosts are moved to the first frame so they do not stay where the previous
					// lap left them.
					ResetGhostPositions();
				}
				else
				{
					// else we are at the end so stop the playback and process other actions needed
					playbackMode = false;
					// Sends the final index to the animation tool and lets it swap again, matching
					// what PausePlayback does.
					SetAnimationToolIndex();
					DisableAnimationToolSwapping(false);

					// The next scene loads only for an AutoPlay run that does not loop, and
					// pauseAutoNextScene can hold it back.
					if (!pauseAutoNextScene && autoNextScene != null && autoNextScene.Length > 0)
					{
						Application.LoadLevel(autoNextScene);
					}
				}
			}
		}
		else
		{
			// in idle mode - update references to these objects in case you want to change them after a scene load
			if (objectToRecord == null)
			{
				ReacquireObjectToRecord();
			}
			if (playbackObject == null)
			{
				ReacquirePlaybackObject();
			}
		}

		// enable or disable the UI panels when you press the designated keys twice inside the doubleTapTime window
		if (Input.GetKeyUp(hideLeftKey) || Input.GetKeyUp(hideRightKey))
		{
			// The display toggles only when this key release comes more than doubleTapTime after
			// the previous one; keyPressTime is updated on every release, so fast repeated taps do
			// not toggle again.
			if (Time.time - keyPressTime > doubleTapTime)
			{
				if (userHideDisplay)
				{
					userHideDisplay = false;

				}
				else
				{
					userHideDisplay = true;
				}
			}
			keyPressTime = Time.time;
		}
	}

	private void ReacquireObjectToRecord()
	{
		// Finds the object by the name saved in Awake, so a scene containing a different object
		// with the same name will be picked up instead.
		objectToRecord = GameObject.Find(objectToRecordName);

		if (objectToRecord != null && usingFirstPersonCamera && firstThirdPersonCamera == null)
		{
			// Runs only when a first/third person camera was set at startup and has since been
			// lost; the camera is then searched for under the found object.
			Camera camera = (Camera)objectToRecord.GetComponentInChildren(typeof(Camera));
			if (camera != null)
			{
				firstThirdPersonCamera = camera.gameObject;
			}
		}
	}

	private void ReacquirePlaybackObject()
	{
		playbackObject = GameObject.Find(playbackObjectName);

		if (playbackObject != null && playbackCamera == null)
		{
			// When playbackCamera is unset, the first camera under the playback object is used for
			// playback.
			Camera camera = (Camera)playbackObject.GetComponentInChildren(typeof(Camera));
			if (camera != null)
			{
				playbackCamera = camera.gameObject;
			}
		}
	}
	
	/* BUTTON DISPLAY */
	
	void OnGUI()
	{
		if (optionalGUISkin != null)
		{
			GUI.skin = optionalGUISkin;
		}

		// there is an error in setup so display it for the user
		if (errorStatus)
		{
			if (errorMessage.Length > 0)
			{
				// Every button and panel is positioned relative to the screen centre or edges, so
				// the layout follows the current screen size each frame.
				GUI.Box(new Rect(Screen.width / 2 - 158, Screen.height / 2 - 34, 300, 108), string.Empty);
				GUI.Label(new Rect(Screen.width / 2 - 154, Screen.height / 2 - 30, 292, 100), errorMessageHeader + "\n" + errorMessage);

				if (GUI.Button(new Rect(Screen.width / 2 + 18, Screen.height / 2 + 46, 120, 24), "OK"))
				{
					// Both the OK button and any left click only change the message text;
					// errorStatus stays set, so the panels stay hidden until the scene is
					// restarted.
					errorMessage = "Manual restart required";
				}

				if (Input.GetMouseButtonDown(0))
				{
					errorMessage = "Manual restart required";
				}
			}

			// Hides the helper panels on every error frame, and returning here stops the recorder
			// controls from being drawn.
			HidePanels(true);
            return;
        }
		else if (hintStatus)
		{
			GUI.Box(new Rect(Screen.width / 2 - 158, Screen.height / 2 - 34, 300, 94), string.Empty);
			GUI.Label(new Rect(Screen.width / 2 - 154, Screen.height / 2 - 30, 292, 72), hintMessage);

			if (GUI.Button(new Rect(Screen.width / 2 + 16, Screen.height / 2 + 32, 120, 24), "OK"))
			{
				hintStatus = false;
				hintMessage = string.Empty;
			}

			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{
				hintStatus = false;
				hintMessage = string.Empty;
			}
		}

		// if controlled by mixer
		if (mixerControlledScript)
		{
			// A mixer-controlled recorder shows no panel, so F12 walks through its states: record,
			// stop, then play and pause in turn.
			if (Input.GetKeyDown(KeyCode.F12))
			{
                // The shared keyPressTime and the doubleTapTime window stop one key press from
                // firing twice, for example both on this path and on the key-release toggle in
                // Update.
                if (Time.time - keyPressTime > doubleTapTime)
                {
                    if (!recordMode && !playMode)
                    {
                        StartRecording();
                    }
                    else if (recordMode)
                    {
                        StopRecording();
                    }
                    else if (playMode)
                    {
                        if (!playbackMode)
                        {
                            StartPlayback();
                        }
                        else
                        {
                            PausePlayback();
                        }
                    }
                }
                keyPressTime = Time.time;
			}
			
			return;
		}
		else
		{
			if (hidePanelFromPlayer)
			{
				return;
			}

			if (userHideDisplay)
			{
				return;
			}
		}

		// display object transform - optional
		if (displayPosRot)
		{
			// Anchors the readout box to the right edge: on a 1920 pixel wide screen it starts at
			// x = 1920 - 112 = 1808.
			displayPosRotPosX = Screen.width - displayPosRotEdge;
			float posx = displayPosRotPosX + 6;
			float posy = displayPosRotPosY + 4;

			GUI.Box(new Rect(displayPosRotPosX, displayPosRotPosY, 102, 152), string.Empty);
			
			GUI.Label(new Rect(posx, posy, 90, 24), "PosX");
			GUI.Label(new Rect(posx, posy + 24, 90, 24), "PosY");
			GUI.Label(new Rect(posx, posy + 48, 90, 24), "PosZ");
			GUI.Label(new Rect(posx, posy + 76, 90, 24), "RotX");
			GUI.Label(new Rect(posx, posy + 100, 90, 24), "RotY");
			GUI.Label(new Rect(posx, posy + 124, 90, 24), "RotZ");
			
			posx += 18;
			
			// The label alignment is part of the shared skin, so it must be put back to UpperLeft
			// after the right-aligned values, or every later label would inherit it.
			GUI.skin.label.alignment = TextAnchor.UpperRight;

			GUI.Label(new Rect(posx, posy, 70, 24), displayPosX.ToString(displayPosRotFormat));
			GUI.Label(new Rect(posx, posy + 24, 70, 24), displayPosY.ToString(displayPosRotFormat));
			GUI.Label(new Rect(posx, posy + 48, 70, 24), displayPosZ.ToString(displayPosRotFormat));
			GUI.Label(new Rect(posx, posy + 76, 70, 24), displayRotX.ToString(displayPosRotFormat));
			GUI.Label(new Rect(posx, posy + 100, 70, 24), displayRotY.ToString(displayPosRotFormat));
			GUI.Label(new Rect(posx, posy + 124, 70, 24), displayRotZ.ToString(displayPosRotFormat));
			
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}

		// early exit for autoPlayPanel mode since I don't want any of the other elements to appear
		if (autoPlayMode)
		{
			return;
		}

		// set the center of display
		buttonPosX = Screen.width / 2 - defaultButtonSize / 2;

		// Keeps the centre buttons to the left of the ghost and speed panels: on a 1280 pixel wide
		// screen the limit is 1280 - 590 = 690, while the centre is 590.
		if (buttonPosX > Screen.width - 425 - 165)
		{
			buttonPosX = Screen.width - 425 - 165;
		}

		buttonPosY = Screen.height - 30;

		// if not record mode then show the button
		if (!recordMode && !playMode)
		{
            // F12 is read here as well as through the button; the keyPressTime window lets one
            // press act only once.
            if (GUI.Button(new Rect(buttonPosX - 6, buttonPosY, defaultButtonSize + 12, 20), "Start Rec (F12)") || Input.GetKeyDown(KeyCode.F12))
            {
                if (Time.time - keyPressTime > doubleTapTime)
                {
                    StartRecording();
                }
                keyPressTime = Time.time;
            }

			// optional display of data from recorded object
			if (displayPosRot && objectToRecord != null)
			{
				GetObjectTransform(objectToRecord.transform);
			}
		}
		// else show this record display and stop button
		else if (recordMode)
		{
            if (GUI.Button(new Rect(buttonPosX - 6, buttonPosY, defaultButtonSize + 12, 20), "Stop Rec (F12)") || Input.GetKeyDown(KeyCode.F12))
            {
                if (Time.time - keyPressTime > doubleTapTime)
                {
                    StopRecording();
                }
                keyPressTime = Time.time;
            }

			// display the clock time since the start of the recording and the number of data points recorded
			GUI.Box(new Rect(buttonPosX - 50, buttonPosY - 66, 200, 24), string.Empty);
			// TimeToString subtracts startTime, so this shows time since StartRecording.
			GUI.Label(new Rect(buttonPosX - 46, buttonPosY - 64, 60, 24), TimeToString(Time.time));
			GUI.Label(new Rect(buttonPosX + 15, buttonPosY - 64, 200, 24), "RECORDING");
			GUI.skin.label.alignment = TextAnchor.UpperRight;
			// Shows dataCount - 1, the index of the newest sample, not the number of samples.
			GUI.Label(new Rect(buttonPosX - 10, buttonPosY - 64, 154, 24), (dataCount - 1).ToString());
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}
		// else show the playback panel
		else if (playMode)
		{
			// The readout uses the slider value from the last frame, cast down to a whole index.
			sliderIndex = (int)sliderPosition;

			// display the clock time for the playback in the box above the player control
			GUI.Box(new Rect(buttonPosX - 50, buttonPosY - 62 - 4, 200, 24), string.Empty);

			// Guards the lookup because dataTime can be empty or cut short while data is being
			// reloaded.
			if (playbackIndex > -1 && playbackIndex < dataTime.Count)
			{
				GUI.Label(new Rect(buttonPosX - 46, buttonPosY - 64, 60, 24), TimeToString(dataTime[playbackIndex]));
			}
			GUI.skin.label.alignment = TextAnchor.UpperRight;
			GUI.Label(new Rect(buttonPosX - 10, buttonPosY - 64, 154, 24), sliderIndex.ToString() + "/" + (dataCount - 1).ToString());
			GUI.skin.label.alignment = TextAnchor.UpperLeft;

			// position slider
			sliderPosition = GUI.HorizontalSlider(new Rect(10, buttonPosY - 26, Screen.width - 20, 10), sliderPosition, 0, (dataCount - 1) * 1.0f);

			// create or delete ghost instances
			if (playbackGhost == null)
			{
				GUI.enabled = false;
			}
			else
			{
				GUI.enabled = true;
			}

			if (GUI.Button(new Rect(Screen.width - defaultButtonSize - 120, buttonPosY, defaultButtonSize, 20), "+ Ghost(" + ghostCount + ")"))
			{
				CreateGhost();
			}
			else if (GUI.Button(new Rect(Screen.width - defaultButtonSize - 120 - 21, buttonPosY, 20, 20), "-"))
			{
				RemoveGhost();
			}

			GUI.enabled = true;

			if (ghostCount > 0)
			{
				GUI.Box(new Rect(Screen.width - 416, buttonPosY - 82, 164, 40), string.Empty);
				GUI.Label(new Rect(Screen.width - 410, buttonPosY - 80, 150, 20), "Ghost Frame Interval: " + ghostDisplayInterval);
				ghostDisplayIntervalSlider = GUI.HorizontalSlider(new Rect(Screen.width - 410, buttonPosY - 60, 150, 10), ghostDisplayIntervalSlider, 1.0f, ghostSliderMax);
				// Casting the float slider truncates it, so the interval runs from 1 up to
				// ghostSliderMax and reaches the maximum only when the slider is all the way
				// right.
				ghostDisplayInterval = (int)ghostDisplayIntervalSlider;
				CheckGhosts();
			}

			// control playback speed
			GUI.Box(new Rect(Screen.width - 240, buttonPosY - 82, 160, 40), string.Empty);
			
			if (playbackSpeed == 0)
			{
				GUI.Label(new Rect(Screen.width - 234, buttonPosY - 80, 150, 20), "Playback Speed: Normal");
			}
			else
			{
				GUI.Label(new Rect(Screen.width - 234, buttonPosY - 80, 150, 20), "Playback Speed: " + (int)playbackSpeedPosition);
			}
			
			playbackSpeedPosition = GUI.HorizontalSlider(new Rect(Screen.width - 236, buttonPosY - 60, 150, 10), playbackSpeedPosition, speedSliderStart, speedSliderEnd);
			
			// playbackSpeed changes only when the slider moves, so a speed set through
			// MixerSetPlaybackSpeed stays until the user drags the slider.
			if (playbackSpeedPosition != prevPlaybackSpeedPosition)
			{
				prevPlaybackSpeedPosition = playbackSpeedPosition;
				// Truncation toward zero gives a band around 0 twice as wide as the others: a
				// slider value of -0.9 to 0.9 gives normal speed.
				playbackSpeed = (int)playbackSpeedPosition;
			}

			GUI.Box(new Rect(Screen.width - 74, buttonPosY - 82, 64, 40), "Time\n" + displayTotalTime);

			// toggle camera/node view - three different views:
			// 0 - AttachedToObject: camera is attached to the object being animated in the scene
			// 1 - TopDown: a view down at the object from 28 units above - this view will follow the object sideways during playback
			// 2 - ThirdPerson: SmoothFollow script attached to the camera to follow the object in the given direction - different than the other views which copy the orientation of the parent object
			if (GUI.Button(new Rect(Screen.width - defaultButtonSize - 10, buttonPosY, defaultButtonSize, 20), "Camera Select"))
			{
				if (cameraPosition == 0)
				{
					// position camera above object and orient downwards
					cameraPosition = 1;
					// Unparents the camera so it can be placed in world space above the object;
					// CameraPositionZero puts the parent back.
					playbackCamera.transform.parent = null;
					playbackCamera.transform.rotation = new Quaternion(90, 0, 0, 0);
					UpdateOverheadCameraView();
				}
				else if (cameraPosition == 1)
				{
					// turn on the SmoothFollow script attached to the camera
					cameraPosition = 2;
					OMS_SmoothFollow smoothFollow = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));
					
					if (smoothFollow != null)
					{
						smoothFollow.TurnOn();
						
						// Without a target only a message is shown, and the distance and height
						// sliders are not drawn.
						if (!smoothFollow.CheckCameraTarget())
						{
							smoothFollowNoTarget = true;
						}
						else
						{
							SetSmoothFollowCameraDistance();
							SetSmoothFollowCameraHeight();
						}
					}
					else
					{
						smoothFollowDisabled = true;
					}
				}
				else if (cameraPosition == 2)
				{
					// return camera to start of playback position and orientation
					cameraPosition = 0;
					// Cycling back to view 0 restores the position and parent saved when playback
					// started, and turns SmoothFollow off.
					CameraPositionZero();
				}
			}

			// super simple finite state machine for a camera menu
			if (cameraPosition == 1)
			{
				GUI.Box(new Rect(Screen.width - 240, buttonPosY - 134, 230, 40), string.Empty);
				GUI.Label(new Rect(Screen.width - 215, buttonPosY - 132, 215, 20), "Overhead Camera Distance: " + ((int)overheadCameraDistance));
				overheadCameraDistance = GUI.HorizontalSlider(new Rect(Screen.width - 200, buttonPosY - 114, 150, 10), overheadCameraDistance, 1.0f, overheadSliderMaxDistance);
				
				// The camera is moved only when the distance changes, so drawing the slider each
				// frame does not move it.
				if (overheadCameraDistance != prevOverheadCameraDistance)
				{
					prevOverheadCameraDistance = overheadCameraDistance;
					UpdateOverheadCameraView();
				}
			}
			else if (cameraPosition == 2)
			{
				if (smoothFollowDisabled)
				{
					GUI.Label(new Rect(Screen.width / 2 - 150, Screen.height / 2, 300, 30), "SmoothFollow script not attached to camera");
				}
				else
				{
					if (smoothFollowNoTarget)
					{
						GUI.Label(new Rect(Screen.width / 2 - 175, Screen.height / 2, 350, 30), "Camera target not specified in SmoothFollow Script");
					}
					else
					{
						GUI.Box(new Rect(Screen.width - 240, buttonPosY - 174, 230, 80), string.Empty);
						GUI.Label(new Rect(Screen.width - 234, buttonPosY - 172, 230, 20), "Smooth Follow Camera Distance: " + ((int)smoothFollowCameraDistance));
						smoothFollowCameraDistance = GUI.HorizontalSlider(new Rect(Screen.width - 204, buttonPosY - 152, 150, 10), smoothFollowCameraDistance, 1.0f, sfSliderMaxDistance);
						
						if (smoothFollowCameraDistance != prevSmoothFollowCameraDistance)
						{
							prevSmoothFollowCameraDistance = smoothFollowCameraDistance;
							SetSmoothFollowCameraDistance();
						}
						
						GUI.Label(new Rect(Screen.width - 229, buttonPosY - 134, 230, 22), "Smooth Follow Camera Height: " + ((int)smoothFollowCameraHeight));
						smoothFollowCameraHeight = GUI.HorizontalSlider(new Rect(Screen.width - 204, buttonPosY - 114, 150, 10), smoothFollowCameraHeight, 1.0f, sfSliderMaxHeight);
						
						if (smoothFollowCameraHeight != prevSmoothFollowCameraHeight)
						{
							prevSmoothFollowCameraHeight = smoothFollowCameraHeight;
							SetSmoothFollowCameraHeight();
						}
					}
				}
			}

			// if playback mode is on then don't show the exit, step back, playback, or step forward buttons
			if (!playbackMode)
			{
				if (GUI.Button(new Rect(10, buttonPosY, defaultButtonSize + 25, 20), "< Exit Play Mode"))
				{
					ResetScenePreCheck();
				}

				if (GUI.Button(new Rect(buttonPosX, buttonPosY, defaultButtonSize, 20), "Playback"))
				{
					StartPlayback();
				}
				else if (GUI.Button(new Rect(buttonPosX - 21, buttonPosY, 20, 20), "-"))
				{
					// Steps the slider by one inside 0 to dataCount - 1; the change is applied
					// through the sliderPosition check below.
					if (sliderPosition > 0)
					{
						sliderPosition -= 1;
					}
				}
				else if (GUI.Button(new Rect(buttonPosX + defaultButtonSize + 1, buttonPosY, 20, 20), "+"))
				{
					if (sliderPosition < dataCount - 1)
					{
						sliderPosition += 1;
					}
				}

				// if playbackCursor changes and there is no object being played back then there is nothing to do but wait for a load scene call.
				if (sliderPosition != prevSliderPosition)
				{
					// Truncation means a slider value of 0.1 becomes index 0; InitializePlayback
					// uses this to force the first update.
					playbackIndex = (int)sliderPosition;
					prevSliderPosition = sliderPosition;
					
					if (playbackObject != null)
					{
						// set the playback object to the new position and rotation of the next indexed data point
						playbackObject.transform.position = dataPosition[playbackIndex];
						playbackObject.transform.rotation = dataRotation[playbackIndex];
						
						// optional display transform data
						if (displayPosRot)
						{
							GetObjectTransform(playbackObject.transform);
						}
					}
					
					CheckGhosts();
					
					// optional top down overhead camera positioning
					if (cameraPosition == 1)
					{
						UpdateOverheadCameraView();
					}
					
					SetAnimationToolIndex();
					SetNodeViewIndex();
				}
			}
			else
			{
				if (GUI.Button(new Rect(buttonPosX, buttonPosY, defaultButtonSize + 10, 20), "Pause playback"))
				{
					PausePlayback();
				}
			}
		}

		// if there is unsaved data then alert the user to that fact before continuing
		if (alertToSave)
		{
			GUI.Box(new Rect(Screen.width / 2 - 150, 150, 302, 56), string.Empty);
			GUI.Label(new Rect(Screen.width / 2 - 146, 150 + 4, 318, 24), "You have unsaved data. Continue without saving?");
			
			// "No" only closes the alert; the recording and play mode stay as they are.
			if (GUI.Button(new Rect(Screen.width / 2 + 46, 150 + 28, 100, 24), "No"))
			{
				alertToSave = false;
			}
			
			// "Yes" drops all unsaved data through ResetScene.
			if (GUI.Button(new Rect(Screen.width / 2 - 58, 150 + 28, 100, 24), "Yes"))
			{
				ResetScene();
			}
		}
	}
	
	/* RECORDER - START, STOP, PLAYBACK */
	
	public void StartRecording()
	{
		// get the game time at which the recording began so when converting to a readable time we can subtract this start value
		startTime = Time.time;
		
		// do the record!
		recordMode = true;
		// dataTime values are measured from zero for each recording, but the lists are not cleared
		// here, so a second recording without ResetScene is appended after the first.
		timeKeeper = 0;

		HidePanels(true);
	}
	
	public void StopRecording()
	{
		// With no samples there is nothing to play back, so stopping does nothing and record mode
		// stays on.
		if (dataCount > 0)
		{
			InitializePlayback();
			
			// if scene exists then load it, but will the user want to save first?
			if (playbackScene != null && playbackScene.Length > 0)
			{
				// Saves before leaving the scene so the data can be found by filename in the next
				// scene.
				string filename = AutoSave();

				// A GetComponent miss leaves an empty string, not null, so the cookie is still
				// created, holding empty text.
				if (filename != null)
				{
					// if can't find game object then create a persist game object using DontDestroyOnLoad so you can save a cookie even though you've loaded a new scene
					CreatePlaybackSceneCookie(filename);
				}

				// LoadLevel takes effect at the end of the frame, so the save-state calls below
				// still run in this scene.
				Application.LoadLevel(playbackScene);
			}
			
			if (autoSave)
			{
				AutoSave();
			}
			else
			{
				// enable the save button so the user can invoke the save panel manually.
				MarkFileAsUnsaved();
			}
			
			// need to reset this array since recording data is no longer available
			KeyframeDataAvailable(false);
		}
	}
	
	public void StartPlayback()
	{
		// if we're at the end of the recording then reset to the first data point
		if (playbackIndex == dataCount - 1)
		{
			sliderPosition = 0;
			ResetGhostPositions();
		}
		
		// Playback picks up wherever the slider sits, which allows starting mid-recording.
		playbackIndex = (int)sliderPosition;
		playbackMode = true;
		DisableAnimationToolSwapping(true);
	}
	
	public void PausePlayback()
	{
		playbackMode = false;
		SetAnimationToolIndex();
		DisableAnimationToolSwapping(false);
	}

	private void CreatePlaybackSceneCookie(string filename)
	{
		GameObject cookie = new GameObject();
		cookie.name = "OMSPlaybackCookie";
		cookie.AddComponent(typeof(GUIText));
		// The filename is carried across the scene load in the GUIText of this persistent object;
		// the name OMSPlaybackCookie is how it is found.
		cookie.guiText.text = filename;
		DontDestroyOnLoad(cookie);
	}
	
	private void EnableMainCamera(bool enable)
	{
		if (firstThirdPersonCamera == null && mixerControlledScript)
		{
			return;
		}
	}
	
	private void EnablePlaybackCamera(bool enable)
	{
		if (playbackCamera == null && mixerControlledScript)
		{
			return;
		}
	}
	
	/* OPTIONAL OBJECT TRANSFORM DISPLAY */
	
	private void GetObjectTransform(Transform t)
	{
		displayPosX = t.position.x;
		displayPosY = t.position.y;
		displayPosZ = t.position.z;
		displayRotX = t.eulerAngles.x;
		displayRotY = t.eulerAngles.y;
		displayRotZ = t.eulerAngles.z;
	}
	
	/* INIT PLAYBACK */
	
	private void InitializePlayback()
	{
		recordMode = false;
		playMode = true;
		playbackMode = false;
		
		if (playbackObject == null)
		{
			ReacquirePlaybackObject();
		}
		if (playbackObject == null)
		{
			errorStatus = true;
			errorMessage = "Unable to reaquire playbackObject for playback";
			return;
		}
		else
		{
			// Puts the playback object on the first frame; this needs at least one data point,
			// which StopRecording checks and SwitchToPlayMode expects.
			playbackObject.transform.position = dataPosition[0];
			playbackObject.transform.rotation = dataRotation[0];
		}
		
		// take camera system control so we can see the playback
		EnableMainCamera(false);
		EnablePlaybackCamera(true);
		SaveCameraPosition();
		
		playbackIndex = 0;
		
		// set the slider to the very start of the playback
		sliderPosition = 0.1f;
		prevSliderPosition = 0.1f; // so that the playback index is updated with the first data point
		
		// initialize the startTime for proper time indexing during playback
		if (dataCount > 0)
		{
			// TimeToString subtracts startTime, so playback times read from the first sample; a
			// run whose dataTime goes 0.02 to 12.52 shows a total of 00:12:05.
			startTime = dataTime[0];
			displayTotalTime = TimeToString(dataTime[dataTime.Count - 1]);
		}
		else
		{
			startTime = 0;
			displayTotalTime = string.Empty;
		}
		
		// show the optional panels
		HidePanels(false);
		
		// send data to the nodes and animation controller
		InitializeAnimationData();
		SetNodeViewIndex();
		ResetNodes();
	}
	
	/* RESET SCENE */
	
	private void ResetScenePreCheck()
	{
		// Either helper reporting unsaved data raises the confirm box; a missing or disabled
		// helper counts as saved.
		if (!FileDataSaved() || !AnimationDataSaved())
		{
			alertToSave = true;
		}	
		else
		{
			ResetScene();
		}
	}
	
	public void ResetScene()
	{
		if (resetToPreviousScene)
		{
			// LoadLevel happens at the end of the frame, so the reset below still runs on this
			// object before the scene changes.
			Application.LoadLevel(Application.loadedLevel - 1);
		}
		
		playMode = false;
		playbackMode = false;
		recordMode = false;
		alertToSave = false;
		dataCount = 0;
		
		dataPosition.Clear();
		dataRotation.Clear();
		wheelFLRotation.Clear();
		wheelFRRotation.Clear();
		wheelRLRotation.Clear();
		wheelRRRotation.Clear();
		dataTime.Clear();
		dataKeyframe.Clear();
		
		// RemoveGhosts sets ghostCount to zero, so this loop runs once.
		while (ghostCount > 0)
		{
			RemoveGhosts();
		}
		savedGhostCount = 0;
		
		// reset cameras and character
		ResetCamera();
		
		// reset save/load panel
		SetFileSaveButtons(false);
		ClearFilename();
		
		// reset animation tool
		InitializeAnimationData();
		SetNodeViewIndex();
		ResetNodes();
		
		// reset keyframe data allowance
		KeyframeDataAvailable(false);
		
		HideRecAnimatorPanel(true);
	}
	
	/* TIME */
	
	private string TimeToString(float timeValue)
	{
		int minutes, seconds;
		float tenths;
		
		// Example: 125.37 seconds gives 2 minutes, 5 seconds and 3 tenths, shown as 02:05:03.
		float fTimeValue = timeValue - startTime;
		
		minutes = (int)(fTimeValue / 60);
		seconds = (int)(fTimeValue % 60);
		// Tenths is a float holding a whole number, so the 00 format shows it as two digits.
		tenths = (int)(fTimeValue * 10 % 10);
		
		return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, tenths);
	}
	
	/* CAMERA */
	
	private void UpdateOverheadCameraView()
	{
		// Sits directly above the current data point at overheadCameraDistance units, facing
		// straight down, so the view follows sideways without turning.
		playbackCamera.transform.position = new Vector3(dataPosition[playbackIndex].x, dataPosition[playbackIndex].y + overheadCameraDistance, dataPosition[playbackIndex].z);
		playbackCamera.transform.localEulerAngles = new Vector3(90, 0, 0);
	}
	
	private void ResetCamera()
	{
		CameraPositionZero();
		EnablePlaybackCamera(false);
		EnableMainCamera(true);
	}
	
	private void CameraPositionZero()
	{
		if (playbackCamera == null && mixerControlledScript)
		{ 
			return;
		}
		
		// Restores the parent first so the saved local values below are applied in the right
		// space.
		playbackCamera.transform.parent = savedParent;
		
		if (savedParent == null)
		{
			playbackCamera.transform.position = savedCameraPosition;
			playbackCamera.transform.rotation = savedCameraRotation;
		}
		else
		{
			playbackCamera.transform.localPosition = savedCameraPosition;
			playbackCamera.transform.localRotation = savedCameraRotation;
		}
		
		OMS_SmoothFollow smoothFollow = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));
		
		if (smoothFollow != null)
		{
			smoothFollow.TurnOff();
		}
		
		cameraPosition = 0;
		smoothFollowDisabled = false;
		smoothFollowNoTarget = false;
	}
	
	private void SaveCameraPosition()
	{
		if (playbackCamera == null && mixerControlledScript)
		{ 
			return;
		}
		
		// if parent transform exists then save off the local position and rotation since it won't return properly using the world position and rotation saved off below
		if (playbackCamera.transform.parent )
		{
			savedParent = playbackCamera.transform.parent.gameObject.transform;
		}
		else
		{
			savedParent = null;
		}
		
		if (savedParent == null)
		{
			savedCameraPosition = playbackCamera.transform.position;
			savedCameraRotation = playbackCamera.transform.rotation;
		}
		else
		{
			savedCameraPosition = playbackCamera.transform.localPosition;
			savedCameraRotation = playbackCamera.transform.localRotation;
		}
	}
	
	/* GHOSTS */
	
	private void CreateGhost()
	{
		GameObject ghost = null;

		if (ghostEmpty == null)
		{
			ghostEmpty = new GameObject();
			ghostEmpty.name = "OMS_Ghosts";
		}
		
		// Ghosts clone the playback object unless a separate ghost prefab was given; the + Ghost
		// button is only enabled when playbackGhost is set.
		if (playbackGhost == null)
		{
            // instantiate a ghost object
            ghost = (GameObject)Instantiate(playbackObject, dataPosition[playbackIndex], dataRotation[playbackIndex]);
		}
		else
		{
            // instantiate the user's presumably different version of a ghost object
            ghost = (GameObject)Instantiate(playbackGhost, dataPosition[playbackIndex], dataRotation[playbackIndex]);
		}
		
		ghostCount += 1;
		
		// name this ghost for easy retrieval by name
		ghost.name = "Ghost" + ghostCount.ToString();

        // attach ghost objects to a parent to protect against Find(name) conflicts
        ghost.transform.parent = ghostEmpty.transform;
		
		CheckGhosts();
	}
	
	private void RemoveGhost()
	{
		// Only the highest-numbered ghost is removed, which keeps the names from 1 upward without
		// gaps.
		GameObject ghost = GameObject.Find("Ghost" + ghostCount);
		
		if (ghost != null)
		{
			DestroyObject(ghost);
			ghostCount -= 1;
		}
	}
	
	private void RemoveGhosts()
	{
		// Destroying the parent removes every ghost under it at once.
		Object.Destroy(ghostEmpty);
		ghostEmpty = null;
		ghostCount = 0;
	}
	
	private void CheckGhosts()
	{
		if (ghostCount > 0 && ghostDisplayInterval > 0)
		{
			// Ghost i is placed i * interval frames behind the current index: at index 20 with
			// interval 2 the ghosts sit at 18, 16, 14 and so on.
			int checkIndex = playbackIndex;
			
			for (int i=1; i<ghostCount+1; i++)
			{
				// Ghosts that would fall at or before the first frame are left where they are
				// instead of using a negative index.
				if (checkIndex > ghostDisplayInterval)
				{
					GameObject ghost = GameObject.Find("Ghost" + i);
					
					if (ghost != null)
					{
						checkIndex -= ghostDisplayInterval;
						ghost.transform.position = dataPosition[checkIndex];
						ghost.transform.rotation = dataRotation[checkIndex];
					}
				}
			}
		}
	}

	private void ResetGhostPositions()
	{
		if (ghostCount > 0)
		{
			for (int i=1; i<ghostCount+1; i++)
			{
				GameObject ghost = GameObject.Find("Ghost" + i);
				
				if (ghost != null)
				{
					ghost.transform.position = dataPosition[0];
					ghost.transform.rotation = dataRotation[0];
				}
			}
		}
	}
	
	/* DISK I/O */
	
	private void SetFileSaveButtons(bool canSave)
	{
		OMS_DiskIO diskio = GetComponent<OMS_DiskIO>();
		
		if (diskio != null && diskio.enabled)
		{
			diskio.CanSave(canSave);
		}
	}
	
	private void MarkFileAsUnsaved()
	{
		OMS_DiskIO diskio = GetComponent<OMS_DiskIO>();
		
		if (diskio != null && diskio.enabled)
		{
			diskio.MarkFileAsUnsaved();
		}
	}
	
	private string AutoSave()
	{
		// Without an enabled OMS_DiskIO an empty string is returned.
		string filename = string.Empty;
		OMS_DiskIO diskio = GetComponent<OMS_DiskIO>();
		
		if (diskio != null && diskio.enabled)
		{
			filename = diskio.AutoSave();
		}
		
		return filename;
	}
	
	/* DISPLAY - OPTIONAL */
	
	private void HidePanels(bool hide)
	{
		// A mixer-controlled recorder never shows or hides the helper panels.
		if (mixerControlledScript)
		{
			return;
		}
		
		HideDiskIOPanel(hide);
		HideRecAnimatorPanel(hide);
		HideHTMLPanel(hide);
	}
	
	private void HideDiskIOPanel(bool hide)
	{
		OMS_DiskIO diskio = GetComponent<OMS_DiskIO>();
		
		if (diskio != null && diskio.enabled)
		{
			diskio.HidePanel(hide);
		}
	}
	
	private void HideRecAnimatorPanel(bool hide)
	{
		OMS_RecAnimator recAnimator = GetComponent<OMS_RecAnimator>();
		
		if (recAnimator != null && recAnimator.enabled)
		{
			recAnimator.HidePanel(hide);
		}
	}
	
	private void HideHTMLPanel(bool hide)
	{
		OMS_Website website = GetComponent<OMS_Website>();
		
		if (website != null && website.enabled)
		{
			website.HidePanel(hide);
		}
	}
	
	private void ClearFilename()
	{
		OMS_DiskIO diskio = GetComponent<OMS_DiskIO>();
		
		if (diskio != null && diskio.enabled)
		{
			diskio.ClearFilename();
		}
	}
	
	/* SMOOTH FOLLOW */
	
	private void SetSmoothFollowCameraDistance()
	{
		OMS_SmoothFollow smoothFollow = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));
		
		if (smoothFollow != null)
		{
			smoothFollow.SetFollowDistance(smoothFollowCameraDistance);
		}
	}
	
	private void SetSmoothFollowCameraHeight()
	{
		OMS_SmoothFollow smoothFollow = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));
		
		if (smoothFollow != null)
		{
			smoothFollow.SetFollowHeight(smoothFollowCameraHeight);
		}
	}
	
	/* KEYFRAME FEATURE */
	
	private void KeyframeDataAvailable(bool keyframeDataAvailable)
	{
		OMS_RecAnimator recAnimator = GetComponent<OMS_RecAnimator>();
		
		if (recAnimator != null && recAnimator.enabled)
		{
			recAnimator.KeyframeDataAvailable(keyframeDataAvailable);
		}
	}
	
	/* QUERIES */

	private bool FileDataSaved()
	{
		// A missing or disabled helper counts as saved, so the unsaved-data alert depends only on
		// helpers that are present.
		bool saved = true;
		OMS_DiskIO diskio = GetComponent<OMS_DiskIO>();
		
		if (diskio != null && diskio.enabled)
		{
			saved = diskio.IsDataSaved();
		}
		
		return saved;
	}
	
	private bool AnimationDataSaved()
	{
		bool saved = true;
		OMS_RecAnimator recAnimator = GetComponent<OMS_RecAnimator>();
		
		if (recAnimator != null && recAnimator.enabled)
		{
			saved = recAnimator.IsDataSaved();
		}
		
		return saved;
	}
	
	/* PUBLIC */
	
	public int GetDataCount()
	{
		return dataCount;
	}
	
	public Vector3 GetDataPosition(int index)
	{
		Vector3 position = new Vector3(0, 0, 0);
		
		// Only the upper bound is checked; a negative index reaches the list lookup.
		if (index < dataCount)
		{
			position = dataPosition[index];
		}
		
		return position;
	}
	
	public Quaternion GetDataRotation(int index)
	{
		// Out of range returns the all-zero quaternion, not identity.
		Quaternion rotation = new Quaternion(0, 0, 0, 0);
		
		if (index < dataCount)
		{
			rotation = dataRotation[index];
		}
		
		return rotation;
	}
	
	public float GetDataTime(int index)
	{
		float time = 0.0f;
		
		if (index < dataCount)
		{
			time = dataTime[index];
		}
		
		return time;
	}
	
	public int GetDataKeyframe(int index)
	{
		int keyframe = 0;
		
		if (index < dataCount)
		{
			keyframe = dataKeyframe[index];
		}
		
		return keyframe;
	}
	
	public void SetDataKeyframe(int index, int keyframe)
	{
		if (index < dataCount)
		{
			dataKeyframe[index] = keyframe;
		}
	}
	
	public void ResetKeyframes()
	{
		for (int i=0;i<dataCount;i++)
		{
			dataKeyframe[i] = 0;
		}
	}
	
	public void HidePlaybackObject(bool hide)
	{
	  // hide or show the ghosts
		if (hide)
		{
			if (ghostCount > 0)
			{
				for (int i=1; i<ghostCount+1; i++)
				{
					GameObject ghost = GameObject.Find("Ghost" + i);
					
					if (ghost != null)
					{
						Renderer[] renderers = ghost.GetComponentsInChildren<Renderer>();
						
						if (renderers != null)
						{
							foreach(Renderer r in renderers)
							{
								r.renderer.enabled = false;
							}
						}
					}
				}
			}
		}
		else
		{
			if (ghostCount > 0)
			{
				for (int i=1; i<ghostCount+1; i++)
				{
					GameObject ghost = GameObject.Find("Ghost" + i);
					
					if (ghost != null)
					{
						Renderer[] renderers = ghost.GetComponentsInChildren<Renderer>();
						
						if (renderers != null)
						{
							foreach(Renderer r in renderers)
							{
								r.renderer.enabled = true;
							}
						}
					}
				}
			}
		}
	}

	public void ClearData()
	{
		// Remembers the ghost count so SwitchToPlayMode can rebuild the ghosts after new data is
		// loaded.
		savedGhostCount = ghostCount;
		while (ghostCount > 0)
		{
			RemoveGhosts();
		}
		
		playMode = false;
		recordMode = false;
		playbackMode = false;
		dataCount = 0;
		
		dataPosition.Clear();
		dataRotation.Clear();
		wheelFLRotation.Clear();
		wheelFRRotation.Clear();
		wheelRLRotation.Clear();
		wheelRRRotation.Clear();
		dataTime.Clear();
		dataKeyframe.Clear();
	}
	
	public void FileLoadError()
	{
		ResetScene();
	}
	
	/// <summary>
	/// Appends one loaded sample, its wheels at rest; the caller must add points in time order and
	/// then call SwitchToPlayMode.
	/// </summary>
	public void AddDataPoint(Vector3 position, Quaternion rotation, float time, int keyframe)
	{
		dataPosition.Add(position);
		dataRotation.Add(rotation);
		wheelFLRotation.Add(Quaternion.identity);
		wheelFRRotation.Add(Quaternion.identity);
		wheelRLRotation.Add(Quaternion.identity);
		wheelRRRotation.Add(Quaternion.identity);
		dataTime.Add(time);
		dataKeyframe.Add(keyframe);

		dataCount++;
	}
	
	public void SwitchToPlayMode(bool resetSceneToPreviousScene)
	{
		resetToPreviousScene = resetSceneToPreviousScene;
		InitializePlayback();
		
		// if we came from a recording then restore the ghost counts
		for (int i=0; i<savedGhostCount; i++)
		{
			CreateGhost();
		}
	}
	
	public void AutoPlay(string pNextScene, bool pLoopPlayback)
	{
		autoNextScene = pNextScene;
		loopPlayback = pLoopPlayback;
		
		// Unlike InitializePlayback, this neither moves the object to the first frame nor saves
		// the camera; playback starts next frame at index 1, because Update steps before it
		// applies a frame.
		EnableMainCamera(false);
		EnablePlaybackCamera(true);
		
		playbackIndex = 0;

		// autoPlayMode hides every control except the optional transform readout.
		autoPlayMode = true;
		playMode = true;
		playbackMode = true;
	}

	public int GetPlaybackIndex()
	{
		int index = 0;

		// Returns 0 outside play mode, also while recording.
		if (playMode)
		{
			if (dataCount > 0)
			{
				index = playbackIndex;
			}
		}

		return index;
	}

	public void SetPlaybackPosition(int index)
	{
		// Only moves the slider; the playback object is moved by the slider change check in OnGUI
		// on a later frame.
		if (index < dataCount)
		{
			sliderPosition = index;
		}
	}
	
	// sets the index used for playback into the dataPosition and dataRotation arrays.
	public void MixerSetPlaybackPosition(int index)
	{
		// Moves the object straight away, since a mixer-controlled recorder returns from OnGUI
		// before the slider check.
		if (index < dataCount)
		{
			playbackIndex = index;
			sliderPosition = playbackIndex;
			
			if (playbackObject != null)
			{
				playbackObject.transform.position = dataPosition[playbackIndex];
				playbackObject.transform.rotation = dataRotation[playbackIndex];
			}
		}
	}

	public void MixerSetPlaybackSpeed(int pPlaybackSpeed)
	{
		playbackSpeed = pPlaybackSpeed;
	}
	
	/* ANIMATION TOOL */
	
	private void InitializeAnimationData()
	{
		OMS_RecAnimator recAnimator = GetComponent<OMS_RecAnimator>();
		
		if (recAnimator != null && recAnimator.enabled)
		{
			recAnimator.InitializeAnimationData();
		}
	}
	
	private void SetAnimationToolIndex()
	{
		OMS_RecAnimator recAnimator = GetComponent<OMS_RecAnimator>();
		
		if (recAnimator != null && recAnimator.enabled)
		{
			// Sends the keyframe at the current index, so playbackIndex must be a valid index when
			// this runs.
			recAnimator.SetCurrentIndex(playbackIndex, dataKeyframe[playbackIndex], sliderPosition);
		}
	}
	
	private void DisableAnimationToolSwapping(bool disableSwapping)
	{
		OMS_RecAnimator recAnimator = GetComponent<OMS_RecAnimator>();
		
		if (recAnimator != null && recAnimator.enabled)
		{
			recAnimator.DisableSwapping(disableSwapping);
		}
	}
	
	private void SetNodeViewIndex()
	{
		OMS_NodeView nodes = GetComponent<OMS_NodeView>();
		
		if (nodes != null && nodes.enabled)
		{
			nodes.SetCurrentIndex(playbackIndex);
		}
	}
	
	private void ResetNodes()
	{
		OMS_NodeView nodes = GetComponent<OMS_NodeView>();
		
		if (nodes != null && nodes.enabled)
		{
			nodes.ResetNodes(dataCount);
		}
	}
	
	/* PUBLIC */
	
	public GameObject GetPlaybackObject()
	{
		return playbackObject;
	}
	
	public GameObject GetObjectToRecord()
	{
		return objectToRecord;
	}

	public int GetStatus()
	{
		// Values -1 and -2 are not in the command reference; -2 means playbackIndex is past the
		// last data point.
		int status = -1;

		if (!recordMode && !playMode)
		{
			status = 0;
		}
		else if (recordMode)
		{
			status = 1;
		}
		else if (playbackMode)
		{
			status = 3;
		}
		else if (playMode)
		{
			if (playbackIndex == 0)
			{
				status = 2;
			}
			else if (playbackIndex < dataCount - 1)
			{
				status = 4;
			}
			else if (playbackIndex == dataCount - 1)
			{
				status = 5;
			}
			else
			{
				status = -2;
			}
		}

		return status;
	}
}
