/*
 * Turns recorded motion into Unity animation clips through an on-screen panel for marking
 * keyframes along the playback of a sibling OMS_Mixer. SetCurrentIndex receives each new playback
 * index. The Add and Remove Keyframe buttons mark or unmark that index in three places:
 * keyframeHashtable, the mixer (via SetDataKeyframe) and a GUITexture arrow above the slider.
 * Auto-keyframing and loading keyframes from file run as loops: each step moves the mixer's
 * playback position, and the next SetCurrentIndex call adds a marker and asks for the following
 * step. Saving walks each parent recorder and its "OMS_Child" children, turns the marked indices
 * into position and quaternion curves on a fresh clip, and names the clip with a counter kept in a
 * text file. Any failure sets errorStatus, after which OnGUI draws only the error box.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class OMS_MixerAnimator : MonoBehaviour
{
    //User options following start() are modifiable at run-time, 
    //all others will definitely cause problems if changed at runtime
    public GUISkin optionalGUISkin;
    public GUISkin fileDialogGUISkin;

    private GameObject objectToRecord;
    private GameObject playbackObject;

    private GameObject animationTarget; //the object to create the animation on
    public GameObject localAnimationEmpty; //reference to instance of Empty object for local animation

    private Animation animationTargetAnim; //reference to animation component
    private AnimationClip clip; //reference to AnimationClip used in animation

    private AnimationCurve posX, posY, posZ; //animation position curve
    private AnimationCurve rotX, rotY, rotZ, rotW; //animation quaternion curve

    private int leftPanelX = 6, leftPanelY = 108; //pixel position of left-hand edit window
    private string errorMessageHeader = "Object Motion Stuomsmio Mixer Animator Error:";

    private bool localAnimation; //flag to record location of animation (world or local)

    private Vector3 restorePosition; //for temp storage of object's position
    private Quaternion restoreRotation; //for temp storage of object's rotation

    private string relativePath = string.Empty; //path to the recorded object

    private string objectToRecordName = string.Empty;

    /// <summary>
    /// Marker codes stored per data index in the mixer through SetDataKeyframe and read back with
    /// GetDataKeyframe; currentKeyframe holds one of these for the current index.
    /// </summary>
    private int keyframeSet = 1;
    private int keyframeCount = 0;
    private int keyframeNotSet = 0;
    /// <summary>
    /// Marks an index whose keyframe came from saved session data and has not yet been turned into
    /// a marker here.
    /// </summary>
    private int keyframeFromFile = -1;
    /// <summary>
    /// Lowest and highest marked data index. They are reset to dataCount and 0 so that any real
    /// index replaces them on the first comparison.
    /// </summary>
    private int firstKeyframe = 0;
    private int lastKeyframe = 0;
    /// <summary>
    /// Number of data points between the two keyframes that bound auto-keyframing; the interval is
    /// how many points to step between generated keyframes.
    /// </summary>
    private int autoKeyframeCount = 0;
    private int autoKeyframeInterval = 1;

    private bool promptForKeyframeInterval;

    private bool createKeyframeOnSet;

    /// <summary>
    /// Cursor shared by both step loops: a data index while auto-keyframing, and a position in
    /// tempKeyframe while loading from file.
    /// </summary>
    private int autoIndex;

    /// <summary>
    /// Keys are the marked data indices as boxed ints; the values are unused. Hashtable.Add throws
    /// on a duplicate key, and the Add Keyframe button is enabled only while the current index is
    /// unmarked or from file.
    /// </summary>
    private System.Collections.Hashtable keyframeHashtable = new System.Collections.Hashtable();

    /// <summary>
    /// Data indices flagged keyframeFromFile, gathered before the load loop visits them one by one.
    /// </summary>
    private List<int> tempKeyframe = new List<int>();

    /// <summary>
    /// Parent object for every keyframe arrow, so that all arrows can be destroyed together.
    /// </summary>
    private GameObject keyframeEmpty = null;

    /// <summary>
    /// Set from outside through KeyframeDataAvailable. While true and no markers exist, the load
    /// button is shown. The first manual keyframe clears it and resets the mixer's stored
    /// keyframes.
    /// </summary>
    private bool keyframeDataAvaiable = false;
    private bool loadKeyframeOnSet = false;
    private int currentIndex = 0;
    private int currentKeyframe = 0;
    /// <summary>
    /// Number of recorded samples, read from the mixer in InitializeAnimationData. While it is
    /// zero, the keyframe and animation buttons stay disabled.
    /// </summary>
    private int dataCount = 0;

    /// <summary>
    /// Slider position used to place arrows; stored by SetCurrentIndex together with currentIndex.
    /// </summary>
    private float currentPlaybackPosition = 0.0f;

    private bool promptToSave = false;

    /// <summary>
    /// Set when New was pressed over an unsaved clip, so that SaveToAssetDatabase resets the data
    /// once the last object is saved.
    /// </summary>
    private bool initializeAfterSavePrompt = false;

    /// <summary>
    /// Index seen at the end of the previous OnGUI pass; Update compares it with currentIndex to
    /// notice that playback moved.
    /// </summary>
    private int prevCurrentIndex = -1;

    private bool animationClipSaved = true;
    private bool saveWithoutPrompting = false;

    private string saveButtonLabel = string.Empty;

    /// <summary>
    /// Set by CheckSaveAnimationFolders to "Assets/&lt;animationFolder&gt;/Resources" when both
    /// folders succeed, and used as the directory for the clip manager log.
    /// </summary>
    private string dlgFullPath;
    private string dlgFilename;

    public string savePath; //where output data will be saved

    private bool errorStatus = false; //error flag
    private string errorMessage = string.Empty;

    private bool hintStatus = false;
    private string hintMessage = string.Empty;

    /// <summary>
    /// Layout values recomputed from the screen size. playbackSliderWidth feeds the arrow placement
    /// maths.
    /// </summary>
    private int prevScreenWidth;
    private int playbackSliderWidth;
    private int keyframeButtonY;
    private int keyframeButtonX;

    public string keyframeArrow = "OMS_BlueArrow"; //name of resource GUITexture2D
    public string selectedKeyframeArrow = "OMS_GreenArrow"; //name of resource GUITexture2D

    /// <summary>
    /// The single green arrow reused to highlight the current keyframe, and the blue arrow it
    /// currently hides.
    /// </summary>
    private GameObject goSelectedKeyframeArrow = null;
    private GameObject goSwappedKeyframeArrow = null;
    /// <summary>
    /// arrowSwapped means the green arrow is shown in place of a blue one. swapArrowBack asks the
    /// next OnGUI pass to undo that. swappingDisabled blocks new swaps.
    /// </summary>
    private bool arrowSwapped = false;
    private bool swapArrowBack = false;
    private bool swappingDisabled = false;

    private bool userHideDisplay = false;
    private bool keyframeIndicatorsHidden = false;

    private bool hidePanel = true; //internal GUI draw panel hide flag    
    /// <summary>
    /// Time of the last hide or advance key release. Both keys share it, so a press of either
    /// within doubleTapTime of the other is ignored.
    /// </summary>
    private float keyPressTime;
    private float doubleTapTime = 0.5f; //to handle hide key not working
    public bool hidePanelFromPlayer; //to be set by companion playback script if necessary

    private KeyCode hideLeftKey = KeyCode.LeftControl;
    private KeyCode hideRightKey = KeyCode.RightControl;

    private KeyCode advanceToNextKeyframe = KeyCode.Tab;

    public string animationFolder = "OMS_Animation";
    private string resourceFolder = "Resources";
    public string dataFolder = "OMS_Session";

    /// <summary>
    /// Recorder currently being turned into curves during a save, and its position in the mixer's
    /// parent list.
    /// </summary>
    private OMS_Recorder currentRecorderScript;
    private int currentObjectIndex;

    /// <summary>
    /// True while a child recorder is processed, which makes SetupLocalGlobalAnimation build a
    /// relative path below parentName.
    /// </summary>
    private bool childObject = false;

    private string parentName = string.Empty;

    /// <summary>
    /// Animation component of the parent object, restored after the children have been processed.
    /// </summary>
    private Animation parentAnimationTargetAnim = null;

    private OMS_Mixer animationMaster = null;

    /// <summary>
    /// Session number appended to every clip file name in one save.
    /// </summary>
    private int animationID;

    // Use this for initialization
    void Start()
    {
        //assign output dir if not set
        if (savePath.Length == 0) //if save path not supplied
        {
            // Application.dataPath is the project's Assets folder in the editor.
            savePath = Application.dataPath; //will default to Unity 'Assets' folder
        }
        else //if supplied make sure it exists, else generate error  
        {
            if (!CheckFolder(savePath))
            {
                errorMessage = "Save path specified does not exist";
                errorStatus = true;
            }
        }

        // The mixer must exist and be enabled before folders, clip and curves are set up; each
        // failure leaves a message for OnGUI.
        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();

        if (omsMixer == null)
        {
            errorStatus = true;
            errorMessage = "Could not find OMS_Mixer script";
        }
        else if (!omsMixer.enabled)
        {
            errorStatus = true;
            errorMessage = "OMS_Mixer script is not enabled";
        }
        else if (CheckSaveAnimationFolders() == true)
        {
            // The clip and the seven curves exist only after this branch runs; later code clears
            // and fills these same curve objects.
            CreateAnimationClip();
            CreateAnimationCurves();
        }

    }//Start

    // Update is called once per frame
    void Update()
    {
        // Recompute the slider width only when the screen width changes, for example 800 pixels
        // gives 780.
        if (Screen.width != prevScreenWidth)
        {
            prevScreenWidth = Screen.width;
            playbackSliderWidth = Screen.width - 20;
        }

        // Playback moved away from a highlighted keyframe, so OnGUI is asked to show its blue
        // arrow again.
        if ((currentIndex != prevCurrentIndex) && (arrowSwapped))
        {
            arrowSwapped = false;
            swapArrowBack = true;
        }

        // Toggles hiding of the whole panel. A release within 0.5 s of the previous hide or Tab
        // release is ignored, yet keyPressTime is still updated.
        if ((Input.GetKeyUp(hideLeftKey)) || (Input.GetKeyUp(hideRightKey)))
        {
            if ((Time.time - keyPressTime) > doubleTapTime) //always check that its not recognising double taps
            {
                if (!userHideDisplay)
                {
                    userHideDisplay = true;
                }
                else
                {
                    userHideDisplay = false;
                }
            }
            keyPressTime = Time.time;
        }

        // Tab jumps playback to the next marked keyframe, under the same double-tap guard as the
        // hide keys.
        if (Input.GetKeyUp(advanceToNextKeyframe))
        {
            if ((Time.time - keyPressTime) > doubleTapTime) //always check that its not recognising double taps
            {
                if (keyframeCount > 0)
                {
                    AdvanceToNextKeyframe();
                }
            }
            keyPressTime = Time.time;
        }
    }//Update

    void OnGUI()
    {
        // A null skin makes IMGUI fall back to its default skin.
        if (optionalGUISkin != null)
        {
            GUI.skin = optionalGUISkin;
        }
        else
        {
            GUI.skin = null;
        }

        // While errorStatus is set, only the error box is drawn. OK or any mouse click only
        // replaces the message, and errorStatus stays true, so the panel does not return.
        if (errorStatus) //if error encountered
        {
            if (errorMessage.Length > 0)
            {
                GUI.Box(new Rect(Screen.width / 2 - 158, Screen.height / 2 + 78, 300, 74), string.Empty);
                GUI.Label(new Rect(Screen.width / 2 - 154, Screen.height / 2 + 82, 292, 72), errorMessageHeader + "\n" + errorMessage);
                if (GUI.Button(new Rect(Screen.width / 2 + 18, Screen.height / 2 + 124, 120, 24), "OK"))
                {
                    errorMessage = "Manual restart required";
                }

                if ((Input.GetMouseButtonDown(0)) || (Input.GetMouseButtonDown(1)))
                {
                    errorMessage = "Manual restart required";
                }
            }
            return;

        } //errorStatus

        // The hint box closes on OK or on any mouse click, and the rest of the panel is still
        // drawn below it.
        if (hintStatus)
        {
            GUI.Box(new Rect(Screen.width / 2 - 158, Screen.height / 2 - 34, 300, 94), string.Empty);
            GUI.Label(new Rect(Screen.width / 2 - 154, Screen.height / 2 - 30, 292, 72), hintMessage);
            if (GUI.Button(new Rect(Screen.width / 2 + 16, Screen.height / 2 + 32, 120, 24), "OK"))
            {
                hintStatus = false;
                hintMessage = string.Empty;
            }

            if ((Input.GetMouseButtonDown(0)) || (Input.GetMouseButtonDown(1)))
            {
                hintStatus = false;
                hintMessage = string.Empty;
            }
        }

        // HidePanel sets hidePanel to its argument, so passing true hides the panel.
        if ((hidePanel) || (hidePanelFromPlayer)) //if panel is hidden or user must hide it from playing OMS_Mixier scrip
        {
            return;
        }

        // Arrow visibility is tracked by keyframeIndicatorsHidden so that the hide call is made
        // only when the state changes.
        if (userHideDisplay)
        {
            if ((keyframeCount > 0) && (!keyframeIndicatorsHidden))
            {
                HideKeyframeIndicators(true);
            }
            return;
        }
        else
        {
            if (keyframeIndicatorsHidden)
            {
                HideKeyframeIndicators(false);
            }
        }

        //default
        GUI.enabled = true;

        GUI.Box(new Rect(leftPanelX, leftPanelY, 108, 96), string.Empty);
        GUI.Label(new Rect(leftPanelX + 24, leftPanelY + 2, 100, 20), "Animation");
        // New needs recorded data and at least one keyframe to clear.
        if ((dataCount > 0) && (keyframeCount > 0))
        {
            GUI.enabled = true;
        }
        else
        {
            GUI.enabled = false;
        }

        if (GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 24, 100, 20), "New"))
        {
            keyframeDataAvaiable = false;
            InitializeAnimationDataPreCheck();
        }

        // Auto Keyframe is enabled with up to two keyframes; AutoGenerateKeyframesPrep then
        // insists on exactly two and shows a hint otherwise.
        if ((dataCount == 0) || (keyframeCount > 2))
        {
            GUI.enabled = false;
        }
        else
        {
            GUI.enabled = true;
        }

        if (GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 48, 100, 20), "Auto Keyframe"))
        {
            AutoGenerateKeyframesPrep();
        }

        // The save button is enabled only when markers exist and the clip is marked unsaved; the
        // asterisk shows the unsaved state.
        if (keyframeCount > 0)
        {
            if (animationClipSaved)
            {
                GUI.enabled = false;
                saveButtonLabel = "Save";
            }
            else
            {
                GUI.enabled = true;
                saveButtonLabel = "Save*";
            }
        }
        else
        {
            GUI.enabled = false;
            saveButtonLabel = "Save";
        }

        if (GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 72, 100, 20), saveButtonLabel))
        {
            CreateObjectAnimations();
        }

        // Centres the keyframe buttons unless the screen is narrow. At width 1200, 550 does not
        // exceed 610, so X becomes 600. At width 1000, 450 exceeds 410, so X becomes 460.
        keyframeButtonX = Screen.width / 2 - 50;
        if (keyframeButtonX > (Screen.width - 426 - 164))
        {
            keyframeButtonX = Screen.width - 426 - 114;
        }
        else
        {
            keyframeButtonX = keyframeButtonX + 50;
        }

        keyframeButtonY = Screen.height - 30;

        // Restore the blue arrow before drawing, after Update saw playback leave a highlighted
        // keyframe.
        if (swapArrowBack)
        {
            SwapSelectedForKeyframeArrow();
        }

        // Add Keyframe is enabled for unmarked or from-file indices. Any other code means the
        // index is already marked, so its arrow is highlighted instead.
        GUI.enabled = false;
        if (dataCount > 0)
        {
            if ((currentKeyframe == keyframeNotSet) || (currentKeyframe == keyframeFromFile))
            {
                GUI.enabled = true;
            }
            else
            {
                if (!swappingDisabled)
                {
                    if (!arrowSwapped)
                    {
                        arrowSwapped = true;
                        SwapArrowForSelectedArrow(currentIndex, currentPlaybackPosition);
                    }
                }
            }
        }

        if (GUI.Button(new Rect(keyframeButtonX + 100, keyframeButtonY, 120, 20), "Add Keyframe"))
        {
            AddKeyframeMarker();
        }


        // Remove Keyframe is enabled only on a marked index, which also highlights its arrow.
        GUI.enabled = false;
        if (dataCount > 0)
        {
            if (currentKeyframe == keyframeSet)
            {
                GUI.enabled = true;
                if (!swappingDisabled)
                {
                    if (!arrowSwapped)
                    {
                        arrowSwapped = true;
                        SwapArrowForSelectedArrow(currentIndex, currentPlaybackPosition);
                    }
                }
            }
        }

        if (GUI.Button(new Rect(keyframeButtonX - 220, keyframeButtonY, 120, 20), "Remove Keyframe"))
        {
            RemoveKeyframeMarker(currentIndex);
        }


        // Loading is offered only before any marker is placed, because the first manual marker
        // wipes the loaded keyframe flags.
        if ((keyframeDataAvaiable) && (keyframeCount == 0))
        {
            GUI.enabled = true;
            if (GUI.Button(new Rect(160, keyframeButtonY, 180, 20), "Load keyframes from file"))
            {
                LoadKeyframeDataFromFilePrep();
            }
        }





        // Don't Save resets through InitializeAnimationData, which also clears promptToSave;
        // Cancel leaves the data untouched.
        GUI.enabled = true;
        if (promptToSave)
        {
            GUI.Box(new Rect(Screen.width / 2 - 142, 150, 318, 56), string.Empty);
            GUI.Label(new Rect(Screen.width / 2 - 104, 154, 225, 24), "Animation clip not saved! Save now?");
            if (GUI.Button(new Rect(Screen.width / 2 + 70, 178, 100, 24), "Save"))
            {
                promptToSave = false;
                CreateObjectAnimations();
            }
            if (GUI.Button(new Rect(Screen.width / 2 - 34, 178, 100, 24), "Don't Save"))
            {
                InitializeAnimationData();
            }
            if (GUI.Button(new Rect(Screen.width / 2 - 138, 178, 100, 24), "Cancel"))
            {
                initializeAfterSavePrompt = false;
                promptToSave = false;
            }
        }

        // Shows an estimate by integer division, for example 100 points at interval 3 gives 33
        // keyframes. The + button stops at autoKeyframeCount.
        if (promptForKeyframeInterval)
        {
            GUI.Box(new Rect(Screen.width / 2 - 225, 150, 450, 60), string.Empty);
            int keyframesToBeSet = autoKeyframeCount / autoKeyframeInterval;
            string labelAmount = keyframesToBeSet + " keyframes";
            if (keyframesToBeSet == 1)
            {
                labelAmount = "one keyframe";
            }
            string intervalAmount = "datapoint";
            if (autoKeyframeInterval != 1)
            {
                intervalAmount = autoKeyframeInterval + " datapoints";
            }
            GUI.Label(new Rect(Screen.width / 2 - 204, 152, 450, 24), "Approx. " + labelAmount + " will be generated, one for every " + intervalAmount);

            if (GUI.Button(new Rect(Screen.width / 2 - 204, 180, 24, 24), "-"))
            {
                if (autoKeyframeInterval > 1)
                {
                    autoKeyframeInterval--;
                }
            }
            if (GUI.Button(new Rect(Screen.width / 2 - 178, 180, 24, 24), "+"))
            {
                if (autoKeyframeInterval < autoKeyframeCount)
                {
                    autoKeyframeInterval++;
                }
            }
            GUI.Label(new Rect(Screen.width / 2 - 150, 180, 120, 24), " keyframe interval");

            if (GUI.Button(new Rect(Screen.width / 2 + 15, 180, 100, 24), "OK"))
            {
                KeyframeIntervalAccepted();
            }
            if (GUI.Button(new Rect(Screen.width / 2 + 118, 180, 100, 24), "Cancel"))
            {
                promptForKeyframeInterval = false;
            }

            // Return accepts the interval just like OK.
            if (Event.current.keyCode == KeyCode.Return)
            {
                KeyframeIntervalAccepted();
            }
        }

        // Progress boxes stay up while a step loop is running.
        if (createKeyframeOnSet)
        {
            GUI.Box(new Rect(Screen.width / 2, Screen.height / 2, 100, 24), "Adding...");
        }
        else if (loadKeyframeOnSet)
        {
            GUI.Box(new Rect(Screen.width / 2, Screen.height / 2, 100, 24), "Loading...");
        }


        // Recorded last so that Update can detect an index change before the next pass.
        prevCurrentIndex = currentIndex;

    }//OnGUI

    /// <summary>
    /// Starts the auto-keyframe loop; the first step moves playback, and each later step is
    /// triggered from SetCurrentIndex.
    /// </summary>
    private void KeyframeIntervalAccepted()
    {
        promptForKeyframeInterval = false;
        GUI.Box(new Rect(Screen.width / 2, Screen.height / 2, 100, 24), "Adding...");
        createKeyframeOnSet = true;
        AutoGenerateKeyframe();
    }

    private void CreateAnimationClip()
    {
        clip = new AnimationClip();
    }//CreateAnimationClip

    private void CreateAnimationCurves()
    {
        posX = new AnimationCurve();
        posY = new AnimationCurve();
        posZ = new AnimationCurve();

        rotX = new AnimationCurve();
        rotY = new AnimationCurve();
        rotZ = new AnimationCurve();
        rotW = new AnimationCurve();
    }//CreateAnimationCurves

    /// <summary>
    /// Builds "Assets/&lt;animationFolder&gt;/Resources" relative to the working directory and
    /// creates each missing level. The first null, empty or uncreatable level sets errorStatus and
    /// returns false.
    /// </summary>
    private bool CheckSaveAnimationFolders()
    {
        dlgFullPath = "Assets";

        if (animationFolder == null)
        {
            errorStatus = true;
            errorMessage = "Assets animation folder not specified (null)";
            return false;
        }
        if (animationFolder.Length == 0)
        {
            errorStatus = true;
            errorMessage = "Assets animation folder not specified (zero length)";
            return false;
        }

        dlgFullPath = dlgFullPath + "/" + animationFolder;
        if (!CheckFolder(dlgFullPath))
        {
            if (!CreateFolder(dlgFullPath))
            {
                errorStatus = true;
                errorMessage = "Unable to create animation folder:" + animationFolder;
                return false;
            }
        }

        if (resourceFolder == null)
        {
            errorStatus = true;
            errorMessage = "Assets animation resource folder not specified (null)";
            return false;
        }
        if (resourceFolder.Length == 0)
        {
            errorStatus = true;
            errorMessage = "Assets animation resource folder not specified (zero length)";
            return false;
        }

        dlgFullPath = dlgFullPath + "/" + resourceFolder;
        if (!CheckFolder(dlgFullPath))
        {
            if (!CreateFolder(dlgFullPath))
            {
                errorStatus = true;
                errorMessage = "Unable to create resource folder:" + dlgFullPath;
                return false;
            }
        }


        return true;
    }

    private void InitializeAnimationDataPreCheck()
    {
        // When the clip is unsaved the user is prompted first. initializeAfterSavePrompt makes
        // SaveToAssetDatabase reset the data once the last object is saved.
        if (!animationClipSaved)
        {
            promptToSave = true;
            initializeAfterSavePrompt = true;
        }
        else
        {
            InitializeAnimationData();
        }
    }

    /// <summary>
    /// Clears everything in a set order: the highlight arrow, all arrows, the curve keys, then a
    /// fresh clip. Afterwards it reads the data count from the mixer and resets the save and marker
    /// state.
    /// </summary>
    public void InitializeAnimationData()
    {
        DisableSelectedArrow();

        RemoveAllKeyframeArrows();

        RemoveAllKeyframesFromCurves();

        clip = new AnimationClip();

        keyframeCount = 0;

        keyframeHashtable.Clear();

        dataCount = 0;

        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();
        if (omsMixer != null)
        {
            if (omsMixer.enabled)
            {
                dataCount = omsMixer.GetDataCount();

                // Mixer keyframes are kept when saved keyframe data is waiting to be loaded, so
                // that the from-file flags survive.
                if (!keyframeDataAvaiable)
                {
                    omsMixer.ResetKeyframes();
                }
            }
        }

        // Empty-range sentinels that any real keyframe index replaces.
        firstKeyframe = dataCount;
        lastKeyframe = 0;

        promptToSave = false;
        initializeAfterSavePrompt = false;
        animationClipSaved = true;
        saveWithoutPrompting = false;
        currentKeyframe = keyframeNotSet;
        prevCurrentIndex = -1;

        // Tells the IO component there is no keyframe data to save.
        SetDiskIOSaveKeyframeData(false);
    }

    /// <summary>
    /// Highlights the arrow at a marked index. The blue arrow is found by its name, for example
    /// "OMS_BlueArrow42", and hidden. The single green arrow is loaded once and moved over it.
    /// Nothing changes unless the mixer reports the current index as keyframeSet.
    /// </summary>
    private void SwapArrowForSelectedArrow(int index, float playbackPosition)
    {
        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();
        if (omsMixer != null)
        {
            if (omsMixer.enabled)
            {
                if (omsMixer.GetDataKeyframe(currentIndex) == keyframeSet)
                {
                    goSwappedKeyframeArrow = GameObject.Find(keyframeArrow + index);
                    if (goSwappedKeyframeArrow != null)
                    {
                        goSwappedKeyframeArrow.guiTexture.enabled = false;
                    }

                    if (goSelectedKeyframeArrow == null)
                    {
                        goSelectedKeyframeArrow = (GameObject)Instantiate(Resources.Load(selectedKeyframeArrow));
                    }
                    if (goSelectedKeyframeArrow != null)
                    {
                        goSelectedKeyframeArrow.guiTexture.enabled = true;
                        GUITexture selectedGUITexture = goSelectedKeyframeArrow.GetComponent<GUITexture>();
                        if (selectedGUITexture != null)
                        {
                            selectedGUITexture.pixelInset = PositionKeyframeArrow(playbackPosition);
                        }
                    }
                    arrowSwapped = true;
                }
            }
        }
    }

    /// <summary>
    /// Clears the pending request first, then shows the blue arrow last hidden by a swap.
    /// </summary>
    private void SwapSelectedForKeyframeArrow()
    {
        swapArrowBack = false;

        if (goSelectedKeyframeArrow != null)
        {
            goSelectedKeyframeArrow.guiTexture.enabled = false;
        }

        if (goSwappedKeyframeArrow != null)
        {
            goSwappedKeyframeArrow.guiTexture.enabled = true;
        }
    }

    private void DisableSelectedArrow()
    {
        if (goSelectedKeyframeArrow != null)
        {
            goSelectedKeyframeArrow.guiTexture.enabled = false;
            arrowSwapped = false;
        }
    }

    /// <summary>
    /// Needs exactly two markers as start and end. For example, markers at 10 and 110 give a span
    /// of 100 points, and the walk starts at 10.
    /// </summary>
    private void AutoGenerateKeyframesPrep()
    {
        if (keyframeCount < 2)
        {
            hintMessage = "A starting and ending keyframe is required to automatically generate keyframes";
            hintStatus = true;
            return;
        }
        if (keyframeCount > 2)
        {
            hintMessage = "Auto keyframing can only be done with two keyframes";
            hintStatus = true;
            return;
        }

        autoKeyframeCount = lastKeyframe - firstKeyframe;
        autoKeyframeInterval = 1;
        promptForKeyframeInterval = true;
        autoIndex = firstKeyframe;
    }

    /// <summary>
    /// One loop step. It advances by the interval and moves playback there while still before
    /// lastKeyframe; the next SetCurrentIndex call adds the marker and calls back here. With ends
    /// 10 and 110 and interval 25 it visits 35, 60 and 85, then stops, giving 5 keyframes. At the
    /// end it reports the count and returns playback to the first keyframe.
    /// </summary>
    private void AutoGenerateKeyframe()
    {
        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();

        autoIndex = autoIndex + autoKeyframeInterval;

        if (autoIndex < lastKeyframe)
        {
            if (omsMixer != null)
            {
                if (omsMixer.enabled)
                {
                    omsMixer.SetPlaybackPosition(autoIndex);
                }
            }
        }
        else
        {
            createKeyframeOnSet = false;

            hintStatus = true;
            if (keyframeCount == 0)
            {
                hintMessage = "No keyframes were added";
            }
            else if (keyframeCount == 1)
            {
                hintMessage = "One keyframe was added";
            }
            else
            {
                hintMessage = keyframeCount + " keyframes were added";
            }

            if (omsMixer != null)
            {
                if (omsMixer.enabled)
                {
                    omsMixer.SetPlaybackPosition(firstKeyframe);
                }
            }
        }
    }

    /// <summary>
    /// Gathers every index the mixer flags as from file, then starts the load loop. autoIndex
    /// starts at -1 because each step increments it before use.
    /// </summary>
    private void LoadKeyframeDataFromFilePrep()
    {
        GUI.Box(new Rect(Screen.width / 2, Screen.height / 2, 100, 24), "Loading...");
        // Cleared before the loop so that FirstKeyframeCheck on the first added marker does not
        // reset the mixer's from-file flags that are still being read.
        keyframeDataAvaiable = false;

        tempKeyframe.Clear();

        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();
        if (omsMixer != null)
        {
            if (omsMixer.enabled)
            {
                for (int i = 0; i < dataCount; i++)
                {
                    if (omsMixer.GetDataKeyframe(i) == keyframeFromFile)
                    {
                        tempKeyframe.Add(i);
                    }
                }
            }
        }

        autoIndex = -1;
        loadKeyframeOnSet = true;
        LoadKeyframeDataFromFile();
    }//LoadKeyframeDataFromFilePrep

    /// <summary>
    /// One load step. It moves playback to the next gathered index, and SetCurrentIndex adds the
    /// marker and calls back. For example, [5, 40, 90] visits three positions and then finishes.
    /// Markers added in this loop skip CheckFirstAndLast, so the range is rebuilt in one pass at
    /// the end.
    /// </summary>
    private void LoadKeyframeDataFromFile()
    {
        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();

        autoIndex = autoIndex + 1;

        if (autoIndex < (tempKeyframe.Count))
        {
            if (omsMixer != null)
            {
                if (omsMixer.enabled)
                {
                    omsMixer.SetPlaybackPosition(tempKeyframe[autoIndex]);
                }
            }
        }
        else
        {
            loadKeyframeOnSet = false;

            hintStatus = true;
            if (keyframeCount == 0)
            {
                hintMessage = "No keyframes were added";
            }
            else if (keyframeCount == 1)
            {
                hintMessage = "One keyframe was added";
            }
            else
            {
                hintMessage = keyframeCount + " keyframes were added";
            }


            if (omsMixer != null)
            {
                if (omsMixer.enabled)
                {
                    omsMixer.SetPlaybackPosition(0);
                }
            }
            RecheckFirstAndLast();

            tempKeyframe.Clear();
        }
    }//LoadKeyframeDataFromFile 

    /// <summary>
    /// Saves one clip per parent recorder. A single ID is taken for the whole save. For each
    /// parent, a fresh clip receives the parent's curves, then those of each direct child named
    /// "OMS_Child" that has a recorder. The clip is named "&lt;parent&gt;.&lt;ID&gt;.anim", for
    /// example "Car.7.anim".
    /// </summary>
    private void CreateObjectAnimations()
    {
        GameObject parentObject;

        int rsCount = 0;

        CreateAnimationID(); //get unique ID for this session - used as an suffix for this anim file

        animationMaster = GetComponent<OMS_Mixer>();

        if (animationMaster != null)
        {
            // When no mixer is found the count stays 0 and no clips are built.
            rsCount = animationMaster.GetParentRSCount();
        }

        for (currentObjectIndex = 0; currentObjectIndex < rsCount; currentObjectIndex++)
        {
            currentRecorderScript = animationMaster.GetParentScript(currentObjectIndex);

            if (currentRecorderScript != null)
            {
                parentObject = currentRecorderScript.gameObject;

                CreateAnimationClip();

                childObject = false;

                ProcessRecorderScriptData();


                // Captured before the children overwrite objectToRecordName and
                // animationTargetAnim.
                parentName = objectToRecordName;
                parentAnimationTargetAnim = animationTargetAnim;

                foreach (Transform child in parentObject.transform)
                {
                    if (child.name == "OMS_Child")
                    {
                        currentRecorderScript = child.gameObject.GetComponent<OMS_Recorder>();
                        if (currentRecorderScript != null)
                        {
                            childObject = true;
                            ProcessRecorderScriptData();
                        }
                    }
                }


                // The parent's Animation component is restored because the child passes replaced
                // it.
                saveWithoutPrompting = true;
                dlgFilename = parentName + "." + animationID + ".anim";
                animationTargetAnim = parentAnimationTargetAnim;

                SaveToAssetDatabase();
            }
        }

        Resources.UnloadUnusedAssets();

    }//CreateObjectAnimations

    /// <summary>
    /// Resolves the recorded and playback objects, picks the animation target and path, then builds
    /// the curves and adds them to the clip, in that order.
    /// </summary>
    private void ProcessRecorderScriptData()
    {
        if (GetRecordPlaybackObjects()) //get the object to record animation (name) and current playback position
        {

            if (SetupLocalGlobalAnimation()) //sets local or global animation and gets Animation component 
            {
                //create animation curves
                CreateAnimationCurves();

                //record all keyframes - positional change
                AddKeyFrames();

                //add curves to animation clip
                AddCurves();
            }

            // AddKeyFrames leaves playbackObject parented to the animation target in local mode,
            // so it is detached here.
            if (localAnimation)
            {
                playbackObject.transform.parent = null;
            }
        }
    }//ProcessRecorderScriptData

    /// <summary>
    /// In local mode, moves the animation target to the pose recorded at the first keyframe.
    /// </summary>
    private void SetupFirstLocalAnimationKeyframe()
    {
        if (localAnimation)
        {
            //set animationTarget object position/orientation to that recorded at first keyframe
            Vector3 tempPosition = currentRecorderScript.GetDataPosition(firstKeyframe);
            Quaternion tempRotation = currentRecorderScript.GetDataRotation(firstKeyframe);

            animationTarget.transform.position = tempPosition;
            animationTarget.transform.rotation = tempRotation;
        }
    }//SetupFirstLocalAnimationKeyframe

    /// <summary>
    /// The first marker discards waiting file keyframes. Each marker updates the mixer, the count,
    /// the unsaved state, the table and the arrows. Inside a step loop the highlight and range
    /// update are skipped, and the range is rebuilt afterwards.
    /// </summary>
    private void AddKeyframeMarker()
    {
        if (keyframeCount == 0)
        {
            FirstKeyframeCheck();
        }

        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();

        if (omsMixer != null)
        {
            if (omsMixer.enabled)
            {
                omsMixer.SetDataKeyframe(currentIndex, keyframeSet);
                keyframeCount++;
                SetDiskIOSaveKeyframeData(true);
                animationClipSaved = false;
                currentKeyframe = keyframeSet;

                keyframeHashtable.Add(currentIndex, 0);

                AddKeyframeArrow(keyframeArrow, currentIndex);
                if ((!createKeyframeOnSet) && (!loadKeyframeOnSet))
                {
                    SwapArrowForSelectedArrow(currentIndex, currentPlaybackPosition);
                    CheckFirstAndLast(currentIndex);
                }
            }
        }
    }

    private void FirstKeyframeCheck()
    {
        if (keyframeDataAvaiable)
        {
            keyframeDataAvaiable = false;
            OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();
            if (omsMixer != null)
            {
                if (omsMixer.enabled)
                {
                    omsMixer.ResetKeyframes();
                }
            }
        }
    }

    /// <summary>
    /// Turns each marked index into one key on all seven curves. Times are relative to the first
    /// keyframe: a sample at 4.0 s with the first keyframe at 2.5 s lands at 1.5 s. AnimationCurve
    /// keeps keys ordered by time, so the Hashtable's enumeration order does not matter.
    /// </summary>
    private void AddKeyFrames()
    {
        Vector3 keyframePosition;
        Quaternion keyframeRotation;
        float keyframeTime;

        float firstKeyframeTime = 0.0f;
        int hashtableKey = 0;

        firstKeyframeTime = currentRecorderScript.GetDataTime(firstKeyframe);

        System.Collections.IDictionaryEnumerator enumerator = keyframeHashtable.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // The keys are boxed ints, so the text round trip recovers the index.
            if (int.TryParse(enumerator.Key.ToString(), out hashtableKey))
            {
                keyframePosition = currentRecorderScript.GetDataPosition(hashtableKey); //recorded position relative to world space
                keyframeRotation = currentRecorderScript.GetDataRotation(hashtableKey); //recorded rotation relative to orld space

                keyframeTime = currentRecorderScript.GetDataTime(hashtableKey) - firstKeyframeTime;

                // In local mode the world pose is applied, the object is parented under the
                // target, and its pose is read back relative to that target.
                if (localAnimation)
                {
                    playbackObject.transform.parent = null;
                    playbackObject.transform.position = keyframePosition;
                    playbackObject.transform.rotation = keyframeRotation;

                    //make it a child of animationTarget
                    playbackObject.transform.parent = animationTarget.transform;

                    // playbackObject now has local co-ordinates and rotations
                    float pox = playbackObject.transform.position.x; //copy co-ord
                    float poy = playbackObject.transform.position.y; //copy co-ord
                    float poz = playbackObject.transform.position.z; //copy co-ord
                    //use these co-rds to get local co-ords (and rotation)
                    keyframePosition = animationTarget.transform.InverseTransformPoint(pox, poy, poz);

                    keyframeRotation = playbackObject.transform.localRotation;
                }

                AddKeyframeToCurve(keyframePosition, keyframeRotation, keyframeTime);
            }
        }

    }//AddKeyFrames

    /// <summary>
    /// All seven curves share the same key times, so index i refers to the same keyframe in each.
    /// </summary>
    private void AddKeyframeToCurve(Vector3 position, Quaternion rotation, float time)
    {
        posX.AddKey(time, position.x);
        posY.AddKey(time, position.y);
        posZ.AddKey(time, position.z);

        rotX.AddKey(time, rotation.x);
        rotY.AddKey(time, rotation.y);
        rotZ.AddKey(time, rotation.z);
        rotW.AddKey(time, rotation.w);
    }

    /// <summary>
    /// Undoes AddKeyframeMarker. When the last marker goes, the clip counts as saved and the IO
    /// component is told there is nothing to store. The range is rebuilt because the removed index
    /// may have been the first or last.
    /// </summary>
    private void RemoveKeyframeMarker(int index)
    {
        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();

        if (omsMixer != null)
        {
            if (omsMixer.enabled)
            {
                omsMixer.SetDataKeyframe(index, keyframeNotSet);
                currentKeyframe = keyframeNotSet;

                keyframeHashtable.Remove(index);

                RemoveKeyframeArrow(keyframeArrow, index);
                DisableSelectedArrow();

                keyframeCount--;

                if (keyframeCount == 0)
                {
                    SetDiskIOSaveKeyframeData(false);
                    animationClipSaved = true;

                }
                else
                {
                    SetDiskIOSaveKeyframeData(true);
                    animationClipSaved = false;
                }
                RecheckFirstAndLast();
            }
        }
    }// RemoveKeyframeMarker

    /// <summary>
    /// Finds the first posX key whose time exactly equals the given time and removes that index
    /// from all seven curves; no match sets errorStatus.
    /// </summary>
    private void RemoveKeyframeFromCurves(float time)
    {
        int keyframeIndex = 0;	//find time in curves
        bool timeFound = false;
        while ((keyframeIndex < keyframeCount) && (!timeFound))
        {
            if (posX[keyframeIndex].time == time)
            {
                timeFound = true;
                keyframeCount--;
                posX.RemoveKey(keyframeIndex);
                posY.RemoveKey(keyframeIndex);
                posZ.RemoveKey(keyframeIndex);
                rotX.RemoveKey(keyframeIndex);
                rotY.RemoveKey(keyframeIndex);
                rotZ.RemoveKey(keyframeIndex);
                rotW.RemoveKey(keyframeIndex);
            }
            keyframeIndex++;
        }
        if (!timeFound)
        {
            errorStatus = true;
            errorMessage = "Unable to remove keyframe based on time";
        }
    }// RemoveKeyframeFromCurves

    /// <summary>
    /// Removes keys from the end so that earlier indices stay valid; posX's length stands for all
    /// seven curves because keys are added to them together.
    /// </summary>
    private void RemoveAllKeyframesFromCurves()
    {
        for (int i = posX.length - 1; i >= 0; i--)
        {
            posX.RemoveKey(i);
            posY.RemoveKey(i);
            posZ.RemoveKey(i);
            rotX.RemoveKey(i);
            rotY.RemoveKey(i);
            rotZ.RemoveKey(i);
            rotW.RemoveKey(i);
        }
    }// RemoveAllKeyframesFromCurves

    /// <summary>
    /// Binds the curves to the Transform's local position and rotation of the object at
    /// relativePath below the Animation component.
    /// </summary>
    private void AddCurves()
    {
        clip.SetCurve(relativePath, typeof(Transform), "m_LocalPosition.x", posX);
        clip.SetCurve(relativePath, typeof(Transform), "m_LocalPosition.y", posY);
        clip.SetCurve(relativePath, typeof(Transform), "m_LocalPosition.z", posZ);
        clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.x", rotX);
        clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.y", rotY);
        clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.z", rotZ);
        clip.SetCurve(relativePath, typeof(Transform), "m_LocalRotation.w", rotW);
    }//AddCurves

    /// <summary>
    /// Folders are checked again before each save. After the last parent is saved, a pending New
    /// from the save prompt resets the data; with three parents that happens at index 2.
    /// </summary>
    private void SaveToAssetDatabase()
    {
        if (CheckSaveAnimationFolders())
        {
            if (saveWithoutPrompting)
            {
                SaveSelectedFile();

                if ((initializeAfterSavePrompt) && (currentObjectIndex == animationMaster.GetParentRSCount() - 1))
                {
                    InitializeAnimationData();
                }
            }
        }

    }

    /// <summary>
    /// Keeps a running counter in "&lt;savePath&gt;/&lt;dataFolder&gt;/animationID.txt". A missing
    /// file starts at 1; otherwise the first line plus one is used, for example 6 becomes 7. The
    /// new value is written back.
    /// </summary>
    private void CreateAnimationID()
    {
        string data = string.Empty;
        string fileDataFolder = savePath + "/" + dataFolder;
        if (CheckDataFolderPath(fileDataFolder))
        {
            string fileName = fileDataFolder + "/animationID.txt";

            if (!File.Exists(fileName))
            {
                animationID = 1;
            }
            else
            {
                StreamReader reader = new StreamReader(fileName);

                data = reader.ReadLine();
                reader.Close();

                if (data != null)
                {
                    if (int.TryParse(data, out animationID))
                    {
                        animationID++;
                    }
                    else
                    {
                        errorStatus = true;
                        errorMessage = "Unable to generate new session ID (ERR2)";
                    }
                }
                else
                {
                    errorStatus = true;
                    errorMessage = "Unable to generate new session ID (ERR1)";
                }
            }

            //store animationID				
            StreamWriter writer = new StreamWriter(fileName);
            data = animationID.ToString();
            writer.WriteLine(data);
            writer.Close();
        }
        else
        {
            errorStatus = true;
            errorMessage = "Unable to open animationID file: " + fileDataFolder;
        }

    }//CreateAnimationID

    /// <summary>
    /// Derives the clip name by dropping the extension in three spellings, so "Car.7.anim" becomes
    /// "Car.7". It then shows a hint, clears the curves and starts a fresh clip marked as saved.
    /// </summary>
    private void SaveSelectedFile()
    {
        string clipName = dlgFilename.Replace(".anim", string.Empty);
        clipName = clipName.Replace(".ANIM", string.Empty);
        clipName = clipName.Replace(".Anim", string.Empty);

        clip.name = clipName;

        hintStatus = true;
        hintMessage = "Animations are not saved outside of the Unity Editor";

        RemoveAllKeyframesFromCurves();
        clip = new AnimationClip();
        animationClipSaved = true;
    }

    /// <summary>
    /// Appends two lines, the parent name with ".oms" and the clip name, to OMS_ClipManager.log in
    /// dlgFullPath.
    /// </summary>
    private void AppendToClipManagerLog(string objectName, string clipName)
    {
        StreamWriter writer = new StreamWriter(dlgFullPath + "/OMS_ClipManager.log", true);
        if (writer != null)
        {
            writer.WriteLine(parentName + ".oms");
            writer.WriteLine(clipName);
            writer.Close();
        }
        else
        {
            errorStatus = true;
            errorMessage = "Unable to create Clip Manager log file";
        }
    }//AppendToClipManagerLog

    /// <summary>
    /// Creates the folder when missing; false only if it still does not exist afterwards.
    /// </summary>
    private bool CheckDataFolderPath(string dataFolderPath)
    {
        bool status = true;

        if (!CheckFolder(dataFolderPath))
        {
            if (!CreateFolder(dataFolderPath))
            {
                status = false;
            }
        }

        return status;
    }

    private bool CheckFolder(string fullPath)
    {
        bool status = true;

        if (!Directory.Exists(fullPath))
        {
            status = false;
        }

        return status;
    }

    /// <summary>
    /// Directory.CreateDirectory does nothing for an existing folder, so success is judged by
    /// checking again.
    /// </summary>
    private bool CreateFolder(string fullPath)
    {
        bool status = true;

        Directory.CreateDirectory(fullPath);
        if (!Directory.Exists(fullPath))
        {
            status = false;
        }

        return status;
    }

    private bool CheckFile(string fullPath)
    {
        bool status = true;

        if (!File.Exists(fullPath))
        {
            status = false;
        }

        return status;
    }

    /// <summary>
    /// Instantiates an arrow prefab from Resources under a shared container that is created on
    /// first use. The arrow is named prefab plus index, for example "OMS_BlueArrow42", so Find can
    /// locate it later. It is placed at currentPlaybackPosition, not at the index argument.
    /// </summary>
    private GameObject AddKeyframeArrow(string arrowName, int currentIndex)
    {
        if (keyframeEmpty == null)
        {
            keyframeEmpty = new GameObject();
            keyframeEmpty.name = "OMS_Keyframes";
        }

        GameObject goArrow = (GameObject)Instantiate(Resources.Load(arrowName));
        GUITexture omsKeyframeGUITexture = null;

        if (goArrow != null)
        {
            goArrow.name = arrowName + currentIndex;

            omsKeyframeGUITexture = goArrow.GetComponent<GUITexture>();
            if (omsKeyframeGUITexture != null)
            {
                omsKeyframeGUITexture.pixelInset = PositionKeyframeArrow(currentPlaybackPosition);
                omsKeyframeGUITexture.transform.parent = keyframeEmpty.transform;
            }
        }

        return goArrow;
    }//AddKeyframeArrow

    /// <summary>
    /// Maps a playback position to pixels across the slider's usable width. With width 780, thumb
    /// padding 6 and 6, and 384 samples, each frame is 2 pixels. Position 100 gives 200 + 10 + 3 -
    /// 568/768, about 212.3. The rectangle is 9 by 13 at height 57.
    /// </summary>
    private Rect PositionKeyframeArrow(float playbackPosition)
    {
        //We need to get left and right padding of the horizontal scrollbar thumb training (to determine where slider can move within window)
        RectOffset offset = GUI.skin.horizontalScrollbarThumb.padding;
        float displayWidth = playbackSliderWidth - offset.left - offset.right;
        float pixelPerFrame = (playbackSliderWidth - offset.left - offset.right) / (float)dataCount;
        float arrowX = playbackPosition * pixelPerFrame;
        arrowX = arrowX + 10.0f + (offset.left / 2.0f) - (((displayWidth - arrowX) / displayWidth) * 1.0f);
        return new Rect(arrowX, 57, 9, 13);
    }//PositionKeyframeArrow

    /// <summary>
    /// Finds the arrow by the name AddKeyframeArrow gave it; a missing arrow sets errorStatus.
    /// </summary>
    private void RemoveKeyframeArrow(string arrowName, int index)
    {
        GameObject goArrow = GameObject.Find(arrowName + index);

        if (goArrow != null)
        {
            DestroyObject(goArrow);
        }
        else
        {
            errorStatus = true;
            errorMessage = "Unable to remove arrow (destroy)";
        }
    }//RemoveKeyframeArrow

    /// <summary>
    /// Destroying the container removes every arrow under it; clearing the field makes the next
    /// AddKeyframeArrow build a new one.
    /// </summary>
    private void RemoveAllKeyframeArrows()
    {
        Destroy(keyframeEmpty);
        keyframeEmpty = null;
    }

    /// <summary>
    /// Global mode animates the recorded object itself. Local mode animates one shared empty,
    /// created once and named after the first object processed, with a relative path for child
    /// objects. Either way the target gets an enabled Animation component that does not play
    /// automatically.
    /// </summary>
    private bool SetupLocalGlobalAnimation()
    {
        if (!localAnimation)
        {
            animationTarget = objectToRecord; //world space data means global animation
            relativePath = objectToRecordName; //global clip won't have relative path
        }
        else
        {
            //we are using a blank gameObject as the animationTarget for the animation component. Animations are always rotated on an axis relative to the object's position, using a blank object always at (0.0.0) locks it to the world position primarily, allow for local rotation on a fixed object
            if (localAnimationEmpty == null)
            {
                localAnimationEmpty = new GameObject();
                localAnimationEmpty.name = objectToRecordName + "AnimationEmpty";
            }
            animationTarget = localAnimationEmpty;  //save location data
            if (childObject)
            {
                relativePath = DetermineRelativePath();
            }
            else
            {
                relativePath = objectToRecordName;//no path needed
            }
        }

        animationTargetAnim = animationTarget.GetComponent<Animation>(); //check for instance of Animation component
        if (animationTargetAnim != null)
        {
            if (!animationTargetAnim.enabled)
            {
                animationTargetAnim.enabled = true;
            }
        }
        else
        {
            animationTargetAnim = animationTarget.AddComponent<Animation>(); //add Animation component to object to create animation
            if (animationTargetAnim == null) //check for successful add of Animation component
            {
                errorStatus = true;
                errorMessage = "Could not add Animation object to animation target";
                return false;
            }
        }

        if (animationTargetAnim != null)
        {
            animationTargetAnim.playAutomatically = false; //user must manually start animation
        }

        return true;

    }// SetupLocalGlobalAnimation

    /// <summary>
    /// Both objects must be supplied by the current recorder; either missing sets errorStatus and
    /// stops processing for that recorder.
    /// </summary>
    private bool GetRecordPlaybackObjects()
    {
        objectToRecord = currentRecorderScript.GetObjectToRecord();
        if (objectToRecord == null)
        {
            errorStatus = true;
            errorMessage = "objectToRecord not specified in OMS_Mixer";
            return false;
        }
        else
        {
            objectToRecordName = objectToRecord.name;
        }

        playbackObject = currentRecorderScript.GetPlaybackObject();
        if (playbackObject == null)
        {
            errorStatus = true;
            errorMessage = "playbackObject not specified in OMS_Mixer";
            return false;
        }

        return true;

    }// GetRecordPlaybackObjects

    /// <summary>
    /// Walks up from the recorded object's parent and prepends each ancestor name until it reaches
    /// the one named parentName, which is left out. For Car/Body/Wheel with parentName "Car" the
    /// result is "Body/Wheel".
    /// </summary>
    private string DetermineRelativePath()
    {
        string currentPath = objectToRecordName;
        GameObject goAncestor = objectToRecord.transform.parent.gameObject;

        while (goAncestor != null)
        {
            if (goAncestor.name != parentName)
            {
                currentPath = goAncestor.name + "/" + currentPath;
            }

            if (goAncestor.name == parentName)
            {
                goAncestor = null;
            }
            else
            {
                goAncestor = goAncestor.transform.parent.gameObject;
            }
        }
        return currentPath;
    }

    /// <summary>
    /// Rebuilds the range from all marked indices. An empty table leaves first at dataCount and
    /// last at 0.
    /// </summary>
    private void RecheckFirstAndLast()
    {
        firstKeyframe = dataCount;
        lastKeyframe = 0;

        int hashtableKey = 0;

        System.Collections.IDictionaryEnumerator enumerator = keyframeHashtable.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (int.TryParse(enumerator.Key.ToString(), out hashtableKey))
            {
                if (hashtableKey < firstKeyframe)
                {
                    firstKeyframe = hashtableKey;
                }
                if (hashtableKey > lastKeyframe)
                {
                    lastKeyframe = hashtableKey;
                }
            }
        }
    }

    /// <summary>
    /// Widens the range by one new index, for example range 10 to 60 with index 80 becomes 10 to
    /// 80.
    /// </summary>
    private void CheckFirstAndLast(int index)
    {
        if (index < firstKeyframe)
        {
            firstKeyframe = index;
        }
        if (index > lastKeyframe)
        {
            lastKeyframe = index;
        }
    }

    /// <summary>
    /// Skipped while loading from file, so loaded markers do not count as changes to save;
    /// otherwise forwards the flag to OMS_MixerIO when it is present and enabled.
    /// </summary>
    private void SetDiskIOSaveKeyframeData(Boolean status)
    {
        if (loadKeyframeOnSet) return;

        OMS_MixerIO omsIO = GetComponent<OMS_MixerIO>();
        if (omsIO != null)
        {
            if (omsIO.enabled)
            {
                omsIO.KeyframeDataUpdated(status);
            }
        }
    }

    /// <summary>
    /// Only records the state that OnGUI checks before calling again.
    /// </summary>
    private void HideKeyframeIndicators(bool hide)
    {
        keyframeIndicatorsHidden = hide;
    }//HideKeyframeIndicators

    /// <summary>
    /// Restores any highlighted arrow, then jumps forward. Outside the range, at the last keyframe
    /// or at the final sample, playback wraps to the first keyframe; otherwise the next marked
    /// index is found by scanning. With markers 10, 35 and 60, position 35 goes to 60, 60 wraps to
    /// 10 and 5 goes to 10.
    /// </summary>
    private void AdvanceToNextKeyframe()
    {
        bool advanced = false;

        if (arrowSwapped)
        {
            SwapSelectedForKeyframeArrow();
        }

        int i;

        OMS_Mixer omsMixer = GetComponent<OMS_Mixer>();
        if (omsMixer != null)
        {
            if (omsMixer.enabled)
            {
                if ((currentIndex < firstKeyframe) || (currentIndex >= lastKeyframe) || (currentIndex == dataCount - 1))
                {
                    arrowSwapped = false;
                    omsMixer.SetPlaybackPosition(firstKeyframe);
                }
                else
                {
                    for (i = (currentIndex + 1); (!advanced) && (i <= lastKeyframe) && (i < dataCount); i++)
                    {
                        if (omsMixer.GetDataKeyframe(i) == keyframeSet)
                        {
                            arrowSwapped = false;
                            omsMixer.SetPlaybackPosition(i);
                            advanced = true;
                        }
                    }
                }
            }
        }
    }//AdvanceToNextKeyframe

    /// <summary>
    /// Receives each playback position. During a step loop each call marks the new index and then
    /// asks for the next step, which keeps the loop running until its end condition.
    /// </summary>
    public void SetCurrentIndex(int index, int keyframe, float playbackPosition)
    {
        currentIndex = index;
        currentKeyframe = keyframe;

        currentPlaybackPosition = playbackPosition;

        if (createKeyframeOnSet)
        {
            AddKeyframeMarker();
            AutoGenerateKeyframe();
        }
        else if (loadKeyframeOnSet)
        {
            AddKeyframeMarker();
            LoadKeyframeDataFromFile();
        }
    }//SetCurrentIndex

    /// <summary>
    /// Turning swapping off also restores a highlighted arrow at once.
    /// </summary>
    public void DisableSwapping(bool disableSwapping)
    {
        swappingDisabled = disableSwapping;

        if (disableSwapping)
        {
            if (arrowSwapped)
            {
                SwapSelectedForKeyframeArrow();
            }
        }

    }

    public void HidePanel(bool hide)
    {
        hidePanel = hide;
    }

    /// <summary>
    /// True when no unsaved keyframes exist.
    /// </summary>
    public bool IsDataSaved()
    {
        return animationClipSaved;
    }
    public void KeyframeDataAvailable(bool dataAvailable)
    {
        keyframeDataAvaiable = dataAvailable;
    }
}
