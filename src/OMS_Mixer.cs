using System.Collections.Generic;
using UnityEngine;

public class OMS_Mixer: MonoBehaviour
{
	//This class is the mixer that controls the playback of multiple recordings at once. It
	//applies only when mutiple OMS_Parent objects exist in the scene. If only one OMS_Parent exists,
	//it can function separately and playback independent of this mixer.

    //************************************
    //*********Variable Declaration*******
    //************************************
    public GUISkin optionalGUISkin = null;
    
    private string errorMessageHeader = "Object Motion Studio Mixer Error:";
    private int parentRSCount = 0;
    private int recordingScriptCount = 0;
    private List<OMS_Recorder> parentRS = new List<OMS_Recorder>();
    private List<OMS_Recorder> recordingScript = new List<OMS_Recorder>();
    private List<OMS_DiskIO> recordingIOScript = new List<OMS_DiskIO>();

    public GameObject firstThirdPersonCamera;		//Reference to first/third person camera
    public GameObject playbackCamera;				//Reference to playback camera. Playback camera has to be different from first/third person camera.
    private bool usingFirstPersonCamera = false;	//Flag indicating whether we have first/third person camera.
    private int cameraPosition = -1;				//0 is default camera. Value higher than 0 is the position of the object being tracked.
    private Vector3 savedCameraPosition;			//Saved camera position.
    private Quaternion savedCameraRotation;			//Saved camera rotation.
    private Transform savedParent;					//Saved parent.
    private bool smoothFollowDisabled = false;		//Flag indicate whether camera has OMS_SmoothFollow script attached.
    private bool smoothFollowNoTarget = false;		//Flag indicate whether camera as OMS_SmoothFollow script attached but no target specified.
    private float prevSmoothFollowCameraDistance;	//Used to detect changes in SmoothFollow camera distance
    private float prevSmoothFollowCameraHeight;		//Used to detect changes in SmoothFollow camera height

    private int dataCount = 0;							//Total number of data records in the recording session.
    private List<float> dataTime = new List<float>();		//Time of each record.
    private List<int> dataKeyframe = new List<int>();		//Keyframe indicator. Value of 1 indicates the record is a FK keyframe. 0 if it is not.
    private int defaultButtonSize = 100;				//Default time slider button size in pixels.
    private float timeKeeper;							//Return to simulation time (maximum resolution) from Time.time (limited resolution of Unity).

    public bool recordOnStart = false;	
    private bool recordMode = false;
    private bool playMode = false;
    private bool playbackMode = false;

    public bool autoSave = false;						//Flag indicate whether file is automatically saved when the Record button is release.
    private bool alertToSave = false;					//Alert window will come up if user leaves play mode will no file or animation data being saved.

    private int playbackIndex;							//Index of record data that is currently playing back.
    private float sliderPosition;						//Actual position of the time slider thumb button.
    private float prevSliderPosition;					//Previous position of the time slider thumb button.

    private string errorMessage = string.Empty;			//Error message.
    private bool errorStatus = false;					//When set to "true", we freeze the entire GUI.
    private string hintMessage = string.Empty;			//Hint message.
    private bool hintStatus = false;					//When "true", the hint message is displayed.
    private float keyPressTime = 0.0f;					//Timestamp of when the key is pressed. This is used to detect double tap on hide/unhide key.
    private float doubleTapTime = 0.5f;					//How long does a double tap last. Normal double clicking.
    private KeyCode hideLeftKey = KeyCode.LeftControl; 	//Hot key to toggle panel display
    private KeyCode hideRightKey = KeyCode.RightControl; //Hot key to toggle panel display
    private bool userHideDisplay = false;				//Flag indicates user has hidden the GUI panels.

    private int buttonPosX;								//Calculated button position.
    private int buttonPosY;								//Calculated button position.
    private int sliderIndex;							//Whole-number index of the time slider thumb.
    private string displayTotalTime = string.Empty;		//A formatted time string.

    private float startTime = 0.0f;						//Time when recording begins. All other records measured from this point.
    private int playbackSpeed = 0;						//Playback acceleration/deceleration.

    private float speedSliderStart = -5;				//Playback speed slider -/- value.
    private float speedSliderEnd = 5;					//Playback speed slider +/- value.
    private float playbackSpeedPosition = 0.0f;			//Actual position of the playback speed slider thumb button.
    private float prevPlaybackSpeedPosition = 0.0f;		//Previous position of the playback speed slider thumb button.

    private int playbackSpeedCounter = 0;				//Used to detect if speed is acting like normal playback speed when at deceleration.

    private bool autoPlayMode = false;					//Auto play the recording. Normal mode with user control turn off.
    private string autoNextScene;						//Auto switch to this scene when finish playback.
    public bool pauseAutoNextScene = false;				//Overrides auto next scene.
    public bool loopPlayback = false;					//Loop auto play.

    public bool hidePanelFromPlayer = false;			//Hide GUI display from other GUI.

    private float smoothFollowCameraDistance = 10.0f;	//Current SmoothFollow camera distance.
    private float smoothFollowCameraHeight = 5.0f;		//Current SmoothFollow camera height.
    private float sfSliderMaxDistance = 100.0f;			//Max SmoothFollow camera distance.
    private float sfSliderMaxHeight = 50.0f;			//Max SmoothFollow camera height.
	
	private static int recKeyframe = 0;

    //*******End of variable declaration*****

    //************************************
    //*********Initialization*************
    //************************************
    private void Awake()
    {
        // The first/third person camera is optional. Only a missing playback camera is an error.
        if( firstThirdPersonCamera != null)
        {
            usingFirstPersonCamera = true;
        }

        //If playback camera null, throw error.
        if( playbackCamera == null )
        {
            errorStatus = true;
            errorMessage = "Please specify the playback camera before starting";
        }
        else
        {
			// Called before the equality check so the playback camera starts off even when the
			// setup is then rejected.
			EnablePlaybackCamera(false);

            //If playback camera is same as first/third person camera, throw error.
            if( playbackCamera == firstThirdPersonCamera)
            {
                errorStatus = true;
                errorMessage = "Playback camera has to be different from first/third person camera";
            }
        }

        // Searching for recorders runs even after a camera error. It can overwrite errorMessage,
        // but errorStatus stays true.
        FindAllRecordingObjects();

        // parentRSCount is zero when no OMS_Parent with an OMS_Recorder was found, or when the
        // search stopped at the first bad OMS_Parent.
        if( parentRSCount == 0 )
        {
            errorStatus = true;
            errorMessage = "No OMS_Parent recording objects found";
        }
    }
	
	private void Start()
	{
		// Start runs after every Awake, so the recorders have already been found and set up before
		// recording begins.
		if (recordOnStart == true)
		{
			StartRecording();
		}
	}

    //**********************************
    //**********Logic Loop**************
    //**********************************
    private void Update()
    {
        //In Record Mode, keep track of time and add time as data point.
        if (recordMode == true)
        {
            // timeKeeper sums Time.deltaTime from zero, so recorded times are relative to the
            // start of recording. After frames of 0.016, 0.017 and 0.016 seconds the stored times
            // are 0.016, 0.033 and 0.049.
            timeKeeper += Time.deltaTime;
            dataTime.Add(timeKeeper);
            // recKeyframe is static and never assigned here, so every recorded frame gets the same
            // keyframe flag; edit flags afterwards through SetDataKeyframe.
            dataKeyframe.Add(recKeyframe);
            // dataCount must stay equal to dataTime.Count and dataKeyframe.Count. Every add or
            // clear of those lists also updates this counter.
            dataCount++;
        }

        //In Play Mode, increment playback index. If playback finished, automatically
        //set playback mode to false. If auto is enable, set the next scene to load.
        else if (playbackMode == true)
        {
            // Playback moves forward only while the index is below the last record. At the last
            // record it either loops or stops.
            if (playbackIndex < (dataCount - 1))
            {
                //Start counter for slowing speed
                if (playbackSpeed < 0 && playbackSpeedCounter < 0)
                {
                    playbackSpeedCounter++;
                }

                //Execute slower speed per index count
                else
                {
                    if (playbackSpeed < 0)
                    {
                        // Reset the wait counter to the negative speed so the next step is delayed
                        // again.
                        playbackSpeedCounter = playbackSpeed;
                    }

                    //Playback speed zero or slower advances one record at a time
                    if (playbackSpeed <= 0)
                    {
                        playbackIndex++;
                    }

                    //Playback speed positive is faster
                    else
                    {
                        // A positive speed skips that many records each frame. At speed 3 the
                        // index goes 0, 3, 6 and is clamped to the last record.
                        playbackIndex = playbackIndex + playbackSpeed;
                        if (playbackIndex >= dataCount)
                        {
                            playbackIndex = (dataCount - 1);
                        }
                    }

                    // Keep the slider thumb on the playing index. OnGUI compares the slider with
                    // prevSliderPosition only when playback is paused, so this does not move
                    // objects by itself.
                    sliderPosition = playbackIndex;
                }
            }
			
			else if (loopPlayback == true)
            {
				// Looping only resets the mixer index. The recorders got loopPlayback in
				// FindAllRecordingObjects and loop on their own.
				playbackIndex = 0;
            }

            else
            {
                playbackMode = false;
				// The animator tool gets the final index before swapping is allowed again.
				SetAnimationToolIndex();
				DisableAnimationToolSwapping(false);

                // A null or empty autoNextScene means stay in the scene after playback ends.
                if (pauseAutoNextScene == false && autoNextScene != null && autoNextScene.Length > 0)
                {
                    Application.LoadLevel(autoNextScene);
                }
            }
        }

        //Detect user double tap to hide the GUI panels.
        if (Input.GetKeyUp(hideLeftKey) || Input.GetKeyUp(hideRightKey))
        {
            // Within doubleTapTime of the previous release the toggle is skipped. keyPressTime is
            // still updated, so quick repeated taps keep being ignored.
            if ((Time.time - keyPressTime) > doubleTapTime)
            {
                if (userHideDisplay == true)
                {
                    userHideDisplay = false;
                }
                else
                {
                    userHideDisplay = true;
                }
            }

            // keyPressTime is shared with the F12 checks in OnGUI, so a Control release also
            // delays an F12 press that follows it.
            keyPressTime = Time.time;
        }
    }

    //**************************************
    //**********GUI Display Code************
    //**************************************
    private void OnGUI()
    {
        //Set GUI skin if it exists
        if (optionalGUISkin != null)
        {
            GUI.skin = optionalGUISkin;
        }

        //***Halt all GUI displays if there is an error*****
        if (errorStatus == true)
        {
            // While errorStatus is true, the rest of the GUI never draws. The OK button or any
            // left click only replaces the text; nothing clears errorStatus.
            if (errorMessage.Length > 0)
            {
                GUI.Box(new Rect((Screen.width / 2 - 158), (Screen.height / 2 - 34), 300, 108), string.Empty);
                GUI.Label(new Rect((Screen.width / 2 - 154), (Screen.height / 2 - 30), 292, 100), errorMessageHeader + "\n" + errorMessage);
                if (GUI.Button(new Rect((Screen.width / 2 + 18), (Screen.height / 2 + 46), 120, 24), "OK") == true)
                {
                    errorMessage = "Manual restart required";
                }
                if (Input.GetMouseButtonDown(0) == true)
                {
                    errorMessage = "Manual restart required";
                }
            }

            // Other panels are told to hide on every GUI event while in the error state.
            HidePanels(true);
            return;
        }
        //*******************************************

        //****Display hint message****
        if (hintStatus == true)
        {
            GUI.Box(new Rect((Screen.width / 2 - 158), (Screen.height / 2 - 34), 300, 94), string.Empty);
            GUI.Label(new Rect((Screen.width / 2 - 154), (Screen.height / 2 - 30), 292, 72), hintMessage);
            if (GUI.Button(new Rect((Screen.width / 2 + 16), (Screen.height / 2 + 32), 120, 24), "OK") == true)
            {
                hintStatus = false;
                hintMessage = string.Empty;
            }

            // Any left or right click dismisses the hint, not only the OK button.
            if (Input.GetMouseButtonDown(0) == true || Input.GetMouseButtonDown(1) == true)
            {
                hintStatus = false;
                hintMessage = string.Empty;
            }
        }
        //******************************************************

        //*****Hide GUI display panels at certain condition*****
        //Hide panels if flag is set.
        if (hidePanelFromPlayer == true)
        {
            return;
        }

        //Hide panels if user requests to hide.
        if (userHideDisplay == true)
        {
            return;
        }

        //Hide panels if in automatic mode.
        if (autoPlayMode == true)
        {
            return;
        }
        //******************************************************

        buttonPosX = (Screen.width / 2) - (defaultButtonSize / 2);	//Calculated button X position adjusting for slider button width
        // Clamp the centred button so it stays left of the right-hand widgets. The offsets are 426
        // and 164 pixels. On a 1024 wide screen the centre gives 462, but the limit is 1024 - 590
        // = 434.
        if (buttonPosX > (Screen.width - 426 - 164))				//Slider start X position (thumb support button width + time indicator width)
        {
            buttonPosX = (Screen.width - 426 - 164);
        }
        buttonPosY = (Screen.height - 30);							//Calculated button Y position


        //****************************************************
        //*********************RECORD BUTTON******************
        //A hot key F12 can be used to activate the record button and activate again to stop record button.
        if (recordMode == false && playMode == false )
        {
            GUI.Box(new Rect(buttonPosX - 6, buttonPosY, defaultButtonSize + 12, 24), "F12 = Start Rec ");

            //Hot key check. If user press key, flag as if the button had been pressed.
            if (Input.GetKeyDown(KeyCode.F12))
            {
                // The double-tap guard blocks F12 within doubleTapTime of the last F12 or Control
                // key event. This stops one press from starting and then stopping a recording.
                if ((Time.time - keyPressTime) > doubleTapTime)
                {
                    StartRecording();
                }

                keyPressTime = Time.time;
            }
        }

        //********************************************
        //******************STOP REC BUTTON***********
        //A hot key F12 can be used to activate the record button and activate again to stop record button.
        else if (recordMode == true)
        {
            GUI.Box(new Rect(buttonPosX - 6, buttonPosY, defaultButtonSize + 12, 24), "F12 = Stop Rec");

            //Hot key check. If user press key, flag as if the button had been pressed.
            if (Input.GetKeyDown(KeyCode.F12))
            {
                if ((Time.time - keyPressTime) > doubleTapTime)
                {
                    StopRecording();
                }

                keyPressTime = Time.time;
            }

            GUI.Box(new Rect(buttonPosX - 50, buttonPosY - 66, 200, 24), string.Empty);
            // Time.time minus startTime gives the elapsed recording time, because StartRecording
            // set startTime to Time.time.
            GUI.Label(new Rect(buttonPosX - 46, buttonPosY - 64, 60, 24), TimeToString(Time.time));		//Display current time at left of record button.
            GUI.Label(new Rect(buttonPosX + 15, buttonPosY - 64, 200, 24), "RECORDING");

            //Right align text
            GUI.skin.label.alignment = TextAnchor.UpperRight;
            // Shows the index of the last record written, which is -1 before the first Update of a
            // recording.
            GUI.Label(new Rect(buttonPosX - 10, buttonPosY - 64, 154, 24), (dataCount - 1).ToString());	//Display current record index at right of record button.
            GUI.skin.label.alignment = TextAnchor.UpperLeft;			//Reset to default
        }

        //********************************************
        //******************SLIDER TIMER BAR**********
        //In Play Mode, display the playback slider and all other play mode buttons. Does not appear in Record Mode.
        else if (playMode == true)
        {
            // The whole-number part of the slider is the index shown in the counter.
            sliderIndex = (int)sliderPosition;

            GUI.Box(new Rect(buttonPosX - 50, buttonPosY - 66, 200, 24), string.Empty);

            // playbackIndex may point past the data after a reset or reload, so it is bounds
            // checked before reading dataTime.
            if (playbackIndex > -1 && playbackIndex < dataTime.Count)
            {
                GUI.Label(new Rect(buttonPosX - 46, buttonPosY - 64, 60, 24), TimeToString(dataTime[playbackIndex]));
            }

            GUI.skin.label.alignment = TextAnchor.UpperRight;
            GUI.Label(new Rect(buttonPosX - 10, buttonPosY - 64, 154, 24), sliderIndex.ToString() + "/" + (dataCount - 1).ToString());
            GUI.skin.label.alignment = TextAnchor.UpperLeft;			//Reset to default

            //Display time slider
            sliderPosition = GUI.HorizontalSlider(new Rect(10, buttonPosY - 26, Screen.width - 20, 10), sliderPosition, 0.0F, (float)(dataCount - 1));

            //Display playback speed slider
            GUI.Box(new Rect(Screen.width - 240, buttonPosY - 82, 160, 40), string.Empty);
            if (playbackSpeed == 0)
            {
                GUI.Label(new Rect(Screen.width - 234, buttonPosY - 80, 150, 20), "Playback Speed: Normal");
            }
            else
            {
                GUI.Label(new Rect(Screen.width - 234, buttonPosY - 80, 150, 20), "Playback Speed: " + (int)(playbackSpeedPosition));
            }

            playbackSpeedPosition = GUI.HorizontalSlider(new Rect(Screen.width - 236, buttonPosY - 60, 150, 10), playbackSpeedPosition, speedSliderStart, speedSliderEnd);
            
            //Check if slider position has changed.
            if (playbackSpeedPosition != prevPlaybackSpeedPosition)
            {
                prevPlaybackSpeedPosition = playbackSpeedPosition;
                // Casting to int truncates toward zero, so slider positions from -0.99 to 0.99 all
                // give normal speed 0.
                playbackSpeed = (int)playbackSpeedPosition;
                UpdateAllPlaybackSpeed();
            }

            GUI.Box(new Rect(Screen.width - 74, buttonPosY - 82, 64, 40), ("Time" + "\n" + displayTotalTime));
            // Each press moves to the next OMS_Parent. After the last one, the camera returns to
            // its saved free position.
            if (GUI.Button(new Rect(Screen.width - defaultButtonSize - 10, buttonPosY, defaultButtonSize, 20), "Camera Select") == true)
            {
                cameraPosition++;
                if (cameraPosition == parentRSCount)
                {
                    CameraPositionZero();
                }
                else
                {
                    // Follows the parent's playbackObject. OMS_Child recorders are never camera
                    // targets.
                    OMS_SmoothFollow sf = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));
                    if (sf != null)
                    {
                        sf.TurnOn();
                        sf.cameraTarget = parentRS[cameraPosition].playbackObject.transform;
                        SetSmoothFollowCameraDistance();
                        SetSmoothFollowCameraHeight();
                    }
                    else
                    {
                        // Without OMS_SmoothFollow the camera stays where it is and a notice is
                        // shown instead of the distance and height sliders.
                        smoothFollowDisabled = true;
                    }
                }
            }

            // The distance and height sliders only show while an object is being followed.
            if (cameraPosition != -1)
            {
                //Toggle camera options between smooth follow and hand-held operator
                if (smoothFollowDisabled == true)
                {
                    GUI.Label(new Rect(Screen.width / 2 - 150, Screen.height / 2, 300, 30), "SmoothFollow script not attached to camera");
                }

                //Display the SmoothFollow camera distance
                else if (smoothFollowNoTarget == true)
                {
                    GUI.Label(new Rect(Screen.width / 2 - 175, Screen.height / 2, 350, 30), "Camera target not specified in SmoothFollow Script");
                }
                else
                {
                    GUI.Box(new Rect(Screen.width - 240, buttonPosY - 174, 230, 80), string.Empty);
                    GUI.Label(new Rect(Screen.width - 234, buttonPosY - 172, 230, 20), "Smooth Follow Camera Distance: " + ((int)smoothFollowCameraDistance).ToString());
                    smoothFollowCameraDistance = GUI.HorizontalSlider(new Rect(Screen.width - 204, buttonPosY - 152, 150, 10), smoothFollowCameraDistance, 1, sfSliderMaxDistance);
                    
                    if (smoothFollowCameraDistance != prevSmoothFollowCameraDistance)
                    {
                        prevSmoothFollowCameraDistance = smoothFollowCameraDistance;
                        SetSmoothFollowCameraDistance();
                    }

                    //Display the SmoothFollow camera height
                     GUI.Label(new Rect(Screen.width - 229, buttonPosY - 134, 230, 22), "Smooth Follow Camera Height: " + ((int)smoothFollowCameraHeight).ToString());
                     smoothFollowCameraHeight = GUI.HorizontalSlider(new Rect(Screen.width - 204, buttonPosY - 114, 150, 10), smoothFollowCameraHeight, 1, sfSliderMaxHeight);
                    
                    if (smoothFollowCameraHeight != prevSmoothFollowCameraHeight)
                    {
                        prevSmoothFollowCameraHeight = smoothFollowCameraHeight;
                        SetSmoothFollowCameraHeight();
                    }
                }
            }


            //*******************************************
            //*************EXIT BUTTON*******************
            //This is active only when playback mode is false. When playback mode is true (playback active), this turns into a pause button for the timer.
            if (playbackMode == false)
            {
                if (GUI.Button(new Rect(10, buttonPosY, defaultButtonSize + 25, 20), "< Exit Play Mode") == true)
                {
                    // Leaving play mode first checks file and animation save state and may show
                    // the alert instead.
                    ResetScenePreCheck();
                }
                //******************************************
                //*************PLAY BUTTON******************
                //A hot key F12 can be used to activate the play button and activate again to stop the playback.
                GUI.Box(new Rect(buttonPosX, buttonPosY, defaultButtonSize, 24), "F12 = Playback");

                //Hot key check. If user press key, flag as if the button had been pressed.
                if (Input.GetKeyDown(KeyCode.F12))
                {
                    if ((Time.time - keyPressTime) > doubleTapTime)
                    {
                        StartPlayback();
                    }

                    keyPressTime = Time.time;
                }
                else if (GUI.Button(new Rect(buttonPosX - 21, buttonPosY, 20, 20), "-") == true)
                {
                    if (sliderPosition > 0)
                    {
                        sliderPosition--;
                    }
                }
                else if (GUI.Button(new Rect(buttonPosX + defaultButtonSize + 1, buttonPosY, 20, 20), "+") == true)
                {
                    if (sliderPosition < (dataCount - 1))
                    {
                        sliderPosition++;
                    }
                }

                // Moving the slider while paused jumps every recorder to the new index. During
                // playback the recorders advance on their own.
                if (sliderPosition != prevSliderPosition)					//Check if slider position has changed
                {
                    playbackIndex = (int)sliderPosition;						//TIME SLIDER: if it has, set the current index accordingly
                    prevSliderPosition = sliderPosition;					//Update previous position
                    UpdateAllObjectPositions();								//Move all objects to the correct position in time
					SetAnimationToolIndex();
                }
            }

            //*******************************************
            //*************PAUSE BUTTON*****************
            //When playback mode is true (playback active), this functions as a pause button for the timer.
            else
            {
                GUI.Box(new Rect(buttonPosX, buttonPosY, defaultButtonSize + 10, 24), "F12 = Pause");

                //Pause button is pressed
                if (Input.GetKeyDown(KeyCode.F12))
                {
                    if ((Time.time - keyPressTime) > doubleTapTime)
                    {
                        PausePlayback();
                    }

                    keyPressTime = Time.time;
                }
            }
        }
        //****************End of draw buttons******************


        //Window to alert user if there is unsaved data before back to play mode.
        if (alertToSave == true)
        {
            GUI.Box(new Rect((Screen.width / 2 - 150), 150, 302, 56), string.Empty);
            GUI.Label(new Rect((Screen.width / 2 - 146), 154, 318, 24), "You have unsaved data. Continue without saving?");
            if (GUI.Button(new Rect((Screen.width / 2 + 46), 178, 100, 24), "No") == true)
            {
                alertToSave = false;
            }
            if (GUI.Button(new Rect((Screen.width / 2 - 58), 178, 100, 24), "Yes") == true)
            {
                // Yes discards the data without saving.
                ResetScene();
            }
        }
    }

    //*****************************************
    //***Mixer's Main Level Control Functions***
    //*****************************************
    private void StartRecording()
    {
        // startTime is replaced by dataTime[0] in InitializePlayback, so playback times count from
        // the first record.
        startTime = Time.time;							//Start time is when we start pressing the record button
        recordMode = true;
        timeKeeper = 0.0f;
        HidePanels(true);								//Hide Panel while the user is recording
    }

    private void StopRecording()
    {
        // Stopping with no records leaves recordMode on, so recording keeps going until a later
        // Update adds a record.
        if (dataCount > 0)
        {
            InitializePlayback();

            if (autoSave == true)
            {
                AutoSave();
            }
            else
            {
                MarkFileAsUnsaved();
            }

            // After a new recording, the animator gets no keyframe data.
            KeyframeDataAvailable(false);
        }
    }

    public void StartPlayback()
    {
        // Pressing play at the last record restarts playback from the beginning.
        if (playbackIndex == (dataCount - 1))
        {
            sliderPosition = 0;
        }

        // Playback resumes from the slider thumb, rounded down, not from the last index reached.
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

    /// <summary>
    /// Fills parentRS with each OMS_Parent recorder and recordingScript with every parent and child
    /// recorder, in scene order. recordingIOScript is filled in the same order, so index i in both
    /// lists belongs to the same object.
    /// </summary>
    private void FindAllRecordingObjects()
    {
        OMS_Recorder recorder = null;
        OMS_DiskIO diskIO = null;
        bool mixerIOAutoPlay = false;
        bool mixerIOLoopPlayback = false;

        //Grab script reference for auto play settings
        OMS_MixerIO mixerScript = gameObject.GetComponent<OMS_MixerIO>();
        if (mixerScript != null)
        {
            mixerIOAutoPlay = mixerScript.autoPlay;
            mixerIOLoopPlayback = mixerScript.loopPlayback;
        }

        //Find all game objects named "OMS_Parent" in the scene
        UnityEngine.Object[] allGameObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
        if (allGameObjects != null)
        {
            //Check each named object for record script
            foreach (GameObject o in allGameObjects)
            {
                if (o.name == "OMS_Parent")
                {
                    recorder = o.GetComponent<OMS_Recorder>();
                    if (recorder != null)
                    {
                        parentRS.Add(recorder);
                        parentRSCount++;

                        //Set playback as looping
                        recorder.loopPlayback = loopPlayback;

                        //Override the next scene autoload and set to pause on last frame
                        recorder.pauseAutoNextScene = pauseAutoNextScene;

                        //Set auto save during recording mode
                        recorder.autoSave = autoSave;

                        //Set auto record on start
                        recorder.recordOnStart = recordOnStart;

                        recordingScript.Add(recorder);

                        diskIO = o.gameObject.GetComponent<OMS_DiskIO>();
                        if (diskIO != null)
                        {
                            recordingIOScript.Add(diskIO);

                            //Set auto play
                            diskIO.autoPlay = mixerIOAutoPlay;
                            diskIO.loopPlayback = mixerIOLoopPlayback;
                        }
                        else
                        {
                            errorStatus = true;
                            errorMessage = "OMS_DiskIO script not attached to OMS_Parent";
                            // Returning stops the search, so recorders after the faulty object are
                            // never registered.
                            return;
                        }

                        // recordingScriptCount counts parent and child recorders together. It is
                        // the loop bound for UpdateAllObjectPositions, UpdateAllPlaybackSpeed,
                        // ResetAll, SaveAll and LoadAll.
                        recordingScriptCount++;

                        //For each viable recording object, check for calild also have script
                        foreach (Transform t in o.transform)
                        {
                            if (t.name == "OMS_Child")
                            {
                                recorder = t.gameObject.GetComponent<OMS_Recorder>();
                                if (recorder != null)
                                {
                                    recordingScript.Add(recorder);
                                    recordingScriptCount++;

                                    //Set playback as looping
                                    recorder.loopPlayback = loopPlayback;

                                    //Override the next scene autoload and set to pause on last frame
                                    recorder.pauseAutoNextScene = pauseAutoNextScene;

                                    //Set auto save during recording mode
                                    recorder.autoSave = autoSave;

                                    //Set auto record on start
                                    recorder.recordOnStart = recordOnStart;

                                    diskIO = t.gameObject.GetComponent<OMS_DiskIO>();
                                    if (diskIO != null)
                                    {
                                        recordingIOScript.Add(diskIO);

                                        //Set auto play
                                        diskIO.autoPlay = mixerIOAutoPlay;
                                        diskIO.loopPlayback = mixerIOLoopPlayback;
                                    }
                                    else
                                    {
                                        errorStatus = true;
                                        errorMessage = "OMS_DiskIO script not attached to OMS_Child";
                                        return;
                                    }
                                }
                                else
                                {
                                    errorStatus = true;
                                    errorMessage = "OMS_Recorder script not attached to OMS_Child";
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        errorStatus = true;
                        errorMessage = "OMS_Recorder script not attached to OMS_Parent";
                        return;
                    }
                }
            }

            //Verify count
            if (recordingScript.Count != recordingIOScript.Count)
            {
                errorStatus = true;
                errorMessage = "Script reconciliation count failed. Check OMS_Parent/Child scripts.";
            }
        }
    }

    private void UpdateAllObjectPositions()
    {
        for (int i = 0; i < recordingScriptCount; i++)
        {
            recordingScript[i].MixerSetPlaybackPosition(playbackIndex);
        }
    }

    private void UpdateAllPlaybackSpeed()
    {
        for (int i = 0; i < recordingScriptCount; i++)
        {
            recordingScript[i].MixerSetPlaybackSpeed(playbackSpeed);
        }
    }

    //Initialize playback time slider to beginning
    private void InitializePlayback()
    {
        recordMode = false;
        playMode = true;
        playbackMode = false;

        //If playback camera got destroy, try to reacquire again
        if (playbackCamera == null)
        {
            ReacquirePlaybackCamera();
        }

        EnableMainCamera(false);
        EnablePlaybackCamera(true);
        SaveCameraPosition();
        playbackIndex = 0;
        // 0.1 differs from any whole index, so the first slider move to 0 still counts as a
        // change.
        sliderPosition = 0.1f;								//Start the time slider at the beginning barely (it reads 0.xxx)
        prevSliderPosition = 0.1f;
        if (dataCount > 0)
        {
            // Later times are shown relative to the first record, so TimeToString(dataTime[0])
            // shows 00:00:00.
            startTime = dataTime[0];
            displayTotalTime = TimeToString(dataTime[dataTime.Count - 1]);
        }
        else
        {
            startTime = 0;
            displayTotalTime = string.Empty;
        }

        HidePanels(false);
        InitializeAnimationData();
    }

    private void ResetScenePreCheck()
    {
        // Any enabled OMS_MixerIO or OMS_MixerAnimator reporting unsaved data opens the alert.
        // Missing or disabled tools count as saved.
        if (FileDataSaved() == false || AnimationDataSaved() == false)
        {
            alertToSave = true;
        }
        else
        {
            ResetScene();
        }
    }

    private void ResetScene()
    {
        playMode = false;
        playbackMode = false;
        recordMode = false;
        alertToSave = false;

        dataCount = 0;
        dataTime.Clear();
        dataKeyframe.Clear();
        ClearFilename();
        SetFileSaveButtons(false);
        InitializeAnimationData();

        // Recorders are reset before the camera, and the camera is put back to the position saved
        // at InitializePlayback.
        ResetAll();
        ResetCamera();
    }

    private string TimeToString(float timeValue)
    {
        int displayMinutes;
        int displaySeconds;
        float displayDecimal;

        // Example: a value 75.46 seconds after startTime shows minutes 1, seconds 15, tenth 4, as
        // "01:15:04". Times before startTime give negative parts.
        float timeSinceStart = timeValue - startTime;
        displayMinutes = (int)(timeSinceStart / 60);
        displaySeconds = (int)(timeSinceStart % 60);
        displayDecimal = (int)(timeSinceStart * 10 % 10);
        return string.Format("{0:00}:{1:00}:{2:00}", displayMinutes, displaySeconds, displayDecimal);
    }

    private void EnableMainCamera(bool enable)
    {
		if (usingFirstPersonCamera == true)
		{
		}
    }

    private void EnablePlaybackCamera(bool enable)
    {
		
    }

    private void ReacquireFirstPersonCamera()
    {
    }

    private void ReacquirePlaybackCamera()
    {
    }

    //Resets camera and tracking to default
    private void ResetCamera()
    {
        CameraPositionZero();
        EnablePlaybackCamera(false);
        EnableMainCamera(true);
    }

    //Saves the camera position if the user selects an object to track
    private void SaveCameraPosition()
    {
        // The saved pose is local when the camera has a parent, so restoring it through the same
        // parent puts the camera back in the same place.
        if (playbackCamera.transform.parent != null)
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

    //Set camera back to default position
    private void CameraPositionZero()
    {
        //Reset position and rotation (whether it is parented or not)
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

        //Disable smooth follow script
        OMS_SmoothFollow sf = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));
        if (sf != null)
        {
            sf.TurnOff();
        }

        //Reset default to normal camera
        cameraPosition = -1;
        smoothFollowDisabled = false;
    }

    //Call OMS_MixerIO to set save buttons available
    private void SetFileSaveButtons(bool canSave)
    {
        OMS_MixerIO mixerScript = gameObject.GetComponent<OMS_MixerIO>();
        if (mixerScript != null && mixerScript.enabled == true)
        {
            mixerScript.CanSave(canSave);
        }
    }

    //Call OMS_MixerIO to tell the program the data has changed which means the data saved to file is not current
    private void MarkFileAsUnsaved()
    {
        OMS_MixerIO mixerScript = gameObject.GetComponent<OMS_MixerIO>();
        if (mixerScript != null && mixerScript.enabled == true)
        {
            mixerScript.MarkFileAsUnsaved();
        }
    }

    //Automatically save the file during record
    private string AutoSave()
    {
        string pFilename = string.Empty;

        OMS_MixerIO mixerScript = gameObject.GetComponent<OMS_MixerIO>();
        if (mixerScript != null && mixerScript.enabled == true)
        {
            pFilename = mixerScript.AutoSave();
        }

        return pFilename;
    }

    //Hide all panels
    private void HidePanels(bool hide)
    {
        HideDiskIOPanel(hide);
        HideMixerAnimatorPanel(hide);
    }

    //Send message to hide DiskIO GUI panel
    private void HideDiskIOPanel(bool hide)
    {
        OMS_MixerIO mixerScript = gameObject.GetComponent<OMS_MixerIO>();
        if (mixerScript != null && mixerScript.enabled == true)
        {
            mixerScript.HidePanel(hide);
        }
    }

    //Send message to hide MixerAnimator GUI panel
    private void HideMixerAnimatorPanel(bool hide)
    {
        OMS_MixerAnimator animatorScript = gameObject.GetComponent<OMS_MixerAnimator>();
        if (animatorScript != null && animatorScript.enabled == true)
        {
            animatorScript.HidePanel(hide);
        }
    }

    //Clear filename in Mixer GUI
    private void ClearFilename()
    {
        OMS_MixerIO mixerScript = gameObject.GetComponent<OMS_MixerIO>();
        if (mixerScript != null && mixerScript.enabled == true)
        {
            mixerScript.ClearFilename();
        }
    }

    //Set smoothfollow script distance from target
    private void SetSmoothFollowCameraDistance()
    {
        OMS_SmoothFollow sf = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));

        if (sf != null)
        {
            sf.SetFollowDistance(smoothFollowCameraDistance);
        }
    }

    //Set smoothfollow script height of camera
    private void SetSmoothFollowCameraHeight()
    {
        OMS_SmoothFollow sf = (OMS_SmoothFollow)playbackCamera.GetComponent(typeof(OMS_SmoothFollow));

        if (sf != null)
        {
            sf.SetFollowHeight(smoothFollowCameraHeight);
        }
    }

    //This does 2 things. First, it is sent information whether keyframe data is available. Second, this is where it triggers
    //the swapping back to play animation instead of edit animation. The user has to go through this function first before he or she
    //can swap over to a different function (edit or keyframe display).
    private void KeyframeDataAvailable(bool keyframeDataAvailable)
    {
        OMS_MixerAnimator animatorScript = gameObject.GetComponent<OMS_MixerAnimator>();
        if (animatorScript != null && animatorScript.enabled == true)
        {
            animatorScript.KeyframeDataAvailable(keyframeDataAvailable);
        }
    }

    //Check to see if the data is saved on file
    private bool FileDataSaved()
    {
        bool dataSaved = true;

        OMS_MixerIO mixerScript = gameObject.GetComponent<OMS_MixerIO>();
        if (mixerScript != null && mixerScript.enabled == true)
        {
            dataSaved = mixerScript.IsDataSaved();
        }

        return dataSaved;
    }

    //Check to see if the animation data is saved
    private bool AnimationDataSaved()
    {
        bool dataSaved = true;

        OMS_MixerAnimator animatorScript = gameObject.GetComponent<OMS_MixerAnimator>();
        if (animatorScript != null && animatorScript.enabled == true)
        {
            dataSaved = animatorScript.IsDataSaved();
        }

        return dataSaved;
    }

    //Reset all recording objects and return to edit mode
    private void ResetAll()
    {
        for (int i = 0; i < recordingScriptCount; i++)
        {
            if (recordingScript[i] != null)
            {
                recordingScript[i].ResetScene();
            }
        }
    }

    //Clear data
    public void ClearData()
    {
        playMode = false;
        recordMode = false;
        playbackMode = false;
        dataCount = 0;
        dataTime.Clear();
        dataKeyframe.Clear();
    }

    //Clear data on file load failed
    public void FileLoadError()
    {
        ResetScene();
    }

    //Add data at runtime
    public void AddDataPoint(float time, int keyframe)
    {
        dataTime.Add(time);
        dataKeyframe.Add(keyframe);
        dataCount++;
    }

    //Force the GUI to play mode time line as though user did it
    //This is for when the GUI doesn't have any data but other scripts have data to add
    public void SwitchToPlayMode()
    {
        InitializePlayback();
    }

    //Get playback controller index
    public int GetPlaybackIndex()
    {
        int pIndex = 0;

        //Only applies to playbackmode
        if (playMode == true && dataCount > 0)
        {
            pIndex = playbackIndex;
        }

        return pIndex;
    }

    //Set playback slider positition
    public void SetPlaybackPosition(int index)
    {
        // Only the upper bound is checked. A negative index is passed straight to the slider.
        if (index < dataCount)
        {
            sliderPosition = index;
        }
    }

    //Get total data count
    public int GetDataCount()
    {
        return dataCount;
    }

    //Get data at index
    public float GetDataTime(int index)
    {
        float pRecData = 0;

        // Indexes at or past dataCount return 0, the same value as a real zero time, so callers
        // cannot tell the two apart.
        if (index < dataCount)
        {
            pRecData = dataTime[index];
        }

        return pRecData;
    }

    //Get keyframe position
    public int GetDataKeyframe(int index)
    {
        int pRecData = 0;

        if (index < dataCount)
        {
            pRecData = dataKeyframe[index];
        }

        return pRecData;
    }

    //Update keyframe position
    public void SetDataKeyframe(int index, int keyframe)
    {
        if (index < dataCount)
        {
            dataKeyframe[index] = keyframe;
        }
    }

    //Clear keyframe positions to none
    public void ResetKeyframes()
    {
        // Loops on dataCount, so dataKeyframe must hold at least dataCount entries.
        for (int i = 0; i < dataCount; i++)
        {
            dataKeyframe[i] = 0;
        }
    }

    //Save all session files (all file saved together have same session id)
    public void SaveAll(int pSessionID, string pFilename)
    {
        // Every recorder is saved with the same session id and filename, so LoadAll can reload
        // them together.
        for (int i = 0; i < recordingScriptCount; i++)
        {
            if (recordingIOScript[i] != null)
            {
                recordingIOScript[i].MixerSave(pSessionID, pFilename);
            }
        }
    }

    //Load all session files (all file saved together have same session id)
    public void LoadAll(int pSessionID, string pFilename)
    {
        for (int i = 0; i < recordingScriptCount; i++)
        {
            if (recordingIOScript[i] != null)
            {
                recordingIOScript[i].MixerLoad(pSessionID, pFilename);
            }
        }
    }

    //Send message to animation swapping GUI that play mode is on
    private void InitializeAnimationData()
    {
        OMS_MixerAnimator animatorScript = gameObject.GetComponent<OMS_MixerAnimator>();
        if (animatorScript != null && animatorScript.enabled == true)
        {
            animatorScript.InitializeAnimationData();
        }
    }

    //Sends index to animation swapping GUI
    private void SetAnimationToolIndex()
    {
        OMS_MixerAnimator animatorScript = gameObject.GetComponent<OMS_MixerAnimator>();
        if (animatorScript != null && animatorScript.enabled == true)
        {
            // playbackIndex is used to index dataKeyframe without a bounds check, so it must be
            // within the recorded data when this runs.
            animatorScript.SetCurrentIndex(playbackIndex, dataKeyframe[playbackIndex], sliderPosition);
        }
    }

    //Turn off animation swapping during playback
    private void DisableAnimationToolSwapping(bool disableSwapping)
    {
        OMS_MixerAnimator animatorScript = gameObject.GetComponent<OMS_MixerAnimator>();
        if (animatorScript != null && animatorScript.enabled == true)
        {
            animatorScript.DisableSwapping(disableSwapping);
        }
    }

    //Get a count of viable recording objects in the scene so post processing can count how many times to execute
    public int GetParentRSCount()
    {
        return parentRSCount;
    }

    //Get the references to the recording object scripts so post processing can access the objects
    public OMS_Recorder GetParentScript(int index)
    {
        OMS_Recorder pRS = null;

        // Only the upper bound is checked. A negative index reaches the list indexer.
        if (index < parentRSCount)
        {
            pRS = parentRS[index];
        }

        return pRS;
    }

    //Automatically play the recording
    public void AutoPlay(string pNextScene, bool pLoopPlayback)
    {
        // Auto play does not call InitializePlayback, so playMode stays false and the timeline GUI
        // never shows. OnGUI also returns early while autoPlayMode is set.
        autoNextScene = pNextScene;
        loopPlayback = pLoopPlayback;
        EnableMainCamera(false);
        EnablePlaybackCamera(true);
        playbackIndex = 0;
        autoPlayMode = true;
        playbackMode = true;
    }
}
