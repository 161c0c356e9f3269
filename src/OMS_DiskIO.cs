/*
 * Saves and loads a sibling OMS_Recorder's motion data as a comma-separated text file, and draws a
 * file panel, file dialog, unsaved-data prompt and error box with the immediate-mode GUI. Every
 * load path (dialog, autoplay, a scene object naming a file, public calls from other scripts) ends
 * in OpenFileSelected, which hands the path to LoadData. Saves go through Save, which picks a
 * folder and name and then either writes at once via SaveFile and SaveData or opens the Save As
 * dialog. Fields carry state between calls: dlg fields name the next file to open or save, saved
 * fields hold the location a plain Save reuses, and the ok and prompt flags decide which buttons
 * OnGUI enables.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

//--------------------------------------------------------------------------------------------------
// Description: This script performs disk I/O. The saved data that related to an animated gameobject
//              is saved in separate file.
//--------------------------------------------------------------------------------------------------
public class OMS_DiskIO : MonoBehaviour
{
	public GUISkin optionalGUISkin;
	public GUISkin fileDialogGUISkin;
	/// <summary>
	/// Root folder for data files; when left empty, Start sets it to Application.dataPath,
	/// otherwise Start checks that it already exists.
	/// </summary>
	public string savePath;
	/// <summary>
	/// Subfolder of savePath that holds the data files. Only this default name is created
	/// automatically by LoadFile; a missing folder with any other name is reported as an error
	/// there.
	/// </summary>
	public string dataFolder = "OMS_Data";
	
	/// <summary>
	/// True while there is data that a plain Save would write; it enables the Save button and adds
	/// the asterisk to both save labels.
	/// </summary>
	private bool okToSave;
	/// <summary>
	/// Enables the Save As button. It is cleared after a failed load and by CanSave(false), and set
	/// by a successful load or save.
	/// </summary>
	private bool okToSaveAs;
	/// <summary>
	/// Makes OnGUI show the "Data not saved" prompt with Save, Don't Save and Cancel buttons.
	/// </summary>
	private bool promptToSave;
	/// <summary>
	/// Remembers that the prompt came from Load, so SaveFile can continue into LoadFile once the
	/// data has been written.
	/// </summary>
	private bool loadFileAfterSavePrompt;
	/// <summary>
	/// While true, OnGUI draws the error box with errorMessage. LoadData also reads it as a stop
	/// flag for its record loop.
	/// </summary>
	private bool errorStatus;
	private string errorMessage;
	private string errorMessageHeader = "Object Motion Studio File Error:";
	
	private int leftPanelX = 6;
	private int leftPanelY = 6;
	/// <summary>
	/// Panel hiding has three independent sources: hidePanel set by autoplay or HidePanel,
	/// hidePanelFromPlayer set in the inspector or for mixer objects, and userHideDisplay toggled
	/// from the keyboard. Any one of them hides the panel.
	/// </summary>
	private bool hidePanel;
	private bool userHideDisplay;

	private KeyCode hideLeftKey = KeyCode.LeftControl;
	private KeyCode hideRightKey = KeyCode.RightControl;
	/// <summary>
	/// Time of the last Control key release, used by Update to ignore a second release that follows
	/// within doubleTapTime.
	/// </summary>
	private float keyPressTime;
	private string saveButtonLabel = string.Empty;
	private string saveAsButtonLabel = string.Empty;
	
	/// <summary>
	/// Full path of the current data file. OnGUI shows it as the title, and LoadData and SaveData
	/// open it.
	/// </summary>
	private string dataFilename = string.Empty;
	/// <summary>
	/// Folder and name of the last file saved or loaded. When savedFilename is set, Save reuses
	/// both instead of building a new timestamped name; MarkFileAsUnsaved clears them.
	/// </summary>
	private string savedFullPath = string.Empty;
	private string savedFilename = string.Empty;
	public bool useTimestamp = true;
	
	/// <summary>
	/// False once other code calls MarkFileAsUnsaved; LoadFilePreCheck then shows the save prompt
	/// before opening the dialog.
	/// </summary>
	private bool fileDataSaved = true;
	private float doubleTapTime = 0.5f;
	
	#region File Dialog Variables
	// File dialog window variables
	private int fileDialogWidth = 600;
	private int fileDialogHeight = 328;
	private string dlgTitle;
	private string dlgFullPath;
	private string dlgFilename;
	/// <summary>
	/// Chooses which button FileDialogWindow shows (Save or Open); the same dlgFullPath and
	/// dlgFilename fields are also filled directly by the autoplay, cookie and mixer paths before
	/// they call OpenFileSelected.
	/// </summary>
	private int dlgMode; // 1 = Save As, 2 = Load

	private Rect windowRect = new Rect(0, 0, 0, 0);
	private bool showFileDialogWindow;
	/// <summary>
	/// fileList holds the full paths from Directory.GetFiles, and filenameList holds just their
	/// last path segments for display.
	/// </summary>
	private List<string> filenameList = new List<string>();
	private string[] fileList;
	private Vector2 scrollPosition = Vector2.zero;
	#endregion
	
	// Automatic playback 
	public bool autoPlay;
	/// <summary>
	/// Set on the first Update with autoPlay on, so AutoPlay runs only once.
	/// </summary>
	private bool autoPlayMode;
	public string autoPlayFilename;
	public bool loopPlayback;
	public string nextScene;
	/// <summary>
	/// Passed to the recorder's SwitchToPlayMode; it is set only when a file name arrives through
	/// the playback cookie object.
	/// </summary>
	private bool resetToPreviousScene;
	public bool hidePanelFromPlayer;
	
	// External user control
	private bool mixerControlledScript;
	/// <summary>
	/// Part of the file name built by MixerSave and MixerLoad; 0 and -1 are treated as unset in
	/// Awake.
	/// </summary>
	public int mixerFileID;
	
	void Awake()
	{
		// A nextScene that cannot be loaded only raises the error box; the value is kept and still
		// passed on to the recorder's AutoPlay later.
		if (nextScene != null && nextScene.Length > 0)
		{
			if (!Application.CanStreamedLevelBeLoaded(nextScene))
			{
				errorStatus = true;
		        errorMessage = errorMessage + "PlaybackScene specified in inspector doesn't exist: " + nextScene;	
			}
		}
		
		string myName;
		myName = this.name;
		if (myName == "OMS_Child" || myName == "OMS_Parent")
		{
			hidePanelFromPlayer = true;
			mixerControlledScript = true;
			// Mixer objects hide their panel and need a file ID, because every mixer file name
			// includes it; without one Awake reports an error.
			if (mixerFileID==0 || mixerFileID==-1)
			{
				errorStatus = true;
		        errorMessage = myName + " mixer file ID is not set. Use Editor->GameObject->OMS Create Mixer File ID script or enter value manually";
			}
		}
	}
	
	void Start ()
	{
		// An empty savePath means the project data folder. A non-empty one is not created here; it
		// is only reported when missing.
		if (savePath.Length == 0)
		{
			savePath = Application.dataPath;
		}
		else
		{
			if (CheckFolder(savePath) == false)
			{
				errorMessage = "Save path specified does not exist";
				errorStatus = true;
			}
		}
		// Autoplay hides the panel and leaves the load to the first Update call; otherwise a
		// cookie object left by another scene may start playback at once.
		if (autoPlay)
		{
			hidePanel = true;			
		}
		else
		{
			CheckPlaybackCookie();
		}
	}

	//--------------------------------------------------------------------------------------------------
	// Desc: Look for a GameObject named OMSPlaybackCookie. Once the GameObject is found, its text
	//       supplies the file to load and the rest of the script goes right to the playback phase.
	//--------------------------------------------------------------------------------------------------
	private void CheckPlaybackCookie()
	{
		// The cookie object's text holds a file path. The object is destroyed after reading, so
		// the request is handled only once.
		GameObject supplyFilenameObj = GameObject.Find("OMSPlaybackCookie");
		if (supplyFilenameObj != null)
		{
			string filename = supplyFilenameObj.guiText.text;
			// Format: "C:\Projects\unity\OMS\NewScene/OMS_Data/OMS_AutoPlay.txt"
			UnityEngine.Object.DestroyObject(supplyFilenameObj);
			if (filename != null)
			{
				// Only the last '/' segment is kept, and the file is always looked up in
				// savePath/dataFolder. For the sample text above, dlgFilename becomes
				// "OMS_AutoPlay.txt", whatever folder the text names.
				string[] pathElements = filename.Split('/');
				if (pathElements != null && pathElements.Length > 0)
				{
				    dlgFullPath = savePath + "/" + dataFolder;
				    dlgFilename = pathElements[pathElements.Length-1];
					resetToPreviousScene = true;
				    OpenFileSelected();
				}
			}
		}
	}
	
    void Update ()
    {
		// Starts autoplay on the first frame where autoPlay is set, which includes autoPlay being
		// switched on later from outside.
		if (autoPlay && autoPlayMode==false)
		{
			autoPlayMode = true;
			AutoPlay();
		}
		
		// Either Control key toggles the panel on release, unless the previous release was within
		// doubleTapTime. Example: releases at t=3.0 (last at 1.0) toggles; a release at t=3.3 is
		// 0.3 s later, so it does not toggle back, but keyPressTime still moves to 3.3.
		if (Input.GetKeyUp(hideLeftKey) || Input.GetKeyUp(hideRightKey))
		{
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

	//--------------------------------------------------------------------------------------------------
	// Desc: Load preselected file and play
	//--------------------------------------------------------------------------------------------------
	private void AutoPlay()
	{	
		if (mixerControlledScript)
		{
			return;
		}
		// A null or empty autoPlayFilename gives the same error; a non-empty one is opened from
		// savePath/dataFolder.
		if (autoPlayFilename != null)
		{
			if (autoPlayFilename.Length > 0)
			{
			    dlgFullPath = savePath + "/" + dataFolder;
			    dlgFilename = autoPlayFilename;
			    OpenFileSelected();
			}
			else
			{
				errorStatus = true;
	        	errorMessage = "AutoPlay file not specified";
			}
		}
		else
		{
			errorStatus = true;
        	errorMessage = "AutoPlay file not specified";
		}
	}

    void OnGUI()
    {
        // The dialog window uses its own skin, and the skin is switched back before the rest of
        // the panel is drawn.
        if (showFileDialogWindow)
        {
			GUI.skin = fileDialogGUISkin;
            windowRect = GUI.Window(0, windowRect, FileDialogWindow, dlgTitle, GUI.skin.GetStyle("window"));
        }

		// Set optional GUI skin to be used if specified
		if (optionalGUISkin != null)
		{
			GUI.skin = optionalGUISkin;
		}
		else
		{
			GUI.skin = null;
		}

		// Error Display. Any click removes the error display
        if (errorStatus)
        {
            GUI.Box(new Rect((Screen.width/2)-158,(Screen.height/2)-34,300,96), string.Empty);
            GUI.Label(new Rect((Screen.width/2)-154,(Screen.height/2)-30,292,48), errorMessageHeader + "\n" + errorMessage);
            if (GUI.Button(new Rect((Screen.width/2)+10,(Screen.height/2)+34,120,24), "OK"))
            {
                errorStatus = false;
                errorMessage = string.Empty;
            }
            if (Input.GetMouseButtonDown(0))
            {
                errorStatus = false;
                errorMessage = string.Empty;
            }
        }
        
		if (hidePanel==true || hidePanelFromPlayer==true)
		{
			return;
		}
		
		if (userHideDisplay==true)
		{
			return;
		}
		
        // Display Filename
		int titleWidth;
	    // The title box width allows 8 pixels per character, centred on screen: a 30-character
	    // path gives a 240-pixel box from the centre minus 120.
	    if (dataFilename.Length != 0)
	    {		
			titleWidth = dataFilename.Length * 8;
	        GUI.Box(new Rect((Screen.width/2)-(titleWidth/2), 6, titleWidth, 24), dataFilename);
	    }
		
        // File panel
        GUI.Box(new Rect(leftPanelX, leftPanelY, 108, 96), "");
        GUI.Label(new Rect(leftPanelX + 42, leftPanelY + 2, 100, 24), "File");
		// Load is always enabled. The Save and Save As buttons set GUI.enabled for themselves, and
		// the prompt below turns it back on because the Save As state would otherwise still apply.
		GUI.enabled = true;
        if (GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 24, 100, 20), "Load..."))
        {
        	LoadFilePreCheck();
        }
		if (okToSave)
		{
			GUI.enabled = true;
			saveButtonLabel = "Save*";
		}
		else
		{
			GUI.enabled = false;
			saveButtonLabel = "Save";
		}
        if (GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 48, 100, 20), saveButtonLabel))
        {
        	// Mode 0 writes to the chosen file at once; mode 1 opens the Save As dialog.
        	Save(0);
        }
		if (okToSaveAs)
		{
			GUI.enabled = true;
			if (okToSave)
			{
				saveAsButtonLabel = "Save As...*";
			}
			else
			{
				saveAsButtonLabel = "Save As...";				
			}
		}
		else
		{
			GUI.enabled = false;
			saveAsButtonLabel = "Save As...";
		}
        if (GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 72, 100, 20), saveAsButtonLabel))
        {
        	Save(1);
        }
		
		// Save writes directly when a plain save is available and otherwise opens Save As. Either
		// route reaches SaveFile, which continues into LoadFile because loadFileAfterSavePrompt is
		// still true.
		if (promptToSave)
		{
			GUI.enabled = true;
			GUI.Box(new Rect((Screen.width/2)-142,150,318,56), string.Empty);
			GUI.Label(new Rect((Screen.width/2)-64,154,225,24), "Data not saved! Save now?");
	        if (GUI.Button(new Rect((Screen.width/2)+70,178,100,24), "Save"))
	        {
				promptToSave = false;
				if (okToSave)
				{
					Save(0);
				}
				else
				{
        			Save(1);
				}
	        }
	        // Drops the unsaved data and opens the load dialog straight away.
	        if (GUI.Button(new Rect((Screen.width/2)-34,178,100,24), "Don't Save"))
	        {
				promptToSave = false;
				loadFileAfterSavePrompt = false;
				LoadFile();
	        }
	        if (GUI.Button(new Rect((Screen.width/2)-138,178,100,24), "Cancel"))
	        {
				loadFileAfterSavePrompt = false;
				promptToSave = false;
	        }
		}
    }
   
    private void LoadFilePreCheck()
    {
		// Unsaved data first triggers the prompt; the load dialog opens only after the user picks
		// Save or Don't Save there.
		if (fileDataSaved==false)
		{
			promptToSave = true;
			loadFileAfterSavePrompt = true;
			return;			
		}
		LoadFile();
    }
    
    private void LoadFile()
    {
        // Clears any earlier error before the folder checks so that only errors from this attempt
        // are shown.
        errorStatus = false;
        
        // Set vars and popup the dialog
        dlgMode = 2;
        dlgTitle = "Load File";
        if (dataFolder.Length == 0)
        {
            dlgFullPath = savePath;
        }
        else
        {
            dlgFullPath = savePath + "/" + dataFolder;
            if (CheckFolder(dlgFullPath) == false)
            {
                // Only the default folder name is created when missing; any other missing folder
                // stops the load with an error and no dialog.
                if (dataFolder == "OMS_Data")
                {
                    if (CreateFolder(dlgFullPath) == false)
                    {
                        errorStatus = true;
                        errorMessage = "Unable to create OMS_data folder";
                    }
                }
                else
                {
                        errorStatus = true;
                        errorMessage = "Data folder does not exist: " + dlgFullPath;
					return;
                }
            }
        }
        dlgFilename = string.Empty;
        
        CreateListOfFiles();
		windowRect = new Rect((Screen.width / 2) - (fileDialogWidth / 2), 50, fileDialogWidth, fileDialogHeight);
		// The recorder animator's list is suppressed while the dialog is open; every dialog exit
		// (Open, Save, Cancel) turns it back on.
		SuppressAnimationList(true);
        showFileDialogWindow = true;
    }

    //--------------------------------------------------------------------------------------------------
    // Desc: Retrieve data from disk file (caller: OpenFileSelected). 
    //       File format:
    //         Line 1 Number of data items
    //         Line 2+ Contents of data items
    //--------------------------------------------------------------------------------------------------
    private void LoadData()
    {
		// Starts true and is cleared by any failure below, so the state changes after the checks
		// happen only on a fully clean read.
		bool loadOkToSave = true;
		string textLine;
		int count = 0;
		bool error = false;
		bool hasKeyframeData = false;
		
		// A new load starts unflagged: the loop and the checks below read errorStatus.
		errorStatus = false;
		
		System.IO.StreamReader file = new System.IO.StreamReader(dataFilename);
		if (file == null)
		{
			errorStatus = true;
	        errorMessage = "Unable to create StreamReader to read file";
			FileLoadError();
			return;
		}
		
		// Without an OMS_Recorder nothing is read and no flags change. If the recorder is present
		// but disabled, count stays 0 and the load ends in the ERR5 error.
		OMS_Recorder recorder = this.GetComponent<OMS_Recorder>();
        if (recorder != null)
        {
            if (recorder.enabled == true)
            {
                // The recorder's existing data is cleared before reading, so a file that fails
                // partway leaves only the records read up to that point.
                recorder.ClearData();
				textLine = file.ReadLine();
				if (textLine == null) textLine = string.Empty;
				if (textLine.Length > 0)
				{
					if (Int32.TryParse(textLine, out count))
					{
						// The loop stops at the first parse failure (error) or structural failure
						// (errorStatus), so errorMessage names the first bad record only.
						for (int i=0; i<count && (error==false && errorStatus==false); i++)
						{
							textLine = file.ReadLine();
							if (textLine != null)
							{
								if (textLine.Length > 0)
								{
									string[] lineItems = textLine.Split(',');
									// Fields 0-2 are position, 3-6 rotation x, y, z, w, 7 time and
									// 8 keyframe; fields past the ninth are ignored. Example:
									// "1.5,0,2,0,0,0,1,0.25,1" gives position (1.5,0,2), the
									// identity rotation, time 0.25 and keyframe 1.
									if (lineItems.Length >= 9)
									{
										float lineF1, lineF2, lineF3;
										Vector3 position;
										float rotationW= 0.0f, time;
										int keyframe;
										Quaternion rotation;
										
										// Attempt to parse data as float to validate data
										if(Single.TryParse(lineItems[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lineF1)==false)
										{
											error = true;
										}
										else if (Single.TryParse(lineItems[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lineF2)==false)
										{
											error = true;
										}
										else if (Single.TryParse(lineItems[2], NumberStyles.Float, CultureInfo.InvariantCulture, out lineF3)==false)
										{
											error = true;
										}
										else
										{
											position = new Vector3(lineF1, lineF2, lineF3);

											// Attempt to parse data as float to validate data
											if(Single.TryParse(lineItems[3], NumberStyles.Float, CultureInfo.InvariantCulture, out lineF1)==false)
											{
												error = true;
											}
											else if (Single.TryParse(lineItems[4], NumberStyles.Float, CultureInfo.InvariantCulture, out lineF2)==false)
											{
												error = true;
											}
											else if (Single.TryParse(lineItems[5], NumberStyles.Float, CultureInfo.InvariantCulture, out lineF3)==false)
											{
												error = true;
											}
											else if (Single.TryParse(lineItems[6], NumberStyles.Float, CultureInfo.InvariantCulture, out rotationW)==false)
											{
												error = true;
											}
											else
											{
												rotation = new Quaternion(lineF1, lineF2, lineF3, rotationW);
												
												// Attempt to parse data as float to validate data
												if(Single.TryParse(lineItems[7], NumberStyles.Float, CultureInfo.InvariantCulture, out time)==false)
												{
													error = true;
												}
		                                        else if(Int32.TryParse(lineItems[8], out keyframe) == false)
		                                        {
		                                            error = true;
		                                        }
		                                        else
		                                        {
		                                            // A keyframe value of 1 in the file marks that
		                                            // keyframe data exists and is passed to the recorder
		                                            // as -1; every other value is passed on unchanged.
		                                            if (keyframe == 1)
		                                            {                                                
		                                                hasKeyframeData = true;
		                                                keyframe = -1;
		                                            }
		                                            recorder.AddDataPoint(position, rotation, time, keyframe);
		                                        }
											}
										}
									}
									else
									{
		                                errorStatus = true;
		                                errorMessage = "Record " + i + ": Missing data in record";
									}
								}
								else
								{
			                        errorStatus = true;
			                        errorMessage = "Record " + i + " length is zero";
								}
							}
							else
							{
		                        errorStatus = true;
		                        errorMessage = "Record " + i + " is null";
							}
						}
				    }
				    else
				    {
				        errorStatus = true;
				        errorMessage = "Unable to use data in file (ERR1)";
				    }
				}
				else
				{
			        errorStatus = true;
			        errorMessage = "Unable to use data in file (ERR2)";
					errorMessage = "First record length is zero";
				}
            }
						
			// Checks run in order: parse error, then any structural error, then an empty record
			// count, which is also reported as an error.
			if (error)
			{
				loadOkToSave = false;
	            errorStatus = true;
	            errorMessage = "Parse error while processing file";
	            FileLoadError();
			}
			else if (errorStatus == true)
			{
				loadOkToSave = false;
	            FileLoadError();
			}
			else if (count == 0 && errorStatus == false)
			{
				loadOkToSave = false;
	            errorStatus = true;
	            errorMessage = "Unable to use data in file (ERR5)";
	            FileLoadError();
			}
			
           // On success the loaded file becomes the saved location, Save is disabled and Save As
           // enabled, and the recorder switches to autoplay or normal playback according to
           // autoPlay.
           if (loadOkToSave == true)
            {
                okToSave = false;
                okToSaveAs = true;
                fileDataSaved = true;
                savedFullPath = dlgFullPath;
                savedFilename = dlgFilename;
                if (hasKeyframeData)
                {
                    KeyframeDataAvailable(true);
                }
                else
                {
                    KeyframeDataAvailable(false);
                }
                if (autoPlay)
                {
                    SwitchToAutoPlayMode();
                }
                else
                {
                    SwitchToPlayMode();
                }
            }
            else
            {
                okToSave = false;
                okToSaveAs = false;
                KeyframeDataAvailable(false);
            }
        }
        file.Close();
    }
    
    private void Save(int mode)
    {
        string filename = string.Empty;
        string dataFolderPath = string.Empty;

        // At this point, unique file name not created (automatic mode), so use name 
        // that the filename previously used to save a file (Save or Save As was run in manual mode)
        if (savedFilename.Length > 0)
        {
            dataFolderPath = savedFullPath;
            filename = savedFilename;
        }
        else
        {
			filename = Application.loadedLevelName;
			if (useTimestamp)
			{
				filename += " " + System.DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");
			}
			filename += ".txt";
        	dataFolderPath = savePath + "/" + dataFolder;
        }
        
        // First check if Data folder exists.
        if (CheckDataFolderPath(dataFolderPath) == true)
        {
            if (mode == 0)
            {
                SaveFile(dataFolderPath, filename);
            }
            else
            {
                // Set vars and popup the dialog
                dlgMode = 1;
                dlgTitle = "Save As";
                dlgFullPath = dataFolderPath;
                dlgFilename = filename;
                
                CreateListOfFiles();
				windowRect = new Rect((Screen.width / 2) - (fileDialogWidth / 2), 50, fileDialogWidth, fileDialogHeight);

				SuppressAnimationList(true);
                showFileDialogWindow = true;
            }
        }
        else
        {
            errorStatus = true;
            errorMessage = "Unable to save data to: " + dataFolderPath;
        }
    }
    
    //--------------------------------------------------------------------------------------------------
    // Desc:  Invoked from automatic mode (code outside of this script), so mustn't suppressAnimationList.
    //--------------------------------------------------------------------------------------------------
    private void SaveFile(string dataFolderPath, string filename)
    {
        // Records the written location so later plain saves reuse it, and disables Save until new
        // changes arrive through KeyframeDataUpdated or MarkFileAsUnsaved.
        dataFilename = dataFolderPath + "/" + filename;
        SaveData();
        fileDataSaved = true;
        savedFullPath = dataFolderPath;
        savedFilename = filename;
        okToSave = false;
        okToSaveAs = true;
        
        
        // If user clicked load, but selected to save data first, this variable will be true.  Data is saved
        // and now can go ahead with user's initial request to load data
        if (loadFileAfterSavePrompt)
        {
			promptToSave = false;
			loadFileAfterSavePrompt = false;
			LoadFile();
        }
    }
    
    private void CreateListOfFiles()
    {
        // Directory.GetFiles lists only the top level of the folder and returns full paths, so the
        // dialog shows every file there, not just data files.
        fileList = Directory.GetFiles(dlgFullPath);
		scrollPosition = Vector2.zero;
        filenameList.Clear();
		string[] fileItems;
        for (int i=0; i<fileList.Length; i++)
        {
            // Paths are split on either separator, so the list shows the file names only.
            fileItems =  fileList[i].Split('\\', '/');
            filenameList.Add(fileItems[fileItems.Length-1]);
        }
    }
    
    private void SaveData()
    {
        int count = 0;
        Vector3 position;
        Quaternion rotation;
        float time;
        int keyframe;
        string textLine;
        
        // The file is opened for overwrite, so an existing file with this name is replaced. If no
        // enabled recorder is found, the file is still truncated and left empty.
        System.IO.StreamWriter file = new System.IO.StreamWriter(dataFilename, false);
        if (file == null)
        {
            errorStatus = true;
            errorMessage = "Unable to create StreamWriter write file";
            return;
        }
        
		OMS_Recorder recorder = this.GetComponent<OMS_Recorder>();
        if (recorder != null)
        {
            if (recorder.enabled == true)
            {
                // The first line holds the record count that LoadData reads back as its loop
                // limit, followed by one line per data point.
                count = recorder.GetDataCount();
                textLine = count.ToString();
                file.WriteLine(textLine);

                for (int i=0; i<count; i++)
                {
                    position = recorder.GetDataPosition(i);
                    rotation = recorder.GetDataRotation(i);
                    time = recorder.GetDataTime(i);
                    keyframe = recorder.GetDataKeyframe(i);
                    
                    // Fields are written in the order LoadData reads them back, the numbers in the
                    // invariant culture (dot decimals) that the reader parses.
                    textLine = (position.x).ToString(CultureInfo.InvariantCulture) + "," + (position.y).ToString(CultureInfo.InvariantCulture) + "," + (position.z).ToString(CultureInfo.InvariantCulture) + "," + (rotation.x).ToString(CultureInfo.InvariantCulture) + "," + (rotation.y).ToString(CultureInfo.InvariantCulture) + "," + (rotation.z).ToString(CultureInfo.InvariantCulture) + "," + (rotation.w).ToString(CultureInfo.InvariantCulture) + "," + (time).ToString(CultureInfo.InvariantCulture) + "," + (keyframe).ToString();
                    file.WriteLine(textLine);
                }
            }
        }        
        
        file.Close();
    }
    
    private bool CheckDataFolderPath(string dataFolderPath)
    {        
        bool result = true;
        
        if (CheckFolder(dataFolderPath) == false)
        {
            if (CreateFolder(dataFolderPath) == false)
            {
                result = false;
            }
        }

        return result;
    }
    
    private bool CheckFolder(string fullPath)
    {
    	bool result = false;
 
   		 if(Directory.Exists(fullPath))
    	{
    	    result = true;
    	}
    
    	return result;
    }
    
    /// <summary>
    /// Directory.CreateDirectory also creates any missing parent folders; the Exists check
    /// afterwards decides the result.
    /// </summary>
    private bool CreateFolder(string fullPath)
    {
    	bool result = true;
    
		Directory.CreateDirectory(fullPath);
	
		if (!Directory.Exists(fullPath))
		{    
			result = false;
		}
    	return result;
    }
    
    private void FileDialogWindow (int windowID)
    {
        GUIStyle filenameListStyle = GUI.skin.GetStyle("filenameList");
        
        GUI.skin.settings.cursorColor = Color.black;
        
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Path:", GUILayout.Width(60));
        GUILayout.Label(dlgFullPath + "/");
        GUILayout.EndHorizontal();        

        GUILayout.BeginHorizontal();
        GUILayout.Space(70);
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(fileDialogWidth-108), GUILayout.Height(200));
        for (int i=0; i<filenameList.Count; i++)
        {
            GUILayout.Label(filenameList[i], filenameListStyle);
            // Clicking a name in the list copies it into the filename field, which the user can
            // still edit.
            if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown)
            {
                dlgFilename = filenameList[i];
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Filename:", GUILayout.Width(60));
        // The filename field accepts at most 255 characters. Save and Open do nothing while it is
        // empty.
        dlgFilename = GUILayout.TextField(dlgFilename, 255);
        GUILayout.EndHorizontal();
        
        // Save/Cancel buttons
        GUILayout.BeginHorizontal();
        // With the default 600-pixel dialog width this leaves 320 pixels of space before the
        // buttons.
        GUILayout.Space(200 + fileDialogWidth - 480);
        if (dlgMode == 1)
        {
            if (GUILayout.Button("Save"))
            {
                if (dlgFilename.Length > 0)
                {
					SaveSelectedFile();
                }
            }
        }
        else if (dlgMode == 2)
        {
            if (GUILayout.Button("Open"))
            {
                if (dlgFilename.Length > 0)
                {
					OpenFileSelected();
                }
            }
    }
        if (GUILayout.Button("Cancel"))
        {
            // Cancel also drops a pending load-after-save request, so a later Save no longer opens
            // the load dialog.
            showFileDialogWindow = false;
			loadFileAfterSavePrompt = false;
			SuppressAnimationList(false);
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        
        // With no rectangle given, the whole window area works as a drag handle.
        GUI.DragWindow ();
    }
      
    
    private void SaveSelectedFile()
    {
        showFileDialogWindow = false;
		SuppressAnimationList(false);
        SaveFile(dlgFullPath, dlgFilename);
    }
    
    private void OpenFileSelected()
    {
        // Closes the dialog and restores the animation list before loading. This runs on every
        // load path, including those that never opened the dialog.
        showFileDialogWindow = false;
		SuppressAnimationList(false);
        if (File.Exists(dlgFullPath + "/" + dlgFilename))
        {
            dataFilename = dlgFullPath + "/" + dlgFilename;
            LoadData();
        }
        else
        {
            errorStatus = true;
            errorMessage = "File does not exist: " + dlgFilename;
        }
    }

	/// <summary>
	/// Forwards the keyframe flag only to an enabled OMS_RecAnimator on the same object; the other
	/// helpers below follow the same present-and-enabled pattern.
	/// </summary>
	private void KeyframeDataAvailable(bool keyframeDataAvailable)
	{
		OMS_RecAnimator recAnimator = this.GetComponent<OMS_RecAnimator>();
		if (recAnimator != null)
		{
			if (recAnimator.enabled == true)
			{
				recAnimator.KeyframeDataAvailable(keyframeDataAvailable);
			}
		}
	}

    //--------------------------------------------------------------------------------------------------
    // Desc:  Switch back to Play mode to play back loaded data. Invoked after data is loaded.
    //--------------------------------------------------------------------------------------------------
    private void SwitchToPlayMode()
    {
		OMS_Recorder recorder = this.GetComponent<OMS_Recorder>();
        if (recorder != null)
        {
            if (recorder.enabled == true)
            {
                recorder.SwitchToPlayMode(resetToPreviousScene);
                // okToSave is cleared only after the recorder has been told to switch modes.
                okToSave = false;
            }
        }
    }

    private void SwitchToAutoPlayMode()
    {
		OMS_Recorder recorder = this.GetComponent<OMS_Recorder>();
        if (recorder != null)
        {
            if (recorder.enabled == true)
            {
                recorder.AutoPlay(nextScene, loopPlayback);
            }
        }
    }

    private void FileLoadError()
    {
		OMS_Recorder recorder = this.GetComponent<OMS_Recorder>();
        if (recorder != null)
        {
            if (recorder.enabled == true)
            {
                recorder.FileLoadError();
            }
        }
    }
    
    private void SuppressAnimationList(bool status)
    {
		OMS_RecAnimator recAnimator = this.GetComponent<OMS_RecAnimator>();
		if (recAnimator != null)
		{
			if (recAnimator.enabled == true)
			{
				recAnimator.SuppressAnimationList(status);
			}
		}
    }

	public void CanSave(bool canSave)
	{
		// True enables both Save and Save As; false disables both, whatever was saved before.
		if (canSave)
		{
			okToSave = true;
			okToSaveAs = true;
		}
		else
		{
			okToSave = false;
			okToSaveAs = false;
		}
	}
	
	/// <summary>
	/// True hides the panel and false shows it.
	/// </summary>
	public void HidePanel(bool hide)
	{
		hidePanel = hide;
	}
	
	public void ClearFilename()
	{
		dataFilename = string.Empty;
	}
	
	public void MarkFileAsUnsaved()
	{
		// Clearing the saved name makes the next Save build a fresh timestamped file name instead
		// of overwriting the last file.
		fileDataSaved = false;
		savedFullPath = string.Empty;
		savedFilename = string.Empty;
		okToSave = true;
		okToSaveAs = true;
	}
	
	/// <summary>
	/// Returns dataFilename as it is after the save. If the data folder could not be created,
	/// nothing is written and the previous path is returned.
	/// </summary>
	public string AutoSave()
	{
		Save(0);
		return dataFilename;
	}
	
	public bool IsDataSaved()
	{
		return fileDataSaved;
	}

	public void MixerSave(int sessionID, string filename)
	{
		// The name is built as "<filename>.Session<sessionID>.<mixerFileID>.txt". Example:
		// filename "Take", session 3, ID 42 gives "Take.Session3.42.txt"; an empty filename gives
		// "Session3.42.txt". Setting savedFilename first makes Save(0) write to this name in
		// savePath/dataFolder.
		if (filename != string.Empty)
		{
			savedFilename = filename + ".";
		}
		else
		{
			savedFilename = string.Empty;
		}
		savedFilename += "Session" + sessionID + "." + mixerFileID + ".txt";
		savedFullPath = savePath + "/" + dataFolder;
		Save(0);
	}

	public void MixerLoad(int sessionID, string filename)
	{
		// Builds the same name as MixerSave, so a load with matching filename, session and
		// mixerFileID opens the file that the save wrote.
		if (filename != string.Empty)
		{
			dlgFilename = filename + ".";
		}
		else
		{
			dlgFilename = string.Empty;
		}
		dlgFilename += "Session" + sessionID + "." + mixerFileID + ".txt";
		dlgFullPath = savePath + "/" + dataFolder;
		OpenFileSelected();
	}

	//--------------------------------------------------------------------------------------------------
	// Desc:  Called from Get routine in OMS_Recorder on timer. The OMS_Recorder
	//        will pass in a Boolean indicating whether keyframe data is available.
	//--------------------------------------------------------------------------------------------------
	public void KeyframeDataUpdated(bool newKeyframeData)
	{
		// New keyframe data always enables Save. Without it, Save is turned off only when the data
		// is already saved, so unsaved changes keep Save enabled.
		if (newKeyframeData)
		{
			okToSave = true;
		}
		else if (fileDataSaved)
		{
			okToSave = false;
		}
	}
	
	//--------------------------------------------------------------------------------------------------
	// Desc: Called from outside this script when a new scene is loaded.
	//       The URL variable will indicate what to do.
	//--------------------------------------------------------------------------------------------------
	public void ResetFileInfo(string url)
	{
		// "reset" clears every file setting and disables both save buttons. Any other value is
		// taken as the current file path shown in the title, with only Save As enabled.
		if (url == "reset")
		{		
			okToSave = false;	
			okToSaveAs = false;
			dataFilename = string.Empty;
			dlgFilename = null;
			fileDataSaved = true;
			savedFullPath = string.Empty;
			savedFilename = string.Empty;
		}
		else
		{
			dataFilename = url;
			dlgFilename = string.Empty;
			okToSave = false;
			okToSaveAs = true;
			fileDataSaved = true;
			savedFullPath = string.Empty;
			savedFilename = string.Empty;
		}
	}
	
	//--------------------------------------------------------------------------------------------------
	// Desc:  Load the given file and play it back.
	//--------------------------------------------------------------------------------------------------
	public void LoadAndPlayFile(string pFullPath, string pFilename, bool pAutoPlay, string pNextScene)
	{
	    dlgFullPath = pFullPath;
	    dlgFilename = pFilename;
		// autoPlay is read later by LoadData to choose between autoplay and normal playback, and
		// nextScene is passed to the recorder's AutoPlay.
		autoPlay = pAutoPlay;
		nextScene = pNextScene;
	    OpenFileSelected();
	}
}
