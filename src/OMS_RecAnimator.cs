using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class OMS_RecAnimator : MonoBehaviour {

	//Styles applied to all GUI elements.
	public GUISkin optionalGUISkin;						//untested redone GUI styles from class project
	public GUISkin fileDialogGUISkin;						//untested redone GUI styles from class project
	
	//Variables for labels on GUI buttons.
	private string saveButtonLabel = string.Empty;
	private string saveAsButtonLabel = string.Empty;
	
	private GameObject objectToRecord;						//A reference to the GameObject to be recorded (specified in OMS_Recorder)
	private GameObject playbackObject;						//A reference to the recorded GameObject (specified in OMS_Recorder)
	private GameObject animationTarget;						//A reference to a GameObject that receives the AnimationClip
	
	public GameObject localAnimationEmpty;					//A reference to an empty GameObject used as the animationTarget for local animations only.
	
	private Animation animationTargetAnim;					//A reference to the Animation object attached to the animationTarget GameObject
	
	public string animationFolder = "OMS_Animation";		//Asset folder for editor animations
	private string resourceFolder = "Resources";			//Asset resource folder for editor animations (if applicable)

	private AnimationClip clip;								//Each time SaveRecording is clicked, a new AnimationClip is generated and its curves are copied into an asset folder.

	private AnimationCurve posX;							//
	private AnimationCurve posY;							//Animated values of the property that we want to record (position and rotation only from OMS_Recorder).
	private AnimationCurve posZ;							//Each of the following curves animates one of the property components.
	private AnimationCurve rotX;							//
	private AnimationCurve rotY;							//
	private AnimationCurve rotZ;							//
	private AnimationCurve rotW;							//
	private string relativePath = string.Empty;				//relativePath is the path from the transform that gets animated (objectToRecord in this case) to the root of the animation. Used as key in curve allocation.

	private int animationClipCount = 0;						//Animation clip count from the disk
	private List<string> animationClipList = new List<string>();	//List for filenames of existing animation clips (from the disk) stored in your chosen asset folders
	
	private string objectToRecordName = string.Empty;		//Used as a parameter to track clip names and labels
	
	public bool localAnimation = false;						//When 'Local Anim' is set to true, the animation is performed on the parent-relative values of the object rather than the world values. 
															//These values might be different, especially when working with hierarchies of GameObjects. 
	
	private bool prevLocalAnimation = false;				//The 'localAnimation' setting uses a different animationTarget (localAnimationEmpty) for animation playbacks.
	
	private Vector3 restorePosition;						//Restoring OMS_Recorder's gameObject to it's last position.
	private Quaternion restoreRotation;						//
	private Vector3 prevPosition;							//Placeholders for comparing delta values when adding keyframes automatically.
	private Quaternion prevRotation;						//
	
	private Transform prevParent;							//Parent assigned to gameObject in question.
	
	private bool objectToRecordActivated = false;			//Tracks whether the GameObject is recording or not. (Avoids complications and long stack traces).
	
	private Hashtable keyframeHashtable = new Hashtable();	//Keyframes are stored in a hashtable for quick adding and removing on the fly.
	private int keyframeCount = 0;							//Keyframe count (for quick access).
	private int keyframeNotSet = 0;							//Default value.
	private int keyframeSet = 1;							//There can be more than one set of keyframes for a recording, but only one set for an animation.
	private int keyframeFromFile = -1;						//Keyframe value set on file load.
	private int firstKeyframe = 0;							//Keyframe range optimized.
	private int lastKeyframe = 0;							//Keyframe range optimized.
	
	private int autoKeyframeCount = 0;						//Auto generated keyframe count.
	private int autoKeyframeInterval = 1;					//The number of recorded points between auto generations.
	private bool promptForKeyframeInterval = false;			//Prompt for keyframe interval prior to execution (see above).
	private bool createKeyframeOnSet = false;				//Auto create a keyframe when Unity sets the current index.
	private int autoIndex = 0;								//Index for auto keyframe additions.
	
	private List<int> tempKeyframe = new List<int>();		//Temp keyframe holder for loading keyframes from file.
	
	private GameObject keyframeEmpty;						//An empty gameObject used to hold the keyframe arrows for management of the scene ('Hierarchy') panel.
	
	private bool previewChangesMade = false;				//Did the user change anything like adding or changing keyframes?
	
	private bool keyframeDataAvaiable = false;				//Status for loading keyframe data from disk.
	private bool loadKeyframeOnSet = false;				//Needed for dual functions.
	
	private int prevCurrentIndex = -1;						//Placeholder for comparing index numbers.
	
	private int currentIndex = 0;							//Current index and keyframe values are passed in via external methods.
	private int currentKeyframe = 0;						//
	
	private float currentPlaybackPosition = 0f;				//Current 'playback position' value passed in.
	private int dataCount = 0;								//How many recorded data points were loaded?
	
	private string queuedClipName = string.Empty;			//Queue a clip for play next update.
	private bool playOnNextUpdate = false;					//Play the queued clip on the next update.
	private bool animationClipSaved = true;					//Has the animation clip been saved?
	private bool promptToSave = false;						//Prompt to save if needed.
	private bool initializeAfterSavePrompt = false;			//Prompt to initialize animation data.
	private bool saveWithoutPrompting = false;
	private string savedFullPath = string.Empty;
	private string savedFilename = string.Empty;
	private bool previewMode = false;						//Set while a preview clip is being saved.
	private string previewLocalFilename = "oms_local.anim";	//Filename used for local animation previews.
	private string previewLocalShortFilename = "oms_local";	//Clip name used for local animation previews.
	private string previewGlobalFilename = "oms_global.anim";	//Filename used for global animation previews.
	private string previewGlobalShortFilename = "oms_global";	//Clip name used for global animation previews.
	
	
	/// <summary>
	/// Custom Save File Dialog.
	/// </summary>
	
	private int fileDialogWidth = 600;						//Make it big, show lots of info!
	private int fileDialogHeight = 328;						//

	private string dlgFullPath;								//Save dialog. Default folder information is added (see below).
	private string dlgFilename;								//The filename of the file we save is stored in this variable.
	private string dlgTitle = "Save Animation";				//Title for the save dialog.
	
	private bool showFileDialogWindow = false;				//Show dialog boxes.
	private Rect windowRect = new Rect(0,0,0,0);			//Resizing and positioning variables start at zero coordinates and get changed by methods.

	private List<string> filenameList = new List<string>();	//List to hold ".anim" files for display in scroll box via an array.
	private string[] fileList;								//Full paths of the files in the dialog folder.
	
	private Vector2 scrollPosition = Vector2.zero;			//FileDialogWindow scroll box.
	
	
	
	/// <summary>
	/// Animation List Box.
	/// </summary>
	
	private int leftPanelX = 6;								//Positioning on screen.
	private int leftPanelY = 108;							//
	private int clipListPanelPosY = 200;					//
	private int clipsListButtonWidth = 180;					//Control size of animation list panel here.
	
	private Rect clipListWindowRect = new Rect(0,0,0,0);			//Animation list panel values.
	private Vector2 clipListScrollPosition = Vector2.zero;			//
	private string playableLabel = string.Empty;			//Title of the animation list panel.
	
	private bool suppressAnimationList = false;				//Optional for tutorial sections where user is not required to worry about saving animation data.
	
	
	private bool hidePanel = true;							//Hide panel on user request.
	
	
	
	/// <summary>
	/// Hidden Hints and Labels
	/// </summary>
	private string errorMessageHeader = "Object Motion Studio Animator Error:";	//Command what's drawn in the GUI box below
	private string errorMessage = string.Empty;				//Ordinarily no error messages are shown, but if there's a conflict, this will help display info to user
	private bool errorStatus = false;						//Draw box when an error occurs

	private string hintMessage = string.Empty;				//Hints are hidden by default but can be toggled on
	private bool hintStatus = false;						//Not to be confused with fade/graph keyframe hints which are entirely different
															//Hints are drawn when user selects keyframe buttons they cannot use
															//If not editing values of an existing keyframe, the user cannot change the values
	
	private bool restoreOnMouseClick = false;				//Restore gameobject's position if not saved when user clicks on the screen.
	
	
	/// <summary>
	/// Full screen variables for window resize.
	/// </summary>
	
	private int playbackSliderWidth;						//Adapts the playbackslider based on window size.
	private int prevScreenWidth = 0;						//
	
	private int keyframeButtonY = 0;						//The keyframe buttons adjust along with the animation listing panel.
	private int keyframeButtonX = 0;						//
	

	/// <summary>
	/// Animation List Panel.
	/// </summary>
	private bool playingClip = false;						//Status of animation clip playback (not to be confused with recorded data playback).

	
	
	/// <summary>
	/// Colors used with multiple function keys
	/// </summary>
	
	public string keyframeArrow = "OMS_BlueArrow";			//GameObject (blue arrow) marking keyframe instance. Requires some math to place properly within the timeslider.
	public string selectedKeyframeArrow = "OMS_GreenArrow";	//When we select a current marker, that arrow is swapped to green to help the user make better decisions.
	private GameObject goSelectedKeyframeArrow;				//The arrow(s) need swapping back to blue when the selection is changed.
	private GameObject goSwappedKeyframeArrow;				//
	private bool arrowSwapped = false;						//Status of swapped arrows.
	private bool swapArrowBack = false;						//Swap back arrow when not selected.
	private bool swappingDisabled = false;					//Another status variable.
	
	
	
	/// <summary>
	/// Hide GUI panel using keyboard.
	/// </summary>
	
	private KeyCode hideLeftKey = KeyCode.LeftControl;		//Feel like hiding the panel? Press the left or right 'ctrl' key on the keyboard.
	private KeyCode hideRightKey = KeyCode.RightControl;	//(Tapping the key toggles hide/show; taps within 1/2 second of the previous one are ignored).
	
	private bool userHideDisplay = false;					//Status variable for menu (and keyframe indicators - see below).
	public bool hidePanelFromPlayer = false;				//When using keyframing for animation and a player, the panel is hidden but indicators are still visible.
	
	private bool disableOnNextUpdate = false;				//Disable an object after droplist animation order and selections are processed.	
	
	/// <summary>
	/// Optional keyboard navigation.
	/// </summary>
	private bool keyframeIndicatorsHidden = false;			//Status of keyframe arrows (not to be confused with the GUI).
	private float keyPressTime = 0f;						//Time key is pressed and released.
	private float doubleTapTime = 0.5f;						//Detect a double-tap (as opposed to a single stroke at the ends of a hold).
	private KeyCode advanceToNextKeyframe = KeyCode.Tab;	//Tab through the keyframes (resets to first user keyframe after last user keyframe).


	private bool neverShowMessageAgain_01 = false;			//You don't need to hear this again (maybe).
	
	
	
	
	void Awake() {
		// This keeps the toggle check in OnGUI from rerunning SetupLocalGlobalAnimation, which
		// Start already calls.
		prevLocalAnimation = localAnimation;
		
		CreateAnimationClipAndCurves();			//Creates and clears animation clip (and properties).
	}
	
	void Start() {
		//OMS_Recorder looks for these scripts too so please make sure they are working in Unity.
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder == null) {
			errorStatus = true;
			errorMessage = "Could not find OMS_Recorder script";
		} else {
			if(omsRecorder.enabled == false) {
				errorStatus = true;
				errorMessage = "OMS_Recorder script is not enabled";
			} else {
				//Check folder paths for ".anim" files (editor mode) and ".prefab" files (play mode).
				if(CheckSaveAnimationFolders()) {
					if(GetRecordPlaybackObjects()) {
						SetupLocalGlobalAnimation();
					}
				}
			}
		}
	}
	
	void Update() {
		
		//Size the playback slider during resize.
		if(Screen.width != prevScreenWidth) {
			prevScreenWidth = Screen.width;
			
			playbackSliderWidth = Screen.width - 20;
			
			SizeAnimationListWindow();
		}
		
		//Swap selected arrow back to original using transition from index.
		if(currentIndex != prevCurrentIndex) {
			// When the index changes, the green arrow is swapped back on the next OnGUI through
			// swapArrowBack.
			if(arrowSwapped) {
				arrowSwapped = false;
				swapArrowBack = true;
			}
		}
		
		//Check for done playing clip.
		if(playingClip) {
			CheckAnimationPlayStatus();
		}
		
		//Update changes to disable or enable OMS_Recorder.
		if(playOnNextUpdate) {
			playOnNextUpdate = false;
			
			EnableObjectToRecord(true);			//Enable to apply transform changes to GameObject.
			
			PlayAnimationClip(queuedClipName);
			
		} else if(disableOnNextUpdate) {
			disableOnNextUpdate = false;
			
			EnableObjectToRecord(false);
		}
		
		
		//Hide menu on tap of the ctrl key, press again to show it.
		if(Input.GetKeyUp(hideLeftKey) || Input.GetKeyUp(hideRightKey)) {
			
			//Ignore taps following too quickly.
			if(Time.time - keyPressTime > doubleTapTime) {
				if(userHideDisplay)
					userHideDisplay = false;
				else
					userHideDisplay = true;
			}
			
			keyPressTime = Time.time;
		}
		
		
		//Advance to the next keyframe by pressing the 'tab' key instead of 'Forward' button to reduce errors when adding keyframes.
		if(Input.GetKeyUp(advanceToNextKeyframe)) {
			
			if(Time.time - keyPressTime > doubleTapTime) {
				if(keyframeCount > 0) {
					AdvanceToNextKeyframe();
				}
			}
			
			keyPressTime = Time.time;
		}
	}
	
	void OnGUI() {
		
		//File dialog windows overlap everything if above everything else.
		if(showFileDialogWindow) {
			GUI.skin = fileDialogGUISkin;
			
			// Both windows use ID 0. The clip list window is drawn only while the file dialog is
			// hidden, so the two never share the ID in the same frame.
			windowRect = GUI.Window(0, windowRect, FileDialogWindow, dlgTitle, GUI.skin.GetStyle("window"));
		}
		
		//Use optional or existing GUI skins.
		if(optionalGUISkin != null) {
			GUI.skin = optionalGUISkin;
		} else {
			GUI.skin = null;
		}
		
		//Show errors.
		if(errorStatus == true) {
			if(errorMessage.Length > 0) {
				GUI.Box(new Rect(Screen.width/2-158, Screen.height/2+78, 300, 74), string.Empty);
				GUI.Label(new Rect(Screen.width/2-154, Screen.height/2+82, 292, 72), errorMessageHeader + "\n" + errorMessage);
				if(GUI.Button(new Rect(Screen.width/2+18, Screen.height/2+124, 120, 24), "OK")) {
					errorMessage = "Manual restart required";
				}
				
				//Click anywhere to confirm you read the message.
				if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
					errorMessage = "Manual restart required";
				}
			}
			return;
		}
		
		//User specified hint messages using buttons when conditions aren't met.
		if(hintStatus == true) {

			GUI.Box(new Rect(Screen.width/2-158, Screen.height/2-34, 300, 94), string.Empty);
			GUI.Label(new Rect(Screen.width/2-154, Screen.height/2-30, 292, 72), hintMessage);
			if(GUI.Button(new Rect(Screen.width/2+16, Screen.height/2+32, 120, 24), "OK")) {
				hintStatus = false;
				hintMessage = string.Empty;
			}
			//Click anywhere to confirm you read the message.
			if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
				hintStatus = false;
				hintMessage = string.Empty;
			}
		}
		
		//Until we click on the animation side, the object doesn't restore its original values.
		if(restoreOnMouseClick) {
			if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
				RestoreObjectPosition();
				restoreOnMouseClick = false;
			}
		}
		
		//Hide panel if keyframing done using 'ctrl' key to toggle user preference or for tutorial section,
		//also hide keyframe indicators to allow using keyframes with the viewport for camera animation.
		if(hidePanel == true || hidePanelFromPlayer == true) {
			//Suppress GUI.
			return;
			
		} else if(userHideDisplay == true) {
			
			//Main panel is hidden.
			if(keyframeCount > 0) {
				if(!keyframeIndicatorsHidden) {
					HideKeyframeIndicators(true);
				}
			}
			return;
			
		} else {
			//Restore keyframe indicators.
			if(keyframeIndicatorsHidden == true) {
				HideKeyframeIndicators(false);
			}
		}
		
		
		
		//Animation panel on the left side.
		GUI.enabled = true;
		GUI.Box(new Rect(leftPanelX, leftPanelY, 108, 168), string.Empty);
		GUI.Label(new Rect(leftPanelX + 24, leftPanelY + 2, 100, 20), "Animation");

		//New recording (possibly keyframing from start to finish for a new animation clip).
		if(dataCount > 0 && keyframeCount > 0) {
			// New is enabled only when keyframes exist to discard.
			GUI.enabled = true;
		} else {
			GUI.enabled = false;
		}
		if(GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 24, 100, 20), "New")) {
			keyframeDataAvaiable = false;
			InitializeAnimationDataPreCheck();
		}

		//Repeat tapping generates automatic keyframes.
		if(dataCount == 0 || keyframeCount > 2) {
			GUI.enabled = false;
		} else {
			GUI.enabled = true;
		}
		if(GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 48, 100, 20), "Auto Keyframe")) {
			AutoGenerateKeyframesPrep();
		}
		
		//Preview will preview local and global animations as needed.
		if(keyframeCount > 1) {
			GUI.enabled = true;
		} else {
			GUI.enabled = false;
		}
		if(GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 72, 100, 20), "Preview")) {
			PreviewClip();
		}

		//Save animation (visually changes when a change needs to be saved).
		if(keyframeCount > 0) {
		 	if(animationClipSaved) {
				GUI.enabled = false;
				saveButtonLabel = "Save";
			} else {
				GUI.enabled = true;
				saveButtonLabel = "Save*";
			}
		} else {
			GUI.enabled = false;
			saveButtonLabel = "Save";
		}
		if(GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 96, 100, 20), saveButtonLabel)) {
			SaveButton();
		}
		
		//Save animation as...(visually changes when a change needs to be saved).
		if(keyframeCount > 0) {
			GUI.enabled = true;
			if(animationClipSaved) {
				saveAsButtonLabel = "Save As...";
			} else {
				saveAsButtonLabel = "Save As...*";
			}
		} else {
			GUI.enabled = false;
			saveAsButtonLabel = "Save As...";
		}
		if(GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 120, 100, 20), saveAsButtonLabel)) {
			saveWithoutPrompting = false;
			SaveClip();
		}
		
		//Toggle local/global animation settings.
		GUI.enabled = true;
		localAnimation = GUI.Toggle(new Rect(leftPanelX + 4, leftPanelY + 142, 100, 20), localAnimation, "Local Anim");
		if(localAnimation != prevLocalAnimation) {
			prevLocalAnimation = localAnimation;
			SetupLocalGlobalAnimation();
		}
		
		
		//Keyframe new and existing controls are on the bottom of the interface.
		//Mirrored.
		keyframeButtonX = Screen.width/2 - 50;
		// Example: at width 1000, 450 exceeds 1000 - 426 - 164 = 410, so X becomes 460. At width
		// 1600, 750 does not exceed 1010, so X becomes 800.
		if(keyframeButtonX > Screen.width - 426 - (120 + 40 + 4)) {
			keyframeButtonX = Screen.width - 426 - (100 + 10 + 4);
		} else {
			keyframeButtonX += 50;
		}

		//Bottom of the window.
		keyframeButtonY = Screen.height - 30;
		
		//Currently selected frame is auto-unswapped as index changes by user or via animation.
		if(swapArrowBack) {
			SwapSelectedForKeyframeArrow();
		}
		
		//New keyframe everywhere else.
		GUI.enabled = false;
		if(dataCount > 0) {
			//Currently selected keyframe status is 'keyframeSet'.
			if(currentKeyframe == keyframeNotSet || currentKeyframe == keyframeFromFile) {
				GUI.enabled = true;
			
			//Swap current keyframe arrow and make it green.
			} else {
				if(!swappingDisabled) {
					if(!arrowSwapped) {
						arrowSwapped = true;
						SwapArrowForSelectedArrow(currentIndex, currentPlaybackPosition);
					}
				}
			}
		} else {
			GUI.enabled = false;
		}
		
		//Adds a keyframe at the current index.
		if(GUI.Button(new Rect(keyframeButtonX + 100, keyframeButtonY, 120, 20), "Add Keyframe")) {
			AddKeyframeMarker();
		}
		
		//Remove keyframe if it exists as 'keyframeSet' (OMS_Recorder can store more than one set).
		GUI.enabled = false;
		if(dataCount > 0 && currentKeyframe == keyframeSet) {
			GUI.enabled = true;
			if(!swappingDisabled) {
				if(!arrowSwapped) {
					arrowSwapped = true;
					SwapArrowForSelectedArrow(currentIndex, currentPlaybackPosition);
				}
			}
		} else {
			GUI.enabled = false;
		}
		
		//Remove existing keyframe.
		if(GUI.Button(new Rect(keyframeButtonX - 220, keyframeButtonY, 120, 20), "Remove Keyframe")) {
			RemoveKeyframeMarker(currentIndex);
		}
		
		//Detect keyframe file.
		if(keyframeDataAvaiable == true) {
			if(keyframeCount == 0) {						//Only make available when ready to load data.
				GUI.enabled = true;
				if(GUI.Button(new Rect(160, keyframeButtonY, 180, 20), "Load keyframes from file")) {
					LoadKeyframeDataFromFilePrep();
				}
			}
		}

		//Disable to hide clip animations
		if(!showFileDialogWindow)
		{
			//Turn the GUI back on for the animation list panel.
			GUI.enabled = true;
			
			//On the right side, scroll to pick and play a clip.
			if(!suppressAnimationList) {
				//Update local/global animation string for window title.
				if(animationTarget != null) {
					if(localAnimation) {
						playableLabel = "Local Animations";
					} else {
						playableLabel = "Global Animations";
					}
					clipListWindowRect = GUI.Window(0, clipListWindowRect, AnimationListWindow, playableLabel, GUI.skin.GetStyle("window"));
				}
			}
		}
		
		//Animation data status is 'no change' prior to being added, so if something changes without Saving (manually or automatically), the user
		//is prompted to save before performing any changes to the data.
		if(promptToSave == true) {
			GUI.Box(new Rect(Screen.width/2-142, 150, 318, 56), string.Empty);
			GUI.Label(new Rect(Screen.width/2-104, 154, 225, 24), "Animation clip not saved! Save now?");
			if(GUI.Button(new Rect(Screen.width/2+70, 178, 100, 24), "Save")) {
				promptToSave = false;
				SaveClip();
			}
			if(GUI.Button(new Rect(Screen.width/2-34, 178, 100, 24), "Don't Save")) {
				InitializeAnimationData();
			}
			if(GUI.Button(new Rect(Screen.width/2-138, 178, 100, 24), "Cancel")) {
				initializeAfterSavePrompt = false;	//Add to every cancel area to prevent actions from happening when cancel clicked.
				promptToSave = false;
			}
		}
		
		//Prompt for keyframe interval prior to adding keyframes (auto keyframe operations).
		if(promptForKeyframeInterval == true) {
			GUI.Box(new Rect(Screen.width/2-225, 150, 450, 60), string.Empty);
			//Number desired.
			int desiredKeyframeCount = autoKeyframeCount / autoKeyframeInterval;
			string keyframeString = desiredKeyframeCount.ToString() + " keyframes";
			if(desiredKeyframeCount == 1) {
				keyframeString = "one keyframe";
			}
			//Datapoint or datapoints.
			string datapointString = "datapoint";
			if(autoKeyframeInterval != 1) {
				datapointString = autoKeyframeInterval.ToString() + " datapoints";
			}
			//Show prompt.
			GUI.Label(new Rect(Screen.width/2-204, 152, 450, 24), "Approx. " + keyframeString + " will be generated, one for every " + datapointString);
			//Subtract if broader than left limit.
			if(GUI.Button(new Rect(Screen.width/2-204, 180, 24, 24), "-")) {
				if(autoKeyframeInterval > 1) {
					autoKeyframeInterval--;
				}
			}
			//Add if narrower than right limit.
			if(GUI.Button(new Rect(Screen.width/2-178, 180, 24, 24), "+")) {
				if(autoKeyframeInterval < autoKeyframeCount) {
					autoKeyframeInterval++;
				}
			}
			GUI.Label(new Rect(Screen.width/2-150, 180, 120, 24), " keyframe interval");

			//OK and Cancel buttonw with keyboard 'Enter' option as well.
			if(GUI.Button(new Rect(Screen.width/2+15, 180, 100, 24), "OK")) {
				KeyframeIntervalAccepted();
			}
			if(GUI.Button(new Rect(Screen.width/2+118, 180, 100, 24), "Cancel")) {
				promptForKeyframeInterval = false;
			}
			// The key code is read from any event type, not just key-down, so OK can fire on more
			// than one event for one press.
			if(Event.current.keyCode == KeyCode.Return) {
				KeyframeIntervalAccepted();
			}
		}

		//Indicate something despite 'Hide GUI' being true (very fast operations).
		if(createKeyframeOnSet == true) {
			GUI.Box(new Rect(Screen.width/2, Screen.height/2, 100, 24), "Adding...");
		} else if(loadKeyframeOnSet == true) {
			GUI.Box(new Rect(Screen.width/2, Screen.height/2, 100, 24), "Loading...");
		}
		
		//prevCurrentIndex compared against currentIndex for arrow swapping.
		prevCurrentIndex = currentIndex;
	}
	
	
	
	/// <summary>
	/// Confirmed interval for autokeyframing when the keyframe interval panel is in use.
	/// </summary>
	private void KeyframeIntervalAccepted() {
		promptForKeyframeInterval = false;
		GUI.Box(new Rect(Screen.width/2, Screen.height/2, 100, 24), "Adding...");
		createKeyframeOnSet = true;
		AutoGenerateKeyframe();
	}
	
	
	
	/// <summary>
	/// Clears previous animation data and reinitializes its containers.
	/// </summary>
	private void CreateAnimationClipAndCurves() {
		//Set up the AnimationClip with list of curves.
		clip = new AnimationClip();
		posX = new AnimationCurve();
		posY = new AnimationCurve();
		posZ = new AnimationCurve();
		
		rotX = new AnimationCurve();
		rotY = new AnimationCurve();
		rotZ = new AnimationCurve();
		rotW = new AnimationCurve();
	}
	
	
	
	/// <summary>
	/// Check for saves folders, create if necessary.
	/// Save animation clips to animation folder.
	/// Save resources to resource folder.
	/// </summary>
	private bool CheckSaveAnimationFolders() {
		dlgFullPath = "Assets";
		// Clearing errorStatus here means a successful check also hides an earlier error.
		errorStatus = false;
		
		if(animationFolder == null) {
			errorStatus = true;
			errorMessage = "Assets animation folder not specified (null)";
			return false;
		}
		if(animationFolder.Length == 0) {
			errorStatus = true;
			errorMessage = "Assets animation folder not specified (zero length)";
			return false;
		}
		// dlgFullPath ends up as "Assets/<animationFolder>/Resources". This is the folder the
		// dialog lists and saves into.
		dlgFullPath += "/" + animationFolder;
		if(!CheckFolder(dlgFullPath)) {
			if(!CreateFolder(dlgFullPath)) {
				errorStatus = true;
				errorMessage = "Unable to create animation folder:" + animationFolder;
				return false;
			}
		}
		
		if(resourceFolder == null) {
			errorStatus = true;
			errorMessage = "Assets animation resource folder not specified (null)";
			return false;
		}
		if(resourceFolder.Length == 0) {
			errorStatus = true;
			errorMessage = "Assets animation resource folder not specified (zero length)";
			return false;
		}
		dlgFullPath += "/" + resourceFolder;
		if(!CheckFolder(dlgFullPath)) {
			if(!CreateFolder(dlgFullPath)) {
				errorStatus = true;
				errorMessage = "Unable to create resource folder:" + dlgFullPath;
				return false;
			}
		}
		return true;
	}
	
	
	
	/// <summary>
	/// Checks if data is saved, then resets.
	/// </summary>
	private void InitializeAnimationDataPreCheck() {
		if(animationClipSaved == false) {
			promptToSave = true;
			initializeAfterSavePrompt = true;
			return;
		} else {
			InitializeAnimationData();
		}
	}
	
	public void InitializeAnimationData() {
		//Remove all existing values and markers.
		DisableSelectedArrow();
		RemoveAllKeyframeArrows();
		
		RemoveAllKeyframesFromCurves();
		
		//New animation clip.
		clip = new AnimationClip();
		keyframeCount = 0;
		
		keyframeHashtable.Clear();
		
		dataCount = 0;
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			dataCount = omsRecorder.GetDataCount();
			
			//Retain keyframes when loading from file only.
			if(!keyframeDataAvaiable) {
				omsRecorder.ResetKeyframes();
			}
		}
		
		//New animation clip are blank. Restrictions on arrows can optimize performance.
		firstKeyframe = dataCount;
		lastKeyframe = 0;
		
		promptToSave = false;
		initializeAfterSavePrompt = false;
		
		animationClipSaved = true;
		saveWithoutPrompting = false;
		savedFullPath = string.Empty;
		savedFilename = string.Empty;
		previewChangesMade = false;
		
		currentKeyframe = keyframeNotSet;
		// With -1, the next OnGUI sees a change from currentIndex.
		prevCurrentIndex = -1; //Prevent displaying arrows when in empty space.
		//Added to preclude arrow setting arrowSwapped status when no arrows are shown (only buttons).
		SetDiskIOSaveKeyframeData(false);
	}

	/// <summary>
	/// Arrow functions.
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	/// <param name='playbackPosition'>
	/// Playback position.
	/// </param>
	private void SwapArrowForSelectedArrow(int index, float playbackPosition) {
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			//On a keyframe, swap a new green keyframe arrow into position (or move an existing one).
			if(omsRecorder.GetDataKeyframe(currentIndex) == keyframeSet) {
				
				//Current index is tracked to re-establish scale for arrow. Once set, arrow swapped off at currentIndex.
				goSwappedKeyframeArrow = GameObject.Find(keyframeArrow + index);
				if(goSwappedKeyframeArrow != null) {
					goSwappedKeyframeArrow.guiTexture.enabled = false;	//Only turn off to prevent resource leaks.
				}
				
				//Instantiation of cloned object from resources and positioning within editor time scale.
				if(goSelectedKeyframeArrow == null) {
					goSelectedKeyframeArrow = (GameObject)Instantiate(Resources.Load(selectedKeyframeArrow));
				}
				if(goSelectedKeyframeArrow != null) {
					goSelectedKeyframeArrow.guiTexture.enabled = true;
					
					//Sets keyframe pixelinset values based on UI x and y.
					GUITexture goGUITarget = goSelectedKeyframeArrow.GetComponent<GUITexture>();
					if(goGUITarget != null) {
						goGUITarget.pixelInset = PositionKeyframeArrow(playbackPosition);
					}
				}
				arrowSwapped = true;
			}
		}
	}
	
	private void SwapSelectedForKeyframeArrow() {
		swapArrowBack = false;

		//Turn off selected arrow when moving on to non-keyframe content.
		if(goSelectedKeyframeArrow != null) {
			goSelectedKeyframeArrow.guiTexture.enabled = false;
		}

		//For non-keyframe content, turn on swapped (normal color non-selected) arrows.
		if(goSwappedKeyframeArrow != null) {
			goSwappedKeyframeArrow.guiTexture.enabled = true;
		}
	}
	
	private void DisableSelectedArrow() {
		if(goSelectedKeyframeArrow != null) {
			goSelectedKeyframeArrow.guiTexture.enabled = false;
			
			//Stop checking for swapping arrows.
			arrowSwapped = false;	
		}
	}
	
	
	
	/// <summary>
	/// Auto-generate keyframes instead of tapping at every datapoint (sidestepping the animation recording phase before keyframes are added).
	/// </summary>
	private void AutoGenerateKeyframesPrep() {
		// Auto keyframing needs exactly the start and end keyframes. Their indices give the range
		// that gets filled.
		if(keyframeCount < 2) {
			hintMessage = "A starting and ending keyframe is required to automatically generate keyframes";
			hintStatus = true;
			return;
		}
		if(keyframeCount > 2) {
			hintMessage = "Auto keyframing can only be done with two keyframes";
			hintStatus = true;
			return;
		}
		
		//Provide details about operations (count and user specified interval).
		autoKeyframeCount = lastKeyframe - firstKeyframe;
		autoKeyframeInterval = 1;
		promptForKeyframeInterval = true;
		
		autoIndex = firstKeyframe;
		
		//Set the base values for previous keyframe in which to check for delta values.
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			prevPosition = omsRecorder.GetDataPosition(firstKeyframe);
			prevRotation = omsRecorder.GetDataRotation(firstKeyframe);
		}
	}
	
	/// <summary>
	/// Auto-generates keyframes at a user specified interval between first keyframe and last keyframe set by user.
	/// </summary>
	private void AutoGenerateKeyframe() {
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		// The index moves before it is tested, so the first visited point is firstKeyframe +
		// interval. The loop stops before lastKeyframe, because both end keyframes already exist.
		// Example: first 10, last 40, interval 5 visits 15, 20, 25, 30 and 35.
		autoIndex += autoKeyframeInterval;
		
		//Process keyframes in range specified by user.
		if(autoIndex < lastKeyframe) {
			if(omsRecorder != null && omsRecorder.enabled == true) {
				omsRecorder.SetPlaybackPosition(autoIndex);	//Start procedure for each respective keyframe.
			}
		} else {
			//We're done.
			createKeyframeOnSet = false;
			hintStatus = true;
			if(keyframeCount == 0) {
				hintMessage = "No keyframes were added";
			} else if(keyframeCount == 1) {
				hintMessage = "One keyframe was added";
			} else {
				hintMessage = keyframeCount + " keyframes were added";
			}
			if(omsRecorder != null && omsRecorder.enabled == true) {
				omsRecorder.SetPlaybackPosition(firstKeyframe);
			}
		}
	}
	
	/// <summary>
	/// Compare data and add a new keyframe if there's been a change in values.
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	private bool AddKeyframeDelta(int index) {
		Vector3 currentPosition;
		Quaternion currentRotation;
		
		//Status of keyframe add operation.
		bool added = false;
		
		//Get data values for position and rotation.
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			currentPosition = omsRecorder.GetDataPosition(index);
			currentRotation = omsRecorder.GetDataRotation(index);
			
			//If either have been changed, add a new keyframe.
			if(prevPosition != currentPosition || prevRotation != currentRotation) {
				added = true;
			}
			
			//Set data to be used on next cycle.
			prevPosition = currentPosition;
			prevRotation = currentRotation;
		}
		return added;
	}
	
	
	

	/// <summary>
	/// Loading keyframes from file (via temp data array) into recorded data.
	/// </summary>
	private void LoadKeyframeDataFromFilePrep() {
		
		GUI.Box(new Rect(Screen.width/2, Screen.height/2, 100, 24), "Loading...");
		
		keyframeDataAvaiable = false;
		tempKeyframe.Clear();
		
		//Find all values that are keyframes.
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			for(int i = 0; i < dataCount; i++) {
				if(omsRecorder.GetDataKeyframe(i) == keyframeFromFile) {
					tempKeyframe.Add(i);	//Take a copy of the keyframes in memory.
				}
			}
		}
		
		//Meet up outside of the loop with index++ and track next time when index = tempData.Count.
		autoIndex = -1;
		loadKeyframeOnSet = true;
		LoadKeyframeDataFromFile();
	}
	
	private void LoadKeyframeDataFromFile() {

		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		// This steps through the collected indices one per SetCurrentIndex callback. When the list
		// is exhausted, the playback position is reset to 0 and the first/last range is rebuilt
		// from the hashtable.
		autoIndex++;
		
		if(autoIndex < tempKeyframe.Count) {
			if(omsRecorder != null && omsRecorder.enabled == true) {
				omsRecorder.SetPlaybackPosition(tempKeyframe[autoIndex]);	//Start procedure for each respective keyframe.
			}
		} else {
			//We're done.
			loadKeyframeOnSet = false;
			hintStatus = true;
			if(keyframeCount == 0) {
				hintMessage = "No keyframes were added";
			} else if(keyframeCount == 1) {
				hintMessage = "One keyframe was added";
			} else {
				hintMessage = keyframeCount + " keyframes were added";
			}
			if(omsRecorder != null && omsRecorder.enabled == true) {
				omsRecorder.SetPlaybackPosition(0);
			}
			// CheckFirstAndLast is skipped while loading, so the range must be recomputed once at
			// the end.
			RecheckFirstAndLast();
			
			//Clear the temp data.
			tempKeyframe.Clear();
		}
	}
	
	
	
	
	/// <summary>
	/// Saving: Before AddKeyFrames() or AddCurves() are called to label and store data, the user is prompted to save (custom dialog) or quick-save given a preexisting Asset path + animation name.
	/// </summary>
	private void SaveButton() {
		//Save without saving as (copy of data saved on disk).
		if(savedFilename.Length > 0) {
			dlgFullPath = savedFullPath;
			dlgFilename = savedFilename;
			saveWithoutPrompting = true;
		}
		SaveClip();
	}
	
	private void SaveClip() {
		//For local animations, set the intended AnimationClip target object to mirror the position and rotation of the gameObject recorded.
		if(localAnimation) {
			OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
			if(omsRecorder != null && omsRecorder.enabled == true) {
				Vector3 p = omsRecorder.GetDataPosition(firstKeyframe);
				Quaternion r = omsRecorder.GetDataRotation(firstKeyframe);
				animationTarget.transform.position = p;
				animationTarget.transform.rotation = r;
			}
		}
		// Order matters here: keys go into the curves, the curves go onto the clip, and then the
		// file step runs.
		AddKeyFrames();
		AddCurves();
		SaveToAssetDatabase();
		
		//Update animation clip list in every case.
		GetListOfAnimationClips();
		
		//Remove local animation switch parent setting (done in AddKeyFrames so cleared here if there).
		if(localAnimation)
			playbackObject.transform.parent = null;
	}
	
	private void PreviewClip() {
		//Play the preview clip if nothing changed, otherwise save a new preview first.
		if(previewChangesMade == false) {
			if(localAnimation) {
				PlayAnimation(previewLocalShortFilename);
			} else {
				PlayAnimation(previewGlobalShortFilename);
			}
		} else {
			previewMode = true;
			SaveClip();
		}
	}
	
	/// <summary>
	/// Adds currentIndex's position to GameObject keyframe list, adds a new animation clip if it's the first time.
	/// </summary>
	private void AddKeyframeMarker() {
		if(keyframeCount == 0) {
			FirstKeyframeCheck();
		}
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			omsRecorder.SetDataKeyframe(currentIndex, keyframeSet);
			keyframeCount++;

			SetDiskIOSaveKeyframeData(true);
			
			animationClipSaved = false;
			previewChangesMade = true;
			
			currentKeyframe = keyframeSet;
			
			// Hashtable.Add throws on a key that already exists. The Add button is only enabled
			// when the current point is not already a set keyframe, which keeps keys unique.
			keyframeHashtable.Add(currentIndex, 0);
			AddKeyframeArrow(keyframeArrow, currentIndex);
						
			//Check for new first or last keyframe
			if(!createKeyframeOnSet && !loadKeyframeOnSet) {
				SwapArrowForSelectedArrow(currentIndex, currentPlaybackPosition);
				CheckFirstAndLast(currentIndex);
			}
		}
	}
	
	private void FirstKeyframeCheck() {
		//What if a set of keyframes is available but not loaded and our user fills in a new datapoint (e.g., 2/2 keyframes existing changed to 3/3)
		if(keyframeDataAvaiable) {
			keyframeDataAvaiable = false;
			
			//Reset keyframes, load from file is possible if asked for.
			OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
			if(omsRecorder != null && omsRecorder.enabled == true) {
				omsRecorder.ResetKeyframes();
			}
		}
	}
	
	/// <summary>
	/// Adds the keyframes stored in the hashtable to the animation curves.
	/// </summary>
	private void AddKeyFrames() {
		Vector3 p;
		Quaternion r;
		float time;
		float firstTime = 0;
		int index = 0;
		
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			// Curve times are made relative to the first keyframe so the clip starts at 0.
			// Example: first keyframe at 2.5 s and a key at 4.0 s gives a key time of 1.5.
			firstTime = omsRecorder.GetDataTime(firstKeyframe);
			
			// Hashtable order is unspecified. AnimationCurve.AddKey places keys by time, so the
			// insertion order does not matter.
			IDictionaryEnumerator enumerator = keyframeHashtable.GetEnumerator();
			while(enumerator.MoveNext()) {
				if(int.TryParse(enumerator.Key.ToString(), out index)) {
					p = omsRecorder.GetDataPosition(index);
					r = omsRecorder.GetDataRotation(index);
					time = omsRecorder.GetDataTime(index) - firstTime;
					
					// For local clips, the stored world pose is put on playbackObject and then
					// read back under animationTarget. This gives the values relative to that
					// target.
					if(localAnimation) {
						//Detach playbackObject from its parent to set world values.
						playbackObject.transform.parent = null;
						
						//Set playbackObject to old values.
						playbackObject.transform.position = p;
						playbackObject.transform.rotation = r;
						
						//Re-establish parent for localPosition and localRotation values.
						playbackObject.transform.parent = animationTarget.transform;
						
						//Set the values relative to parent (parent-relative values).
						float px = playbackObject.transform.position.x;
						float py = playbackObject.transform.position.y;
						float pz = playbackObject.transform.position.z;
						p = animationTarget.transform.InverseTransformPoint(px, py, pz);
						r = playbackObject.transform.localRotation;
					}
					
					AddKeyframeToCurve(p, r, time);
				}
			}
		}
	}
	
	private void AddKeyframeToCurve(Vector3 position, Quaternion rotation, float time) {
		posX.AddKey(time, position.x);
		posY.AddKey(time, position.y);
		posZ.AddKey(time, position.z);
		
		rotX.AddKey(time, rotation.x);
		rotY.AddKey(time, rotation.y);
		rotZ.AddKey(time, rotation.z);
		rotW.AddKey(time, rotation.w);
	}
	
	private void RemoveKeyframeMarker(int index) {
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
						
			//Set value to non-keyframe value and update keyframe count and hashtable.
			omsRecorder.SetDataKeyframe(index, keyframeNotSet);
			currentKeyframe = keyframeNotSet;
			keyframeHashtable.Remove(index);
			RemoveKeyframeArrow(keyframeArrow, index);
			DisableSelectedArrow();
			keyframeCount--;
			
			previewChangesMade = true;
			// With no keyframes left there is nothing to save, so the clip counts as saved and
			// OMS_DiskIO is told there is no keyframe data.
			if(keyframeCount == 0) {
				SetDiskIOSaveKeyframeData(false);
				animationClipSaved = true;
			} else {
				SetDiskIOSaveKeyframeData(true);
				animationClipSaved = false;
			}
			
			//Check for new first or last keyframe
			RecheckFirstAndLast();
		}
	}
	
	private void RemoveKeyframeFromCurves(float time) {
		int count = 0;
		bool found = false;
		// This searches only the first keyframeCount keys of posX for an exact time match. On a
		// match, it removes that index from all seven curves and lowers keyframeCount.
		while((count < keyframeCount) && found == false) {
			if(posX[count].time == time) {
				found = true;
				keyframeCount--;
				posX.RemoveKey(count);
				posY.RemoveKey(count);
				posZ.RemoveKey(count);
				rotX.RemoveKey(count);
				rotY.RemoveKey(count);
				rotZ.RemoveKey(count);
				rotW.RemoveKey(count);
			}
			count++;
		}
		if(found == false) {
			errorStatus = true;
			errorMessage = "Unable to remove keyframe based on time";
		}
	}
	
	private void RemoveAllKeyframesFromCurves() {
		// Keys are removed from the end so the remaining indices stay valid. All seven curves are
		// cleared using the key count of posX, so they must always hold the same number of keys.
		for(int i = posX.length-1; i >= 0; i--) {
			posX.RemoveKey(i);
			posY.RemoveKey(i);
			posZ.RemoveKey(i);
			rotX.RemoveKey(i);
			rotY.RemoveKey(i);
			rotZ.RemoveKey(i);
			rotW.RemoveKey(i);
		}
	}
	
	private void AddCurves()
	{
		// An empty relativePath binds the curves to the object carrying the Animation. In local
		// mode, the path is objectToRecordName, a child of the local empty.
		clip.SetCurve(relativePath, typeof(Transform), "m_LocalPosition.x", posX);
		clip.SetCurve(relativePath, typeof(Transform), "m_LocalPosition.y", posY);
		clip.SetCurve(relativePath, typeof(Transform), "m_LocalPosition.z", posZ);
		
		clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.x", rotX);
		clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.y", rotY);
		clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.z", rotZ);
		clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.w", rotW);
	}
	
	private void SaveToAssetDatabase() {		
		errorStatus = false;
		string defaultFilename = string.Empty;

		if (CheckSaveAnimationFolders()) {
			// Preview saves always use the fixed filenames and never open the dialog.
			if(previewMode) {

				//Preview clips use fixed filenames.
				if(localAnimation) {
					dlgFilename = previewLocalFilename;
				} else {
					dlgFilename = previewGlobalFilename;
				}
				SaveSelectedFile();
			} else {
				//Normal.
				if(saveWithoutPrompting) {
					SaveSelectedFile();
				} else {
					//Default filename displayed in dialog box.
					if(localAnimation) {
						defaultFilename = objectToRecordName + "LocalAnim";
					} else {
						defaultFilename = objectToRecordName + "GlobalAnim";
					}
					
					//Check for existing filenames.
					dlgFilename = CheckExistingFilenames(defaultFilename);
					
					//Open file save dialog box.
					CreateListOfFiles();
					windowRect = new Rect(Screen.width/2-fileDialogWidth/2, 50, fileDialogWidth, fileDialogHeight);
					showFileDialogWindow = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Finds a numbered default filename that does not exist yet.
	/// </summary>
	private string CheckExistingFilenames(string defaultFilename) {
		bool zeroFile = true;
		int count = 1;
		
		string newFilename = string.Empty;
		
		//Check against the known animation clips first.
		while(count < (animationClipCount + 1) && zeroFile) {
			newFilename = defaultFilename + count;
			if((animationClipList[count-1] != newFilename) && (CheckFile(dlgFullPath + "/" + newFilename + ".anim") == false)) {
				zeroFile = false;
				defaultFilename = newFilename + ".anim";
			}
			count++;
		}
		
		//Check for numeric suffix on filenames for file management (file 1, 2 and 3, etc).
		while(zeroFile) {
			newFilename = defaultFilename + count;
			if(CheckFile(dlgFullPath + "/" + newFilename + ".anim") == false) {
				zeroFile = false;
				defaultFilename = newFilename + ".anim";
			}
			count++;
		}
		
		return defaultFilename;
	}
	
	private void SaveSelectedFile() {
		showFileDialogWindow = false;
		
		//Get rid of possible ".anim" creator irregularities.
		string shortFilename = dlgFilename.Replace(".anim", string.Empty);
		shortFilename = shortFilename.Replace(".ANIM", string.Empty);
		shortFilename = shortFilename.Replace(".Anim", string.Empty);

		//Save from the selected filename without extension.
		clip.name = shortFilename;
		
		hintStatus = true;
		hintMessage = "Animations are not saved outside of the Unity Editor";
		
		// The curves and the clip are reset after each save, so the next save rebuilds them from
		// the hashtable. Keyframes themselves survive.
		RemoveAllKeyframesFromCurves();
		clip = new AnimationClip();
		
		// A preview save leaves the saved state and path alone. Only a real save records the path
		// and name for the quick Save button.
		if(previewMode) {
			previewMode = false;
			previewChangesMade = false;
			hintStatus = true;
			hintMessage = "Animations cannot be previewed outside of the Unity Editor";
		} else {
			animationClipSaved = true;
			savedFullPath = dlgFullPath;
			savedFilename = dlgFilename;
			saveWithoutPrompting = false;
			GetListOfAnimationClips();
		}
	}
	
	private void AppendToClipManagerLog(string objectName, string clipName) {
		// This opens in append mode and writes two lines per entry: the object name, then the clip
		// name.
		StreamWriter sw = new StreamWriter(dlgFullPath + "/OMS_ClipManager.log", true);
		if(sw == null) {
			errorStatus = true;
			errorMessage = "Unable to create Clip Manager log file";
			return;
		}
		
		sw.WriteLine(objectName);
		sw.WriteLine(clipName);
		sw.Close();
	}
	
	/// <summary>
	/// Check for folder at specified path.
	/// </summary>
	private bool CheckFolder(string fullPath)
	{
		bool success = true;
		if (System.IO.Directory.Exists(fullPath) == false) {
			success = false;
		} 
		return success;
	}

	private bool CreateFolder(string fullPath)
	{
		bool success = true; 
		System.IO.Directory.CreateDirectory(fullPath);
		if (System.IO.Directory.Exists(fullPath) == false) {
			success = false;
		} 
		return success;
	}
	
	/// <summary>
	/// Check for filename existence at specified path.
	/// </summary>
	private bool CheckFile(string fullPath)
	{
		bool success = true;
		if (System.IO.File.Exists(fullPath) == false) {
			success = false;
		} 
		return success;
	}
	
	/// <summary>
	/// Keyframe arrow management.
	/// </summary>
	private GameObject AddKeyframeArrow(string arrowName, int currentIndex)
	{
		//Doesn't waste time looking for the empty every time.
		if(keyframeEmpty == null) {
			keyframeEmpty = new GameObject();
			keyframeEmpty.name = "OMS_Keyframes";
		}
		
		//Instantiation of cloned object.
		GameObject keyframeArrow = (GameObject)Instantiate(Resources.Load(arrowName));
		GUITexture goGUITarget = null;
		if(keyframeArrow != null) {
			// The arrow name is arrowName plus the index. RemoveKeyframeArrow and
			// SwapArrowForSelectedArrow find it again by that name.
			keyframeArrow.name = arrowName + currentIndex;
			
			//Set keyframe pixelinset values based on UI x and y.
			goGUITarget = keyframeArrow.GetComponent<GUITexture>();
			if(goGUITarget != null) {
				goGUITarget.pixelInset = PositionKeyframeArrow(currentPlaybackPosition);
				goGUITarget.transform.parent = keyframeEmpty.transform;	//Puts new child gameobject into Hierarchy editor path (!!!).
			}
		}
		return keyframeArrow;
	}
	
	/// <summary>
	/// Computes the pixel inset of a keyframe arrow so that it lines up with the playback slider thumb,
	/// taking the left and right padding of the horizontal scrollbar thumb into account.
	/// </summary>
	/// <returns>
	/// Keyframe pixel inset rect.
	/// </returns>
	/// <param name='playbackPosition'>
	/// Slider position from (0) to (dataCount).
	/// </param>
	private Rect PositionKeyframeArrow(float playbackPosition) {
		//Copy padding for left and right position.
		RectOffset padding = GUI.skin.horizontalScrollbarThumb.padding;
		
		//Consolidate scrollbar thumb length (left and right padding removes click/drag area but not width).
		float thumb = playbackSliderWidth - padding.left - padding.right;

		//Compute scrollbar thumb length per unit.
		float scale = (float)(playbackSliderWidth - padding.left - padding.right) / (float)dataCount;

		//Increment position value based on scaled thumb, using padding to reach keyframes in 1-pixel precision.
		float sliderPosition = playbackPosition * scale;
		// Example: playbackSliderWidth 780, paddings 6 and 6, dataCount 100, playbackPosition 50
		// gives thumb 768 and scale 7.68, so 384. Then 384 + 10 + 3 - (384/768) = 396.5 pixels.
		// The subtracted term runs from 1 at the left end down to 0 at the right end.
		sliderPosition += 10 + padding.left / 2f - (thumb - sliderPosition) / thumb * 1;
				
		//Capture result in rectangle and return.
		Rect r = new Rect(sliderPosition, 57, 9, 13);

		return r;
	}
	
	private void RemoveKeyframeArrow(string arrowName, int index)
	{
		GameObject keyframeArrow = GameObject.Find(arrowName + index);
		if(keyframeArrow != null) {
			DestroyObject(keyframeArrow);
		} else {
			errorStatus = true;
			errorMessage = "Unable to remove arrow (destroy)";
		}
	}

	private void RemoveAllKeyframeArrows()
	{
		// Destroying the parent also removes every arrow under it. The field is cleared so
		// AddKeyframeArrow makes a new parent.
		Destroy(keyframeEmpty);	//Destroys all children arrows as well.
		keyframeEmpty = null;	//Addresses nullRef error. Both need to happen separately to go forward with system performance.
	}

	private bool SetupLocalGlobalAnimation() {
		previewChangesMade = true;
		
		//Check for existing gameobjects to change data.
		if(objectToRecord == null || playbackObject == null) {
			GetRecordPlaybackObjects();
		}
		
		//Note: An animation's reference in the hierarchy of game objects
		//indicates which object in the hierarchy the animation is applied to.

		// CheckAnimationPlayStatus puts this parent back after a local clip plays.
		prevParent = objectToRecord.transform.parent;
		
		//Implemented differently due to local - localPosition/localRotation intracacies and messy sequence of steps otherwise.
		if(localAnimation) {
			if(localAnimationEmpty == null) {
				localAnimationEmpty = new GameObject();
				localAnimationEmpty.name = objectToRecordName + "AnimationEmpty";
			}
			animationTarget = localAnimationEmpty;
			relativePath = objectToRecordName;
		} else {
			animationTarget = objectToRecord;
			relativePath = string.Empty;
		}
		
		animationTargetAnim = animationTarget.GetComponent<Animation>();
		if(animationTargetAnim != null) {
			if(animationTargetAnim.enabled == false) {
				animationTargetAnim.enabled = true;
			}
		} else {
			//Add animation component.
			animationTargetAnim = animationTarget.AddComponent<Animation>();
			if(animationTargetAnim == null) {
				errorStatus = true;
				errorMessage = "Could not add Animation object to animation target";
				return false;
			}
		}
		
		if(animationTargetAnim != null) {
			// The clip must not start by itself. Playback is started only through
			// PlayAnimationClip.
			animationTargetAnim.playAutomatically = false;
		}
		
		GetListOfAnimationClips();
		
		return true;
	}
	
	private bool GetRecordPlaybackObjects() {
		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder == null) {
			errorStatus = true;
			errorMessage = "OMS_Recorder is null";
			return false;
		}
		if(omsRecorder.enabled == false) {
			errorStatus = true;
			errorMessage = "OMS_Recorder not enabled";
			return false;
		}
		
		objectToRecord = omsRecorder.GetObjectToRecord();
		if(objectToRecord == null) {
			errorStatus = true;
			errorMessage = "objectToRecord not specified in OMS_Recorder";
			return false;
		}
		objectToRecordName = objectToRecord.name;			//Sets up relativePath as well.
		
		playbackObject = omsRecorder.GetPlaybackObject();
		if(playbackObject == null) {
			errorStatus = true;
			errorMessage = "playbackObject not specified in OMS_Recorder";
			return false;
		}
		return true;
	}
	
	private void GetListOfAnimationClips() {
		animationClipCount = 0;
		animationClipList.Clear();
		
		SizeAnimationListWindow();
	}
	
	private void SizeAnimationListWindow() {
		int height = Screen.height - clipListPanelPosY - 208;
		// Example: screen height 768 gives 768 - 200 - 208 = 360, and the height never goes below
		// 100.
		if(height <= 100) {
			height = 100;
		}
		clipListWindowRect = new Rect(Screen.width - clipsListButtonWidth - 54, clipListPanelPosY - 26, clipsListButtonWidth + 48, height);	//Full height.
	}
	
	private void PlayAnimation(string clipName) {
		restoreOnMouseClick = true;
		
		//Restore object except for local animation on mouse click
		restorePosition = objectToRecord.transform.position;
		restoreRotation = objectToRecord.transform.rotation;

		//Parent the object to the animation target for local animations.
		if(localAnimation) {
			objectToRecord.transform.parent = animationTarget.transform;
		}

		//Play clip now unless it is queued for the next update.
		if(playOnNextUpdate == false) {
			PlayAnimationClip(clipName);
		}
	}
	
	private void PlayAnimationClip(string clipName) {
		playingClip = true;
		
		// GetClip is checked first so Play is never called with a name the Animation does not
		// hold.
		if(animationTarget.animation.GetClip(clipName) && !animationTargetAnim.Play(clipName))
		{
		}
	}
	
	/// <summary>
	/// Only triggers on playback completion while active in the GUI panel.
	/// </summary>
	private void CheckAnimationPlayStatus() {
		if(animationTargetAnim.isPlaying == false) {
			playingClip = false;
			
			//restore parent setting from 'localAnimation' usage if so configured.
			if(localAnimation) {
				objectToRecord.transform.parent = prevParent;
			}
			
			if(neverShowMessageAgain_01 == false) {
				hintStatus = true;
				hintMessage = "Click anywhere inside the window to restore object's last position";
				neverShowMessageAgain_01 = true;
			}
		}
	}

	/// <summary>
	/// Tracks whether the object to record was activated for playback.
	/// </summary>
	/// <param name='enable'>
	/// If set to <c>true</c> enable.
	/// </param>
	private void EnableObjectToRecord(bool enable) {
		objectToRecordActivated = enable;
	}
	
	/// <summary>
	/// Restores the object position when playback stops for one last time.
	/// </summary>
	private void RestoreObjectPosition() {
		objectToRecord.transform.position = restorePosition;
		objectToRecord.transform.rotation = restoreRotation;
		
		// The disable is done a frame later through Update, and only if playback enabled the
		// object.
		if(objectToRecordActivated == true) {
			disableOnNextUpdate = true;
		}
	}



	/// <summary>
	/// Recheck the first and last keyframes in the list for keeping effort level low on converting animation clips into videos (specific keyframe ranges can be time-saving).
	/// </summary>
	private void RecheckFirstAndLast() {
		int keyframeIndex = 0;
		
		//Set beginners.
		firstKeyframe = dataCount;
		lastKeyframe = 0;
		
		//Enumerate and apply if valid.
		IDictionaryEnumerator enumerator = keyframeHashtable.GetEnumerator();
		while(enumerator.MoveNext()) {
			if(int.TryParse(enumerator.Key.ToString(), out keyframeIndex)) {
				if(keyframeIndex < firstKeyframe) {
					firstKeyframe = keyframeIndex;
				}
				if(keyframeIndex > lastKeyframe) {
					lastKeyframe = keyframeIndex;
				}
			}
		}
	}
	
	/// <summary>
	/// Widens the first/last keyframe range to include the given index.
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	private void CheckFirstAndLast(int index) {
		//Set the first and last keyframes found in the hash table.
		if(index < firstKeyframe) {
			firstKeyframe = index;
		}
		if(index > lastKeyframe) {
			lastKeyframe = index;
		}
	}
	



	/// <summary>
	/// Animation list management.
	/// </summary>

	/// <summary>
	/// Create a list of files in the chosen directory.
	/// </summary>
	private void CreateListOfFiles() {
		//Make a scrollable list that shows all my available saved game files in the chosen animation folder.
		fileList = Directory.GetFiles(dlgFullPath);
		scrollPosition = Vector2.zero;
		
		//Clear the filename list, strip the path(s) from each full filename, and add just the filename to the new quick list.
		filenameList.Clear();
		foreach(string file in fileList) {
			string[] splitNames = file.Split('\\', '/');
			filenameList.Add(splitNames[splitNames.Length-1]);
		}
	}
	
	private void FileDialogWindow(int windowID) {
		//Labels inside the window contents
		GUIStyle filenameStyle = GUI.skin.GetStyle("filenameList");
		
		//Adding cursor color (black). Visibility intermittent with existing skins.
		GUI.skin.settings.cursorColor = Color.black;
		
		//Save dialog.
		GUILayout.BeginVertical();
		
		//Paths.
		GUILayout.BeginHorizontal();
		GUILayout.Label("Path:",  GUILayout.Width(60));
		GUILayout.Label(dlgFullPath + "/");
		GUILayout.EndHorizontal();
		
		//File selections.
		GUILayout.BeginHorizontal();
		GUILayout.Space(70);		
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(fileDialogWidth - 108), GUILayout.Height(200));
		for(int i = 0; i < filenameList.Count; i++) {
			// Preview files are left out so they cannot be picked as a save target.
			if(filenameList[i] != previewLocalFilename && filenameList[i] != previewGlobalFilename) {
				GUILayout.Label(filenameList[i], filenameStyle);
				//Fix mouse drag bug and single click navigation.
				if (GUILayoutUtility.GetLastRect().Contains (Event.current.mousePosition) && Event.current.type == EventType.MouseDown) {
					dlgFilename = filenameList[i];
				}
			}
		}				
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
	
		//Filename.
		GUILayout.BeginHorizontal();
		GUILayout.Label("Filename:",  GUILayout.Width(60));
		dlgFilename = GUILayout.TextField(dlgFilename, 255);
		GUILayout.EndHorizontal();
		
		//Action buttons
		GUILayout.BeginHorizontal();
		GUILayout.Space(200 + fileDialogWidth - 480);
		if(GUILayout.Button("Save")){
		    if(dlgFilename.Length > 0) {
		        SaveSelectedFile();
				// This finishes a New that was waiting on the save prompt.
				if(initializeAfterSavePrompt == true) {
					InitializeAnimationData();
				}
	        }
	    }
		if(GUILayout.Button("Cancel"))
	    {
			showFileDialogWindow = false;
			initializeAfterSavePrompt = false;
	    }
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUI.DragWindow();
	}
	
	/// <summary>
	/// Animation listing (blue menu box).
	/// </summary>
	/// <param name='windowID'>
	/// Window I.
	/// </param>
	private void AnimationListWindow(int windowID) {
		GUILayout.BeginVertical();
						
		//Fit scrollview height to the window.
		int scrollHeight = Screen.height - clipListPanelPosY - 208 - 46;
		// Example: at height 768 the scroll area is 360 - 46 = 314. With no clips, it shrinks to
		// 20.
		if(scrollHeight < 20 || animationClipCount == 0) {
			scrollHeight = 20;
		}
		clipListScrollPosition = GUILayout.BeginScrollView(clipListScrollPosition, GUILayout.Width(clipsListButtonWidth + 18), GUILayout.Height(scrollHeight));
		for(int i=0; i<animationClipCount; i++) {
			//Where animationClipList[i] is simple, readable label beginning with Object Name
			if(GUILayout.Button(animationClipList[i])) {
				PlayAnimation(animationClipList[i]);
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		GUI.DragWindow();
	}
	
	
	
	
	/// <summary>
	/// Method for communicating with OMS_DiskIO.
	/// </summary>
	/// <param name='status'>
	/// If set to <c>true</c> status.
	/// </param>
	private void SetDiskIOSaveKeyframeData(bool status) {
		// Loading from file does not notify OMS_DiskIO, so that data is not flagged as changed.
		if(loadKeyframeOnSet) {	//Don't set status if loading keyframes from file.
			return;
		}

		OMS_DiskIO omsDiskIO = GetComponent<OMS_DiskIO>();
		if(omsDiskIO != null && omsDiskIO.enabled == true) {
			omsDiskIO.KeyframeDataUpdated(status);
		}
	}
	
	/// <summary>
	/// Track whether the keyframe markers are hidden.
	/// </summary>
	/// <param name='hide'>
	/// If set to <c>true</c> hide.
	/// </param>
	private void HideKeyframeIndicators(bool hide) {
		keyframeIndicatorsHidden = hide;
	}
	
	/// <summary>
	/// Advance current time to next available keyframe, or to the first keyframe when outside the keyframe range.
	/// </summary>
	private void AdvanceToNextKeyframe() {
		bool forwardFound = false;
		
		//Arrow swapping doesn't work super well with shortcut keys.
		if(arrowSwapped) {
			SwapSelectedForKeyframeArrow();
		}

		OMS_Recorder omsRecorder = GetComponent<OMS_Recorder>();
		if(omsRecorder != null && omsRecorder.enabled == true) {
			
			//Start over when an entire data set is checked.
			if(currentIndex < firstKeyframe || currentIndex >= lastKeyframe || (currentIndex == dataCount - 1)) {
				arrowSwapped = false;
				omsRecorder.SetPlaybackPosition(firstKeyframe);
			} else {
				//Loop over all available options forward only.
				for(int i = currentIndex + 1; forwardFound == false && i <= lastKeyframe && i < dataCount; i++) {
					if(omsRecorder.GetDataKeyframe(i) == keyframeSet) {
						arrowSwapped = false;
						omsRecorder.SetPlaybackPosition(i);
						forwardFound = true;
					}
				}
			}
		}
	}





	/// <summary>
	/// Setters and Getters - Public Methods.
	/// </summary>

	/// <summary>
	/// Tells the game whether or not to draw the animation list (e.g., for tutorial panel).
	/// </summary>
	public void SuppressAnimationList(bool status) {
		suppressAnimationList = status;
	}

	/// <summary>
	/// Raw index retrieval from OMS_Recorder via OMS_RecAnimator.
	/// </summary>
	/// <param name='index'>
	/// Index from OMS_Recorder script.
	/// </param>
	/// <param name='keyframe'>
	/// Was the keyframe retrieved from OMS_Recorder script as a keyframe or non-keyframe.
	/// </param>
	/// <param name='playbackPosition'>
	/// Where in the 'Playback' slider was this data value located.
	/// playbackPosition is always used to scale and place arrows.
	/// </param>
	public void SetCurrentIndex(int index, int keyframe, float playbackPosition) {
		// This is the callback that keeps auto keyframing and loading from file going. Each call
		// with one of the two flags set tests the point, adds a marker if needed, and then asks
		// for the next position. A run goes on only while SetCurrentIndex keeps being called with
		// a flag still set.
		currentIndex = index;
		currentKeyframe = keyframe;
		currentPlaybackPosition = playbackPosition;
		
		//Keyframe from autogeneration:
		if(createKeyframeOnSet == true) {
			
			//Check for deltas.
			if(AddKeyframeDelta(currentIndex)) {
				AddKeyframeMarker();
			}

			AutoGenerateKeyframe();
			
		} else if(loadKeyframeOnSet == true) {

			//Every stored keyframe is restored, also one that holds the pose of the one before (a pause).
			AddKeyframeMarker();
			
			LoadKeyframeDataFromFile();
		}
	}
	
	/// <summary>
	/// Disables swapping keyframes from another source.
	/// </summary>
	/// <param name='disableSwapping'>
	/// If set to <c>true</c> disables swapping arrow keyframes.
	/// </param>
	public void DisableSwapping(bool disableSwapping) {
		swappingDisabled = disableSwapping;
		
		//Swap arrow back (no source to track it).
		if(disableSwapping) {
			if(arrowSwapped) {
				SwapSelectedForKeyframeArrow();
			}
		}
	}
	
	/// <summary>
	/// Hide or show the GUI panel for OMS_RecAnimator from another script.
	/// </summary>
	/// <param name='hide'>
	/// If set to <c>true</c> the panel is hidden.
	/// </param>
	public void HidePanel(bool hide) {
		hidePanel = hide;
	}
	
	/// <summary>
	/// OMS_RecAnimator only animates one set, therefore one file can be assumed.
	/// </summary>
	/// <returns>
	/// The save status.
	/// </returns>
	public bool IsDataSaved() {
		return animationClipSaved;
	}
	
	/// <summary>
	/// Sets up OMS_RecAnimator to load keyframe values from file.
	/// </summary>
	/// <param name='dataAvailable'>
	/// If set to <c>true</c> data available.
	/// </param>
	public void KeyframeDataAvailable(bool dataAvailable) {
		keyframeDataAvaiable = dataAvailable;
	}
}
