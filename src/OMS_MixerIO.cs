/*
 * Gives the OMS_Mixer component on the same GameObject an on-screen panel and a file dialog for
 * loading and saving its data, plus the session ID bookkeeping that ties a data file to the
 * mixer's own files. Loading runs from the Load button through LoadFilePreCheck, which asks to
 * save unsaved data first, to LoadFile, which opens the dialog, then OpenFileSelected, then
 * LoadData. LoadData parses a count line and then time,keyframe records into the mixer, and
 * LoadAll takes the session ID from the filename before the mixer switches to play or autoplay.
 * Saving either writes straight through SaveFile and SaveData (Save(0)) or goes through the same
 * dialog in save mode. The fields okToSave, okToSaveAs, fileDataSaved and
 * savedFullPath/savedFilename record whether the current data is on disk, and the mixer and
 * animator change them through the public methods. Errors only set errorStatus and errorMessage,
 * which OnGUI shows as a dismissible box.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public class OMS_MixerIO : MonoBehaviour {

	public GUISkin optionalGUISkin;
	public GUISkin fileDialogGUISkin;
	/// <summary>
	/// An empty value is replaced by Application.dataPath in Start; every data path is built by
	/// appending "/" and dataFolder to it.
	/// </summary>
	public string savePath;

	private int leftPanelX = 6;
	private int leftPanelY = 6;

	private bool okToSave;
	private bool okToSaveAs;
	private bool promptToSave;
	/// <summary>
	/// Set when Load is pressed with unsaved data; SaveFile checks it to open the load dialog once
	/// the save completes, and Don't Save, Cancel and the dialog's Cancel clear it.
	/// </summary>
	private bool loadFileAfterSavePrompt;
	/// <summary>
	/// Besides showing the error box, a true value ends the LoadData record loop, which is why
	/// LoadFile clears it before a new load.
	/// </summary>
	private bool errorStatus;
	private string errorMessage;
	private string errorMessageHeader = "Object Motion Studio Mixer Error:";

	/// <summary>
	/// Set by the mixer through HidePanel or by autoplay in Start, while userHideDisplay is toggled
	/// by the Alt keys; either one hides the panel, but neither hides the error box.
	/// </summary>
	private bool hidePanel;
	private bool userHideDisplay;
	private KeyCode hideLeftKey = KeyCode.LeftAlt;
	private KeyCode hideRightKey = KeyCode.RightAlt;
	private float keyPressTime;

	private string saveButtonLabel = string.Empty;
	private string saveAsButtonLabel= string.Empty;

	public string dataFolder = "OMS_Session";
	private string dataFilename = string.Empty;
	private string savedFullPath = string.Empty;
	private string savedFilename = string.Empty;
	private string mixerFilename = string.Empty;

	public bool useTimestamp = true;
	/// <summary>
	/// Starts true so the first Load opens the dialog without the save prompt.
	/// </summary>
	private bool fileDataSaved = true;
	/// <summary>
	/// Written into new filenames and passed to the mixer's SaveAll and LoadAll; CreateSessionID or
	/// the number parsed from a loaded filename replaces it.
	/// </summary>
	private int sessionID = 1;

	// Used by FileDialog
	private string dlgTitle;
	private string dlgFullPath;
	private string dlgFilename;
	private int dlgMode; // 1. Save 2. Open
	private float doubleTapTime = 0.5f;
	private int fileDialogWidth = 600;
	private int fileDialogHeight = 328;

	/// <summary>
	/// Stays zero-sized until LoadFile or Save(1) centres it; GUI.Window returns the dragged
	/// position, which OnGUI stores back here.
	/// </summary>
	private Rect windowRect = new Rect(0,0,0,0);
	private bool showFileDialogWindow;
	private List<string> filenameList = new List<string>();
	/// <summary>
	/// Holds the full paths from Directory.GetFiles, while filenameList holds the bare names shown
	/// in the dialog.
	/// </summary>
	private string[] fileList;
	Vector2 scrollPosition = Vector2.zero;

	// AutoPlay Mode data
	public bool autoPlay = false;
	/// <summary>
	/// Latches once AutoPlay has run, so Update starts it only once while autoPlay stays true.
	/// </summary>
	private bool autoPlayMode;
	public string autoPlayFilename;
	public bool loopPlayback;
	public string nextScene; // if set, make sure to add it to the Project Build Settings List

	// hide panel
	public bool hidePanelFromPlayer;

	/// <summary>
	/// Checks nextScene before any load; CanStreamedLevelBeLoaded is false for a scene that is not
	/// in the build, and the message is appended rather than replaced.
	/// </summary>
	void Awake() {
		if (nextScene != null && nextScene.Length > 0) {
			if (!Application.CanStreamedLevelBeLoaded(nextScene)) { 
				errorStatus = true;
				errorMessage += "Next Sceen specified in inspector doesn't exist: " + nextScene;
			}
		}
	}

	// Use this for initialization
	void Start () {
		// Set save path if nothing specified
		if (savePath.Length == 0) {
			savePath = Application.dataPath;
		}
		else {
			// error check the save path
			if (!CheckFolder(savePath)) {
				errorMessage = "Save path specified does not exist";
				errorStatus = true;
			}
		}
		// set default play panel mode
		if (autoPlay) {
			hidePanel = true;
		}
	}
	
	void Update() {
		// Runs on the first Update with autoPlay set, not in Start, so the save path has already
		// been settled by Start.
		if (autoPlay && !autoPlayMode) {
			autoPlayMode = true;
			AutoPlay();
		}
		if (Input.GetKeyUp(hideLeftKey) || Input.GetKeyUp(hideRightKey)) {
			// A release within doubleTapTime of the last one is ignored (double-tap guard)
			if (Time.time - keyPressTime > doubleTapTime ) {
				if (userHideDisplay) {
					userHideDisplay = false;
				}
				else {
					userHideDisplay = true;
				}
			}
			// Updated on every release, even ignored ones: a release at 2.0 s toggles, one at 2.3
			// s is ignored and moves the mark to 2.3, and one at 2.7 s is ignored too.
			keyPressTime = Time.time;
		}
	}

	/// <summary>
	/// Loads autoPlayFilename from savePath/dataFolder through OpenFileSelected, the same path as
	/// the dialog's Open button; a null or empty name only raises the error box.
	/// </summary>
	void AutoPlay() {
		if (autoPlayFilename != null) {
			if (autoPlayFilename.Length > 0) {
				dlgFullPath = savePath + "/" + dataFolder;
				dlgFilename = autoPlayFilename;
				OpenFileSelected();
			}
			else {
				errorStatus = true;
				errorMessage = "AutoPlay file not specified";
			}
		}
		else {
			errorStatus = true;
			errorMessage = "AutoPlay file not specified";
		}
	}

	void OnGUI() {

		// The dialog uses its own skin and is drawn first; the skin is then set again, with null
		// meaning Unity's default, for the error box and panel.
		if (showFileDialogWindow) {
			GUI.skin = fileDialogGUISkin;
			windowRect = GUI.Window(0, windowRect, FileDialogWindow, dlgTitle, GUI.skin.GetStyle("window"));
		}
	
		if (optionalGUISkin != null) {
			GUI.skin = optionalGUISkin;
		}
		else {
			GUI.skin = null;
		}
		// Drawn before the hide checks, so errors show even with the panel hidden; a left mouse
		// press anywhere dismisses the box as well as OK.
		if (errorStatus) {
			GUI.Box(new Rect(Screen.width/2 - 158, Screen.height/2 - 34, 300, 74), string.Empty);
			GUI.Label(new Rect(Screen.width/2 - 154, Screen.height/2 - 30, 292, 48), errorMessageHeader + "\n" + errorMessage);
			if (GUI.Button(new Rect(Screen.width/2 + 10, Screen.height/2 + 10, 120, 24),"OK")) {
				errorStatus = false;
				errorMessage = string.Empty;
			}
			// left mouse button
			int leftMouseBtn = 0;
			if (Input.GetMouseButtonDown(leftMouseBtn)) {
				errorStatus = false;
				errorMessage = string.Empty;
			}
		}

		// hide display if flag is set
		if (hidePanel || hidePanelFromPlayer) {
			return;
		}
		if (userHideDisplay) {
			return;
		}

		// display current data filename
		if (dataFilename.Length != 0) {
			// Width is guessed at 8 pixels per character and centred, so a 40-character path gives
			// a 320-pixel box starting 160 pixels left of centre.
			int w = dataFilename.Length * 8;
			GUI.Box(new Rect(Screen.width/2 - w/2, 6, w, 24), dataFilename);
		}

		GUI.Box(new Rect(leftPanelX,leftPanelY,108,96), string.Empty);
		GUI.Label(new Rect(leftPanelX+42, leftPanelY+2, 100, 24), "Mixer");

		// Load is always clickable; the Save and Save As blocks below set GUI.enabled for their
		// own buttons.
		GUI.enabled = true;
		if (GUI.Button(new Rect(leftPanelX+4, leftPanelY+24, 100, 20),"Load...")) {
			LoadFilePreCheck();
		}

		if (okToSave) {
			GUI.enabled = true;
			// The asterisk marks changes not yet written to disk.
			saveButtonLabel = "Save*";
		}
		else {
			GUI.enabled = false;
			saveButtonLabel = "Save";
		}

		if (GUI.Button(new Rect(leftPanelX+4, leftPanelY+48, 100, 20),saveButtonLabel)) {
			Save(0);
		}


		if (okToSaveAs) {
			GUI.enabled = true;
			if (okToSave) {
				saveAsButtonLabel = "Save As...*";
			}
			else {
				saveAsButtonLabel = "Save As...";
			}
		}
		else {
			GUI.enabled = false;
			saveAsButtonLabel = "Save As...";
		}

		if (GUI.Button(new Rect(leftPanelX+4, leftPanelY+72, 100, 20),saveAsButtonLabel)) {
			Save(1);
		}

		// Save picks direct Save(0) when a previous file can be overwritten, otherwise Save As;
		// loadFileAfterSavePrompt stays true, so SaveFile opens the load dialog after writing.
		if (promptToSave) {
			GUI.enabled = true;
			GUI.Box(new Rect(Screen.width/2 - 142, 150, 318, 56), string.Empty);
			GUI.Label(new Rect(Screen.width/2 - 64, 154, 225, 24), "Data not saved! Save now?");
			if (GUI.Button(new Rect(Screen.width/2 + 70, 178, 100, 24),"Save")) {
				promptToSave = false;
				if (okToSave) {
					Save(0);
				}
				else {
					Save(1);
				}
			}
			if (GUI.Button(new Rect(Screen.width/2 - 34, 178, 100, 24),"Don't Save")) {
				promptToSave = false;
				loadFileAfterSavePrompt = false;
				LoadFile();
			}
			if (GUI.Button(new Rect(Screen.width/2 - 138, 178, 100, 24),"Cancel")) {
				loadFileAfterSavePrompt = false;
				promptToSave = false;
			}
		}

	}

	/// <summary>
	/// Only unsaved data triggers the prompt; otherwise the load dialog opens at once.
	/// </summary>
	private void LoadFilePreCheck() {
		if (!fileDataSaved) {
			promptToSave = true;
			loadFileAfterSavePrompt = true;
		}
		else {
			LoadFile();
		}
	}
	
	/// <summary>
	/// The dialog lists savePath, or savePath/dataFolder; a missing default OMS_Session folder is
	/// created, while any other missing folder raises an error and no dialog opens.
	/// </summary>
	void LoadFile() {
		errorStatus = false;
		dlgMode = 2; // Open
		dlgTitle = "Load File";
		if (dataFolder.Length == 0) {
			dlgFullPath = savePath;
		}
		else {
			dlgFullPath = savePath + "/" + dataFolder;
			if (!CheckFolder(dlgFullPath)) {
				if (dataFolder == "OMS_Session") {
					if (!CreateFolder(dlgFullPath)) {
						errorStatus = true;
						errorMessage = "Unable to create OMS_Session folder";
					}
				}
				else {
					errorStatus = true;
					errorMessage = "Session folder does not exist: " + dlgFullPath;
					return;
				}
			}
		}
		dlgFilename = string.Empty;
		CreateListOfFiles();
		windowRect = new Rect(Screen.width/2 - fileDialogWidth/2, 50, fileDialogWidth, fileDialogHeight);
		showFileDialogWindow = true;
	}

	/// <summary>
	/// Reads the format SaveData writes: a first line with the record count, then that many
	/// "time,keyframe" lines. For "2", "0.5,0", "1.25,1" the mixer gets AddDataPoint(0.5, 0) and
	/// AddDataPoint(1.25, -1), and keyframe data is reported as available.
	/// </summary>
	void LoadData() {
		// load data into an array
		bool loadSucceeded = true;
		string line;
		int arrayCount = 0;
		int i = 0;
		bool stopParsing = false;
		bool atLeastOneKeyframePresent = false;

		string[] parsedLine;
		float parsedTime;
		int parsedFrame;

		// The file is read only when an OMS_Mixer is present and enabled; otherwise nothing is
		// parsed and the reader is only closed.
		StreamReader sr = new StreamReader(dataFilename);
		if (sr == null) {
			errorStatus = true;
			errorMessage = "Unable to create StreamReader to read file";
			FileLoadError();
			return;
		}

		OMS_Mixer mixer = GetComponent<OMS_Mixer>();
		if (mixer != null) {
		if (mixer.enabled) {

			// clear data so it is ready to add data
			mixer.ClearData();

			// read first record which is the number of data points following
			line = sr.ReadLine();
			if (line == null) {
				line = string.Empty;
			}
			if (line.Length > 0) {
				// visual check
				if (int.TryParse(line, out arrayCount)) {
					// parse the records into the anim array
					while ((i < arrayCount) && (!stopParsing && !errorStatus))  {
						line = sr.ReadLine();
						if (line != null) {
							if (line.Length > 0) {
								parsedLine = line.Split(',');
								// Fields after the second are ignored.
								if (parsedLine.Length >= 2) {
									// Invariant culture matches SaveData's output, so "1.25"
									// parses the same under any system locale.
									if (!Single.TryParse (parsedLine[0], NumberStyles.Float, CultureInfo.InvariantCulture, out parsedTime)) {
										stopParsing = true;
									}
									else if (!Int32.TryParse(parsedLine[1], out parsedFrame)) {
										stopParsing = true;
									}
									else {
										// A stored keyframe value of 1 is handed to the mixer as
										// -1 and marks the file as holding keyframes.
										if (parsedFrame == 1) {
											atLeastOneKeyframePresent = true;
											parsedFrame = -1;
										}
										mixer.AddDataPoint(parsedTime, parsedFrame);
									}
								}
								else {
									errorStatus = true;
									errorMessage = "Record " + i + ": Missing data in record";
								}
							}
							else {
								errorStatus = true;
								errorMessage = "Record " + i + " is null";
							}
						}
						else {
							errorStatus = true;
							errorMessage = "Record " + i + " length is zero";
						}
						i++;
					}
				}
				else {
					errorStatus = true;
					errorMessage = "Unable to use data in file (ERR1)";
				}
			}
			else {
					errorStatus = true;
					errorMessage = "Unable to use data in file (ERR2)";
					errorMessage = "First record length is zero";
			}
		}
		
		sr.Close();

		// Checked in order: parse failure, any other error, then a count of zero, which is treated
		// as unusable even with no error; each one tells the mixer through FileLoadError.
		if (stopParsing) {
			loadSucceeded = false;
			errorStatus = true;
			errorMessage = "Parse error while processing file";
			FileLoadError();
		}
		else if (errorStatus) {
			loadSucceeded = false;
			FileLoadError();
		}
		else if ((arrayCount == 0) && (!errorStatus)) {
			loadSucceeded = false;
			errorStatus = true;
			errorMessage = "Unable to use data in file (ERR5)";
			FileLoadError();
		}
				
		// Every failure path above sets loadSucceeded false.
		if (loadSucceeded) {
			// Save stays off until the next change, Save As is on, and the remembered path and
			// name let Save(0) write back to this same file.
			okToSave = false;
			okToSaveAs = true;
			fileDataSaved = true;
			savedFullPath = dlgFullPath;
			savedFilename = dlgFilename;
			if (atLeastOneKeyframePresent) {
				KeyframeDataAvailable(true);
			}
			else {
				KeyframeDataAvailable(false);
			}
			// Runs before the play switch because it sets sessionID from the filename and lets the
			// mixer load its matching files.
			LoadAll();
			if (autoPlay) {
				SwitchToAutoPlayMode();
			}
			else {
				SwitchToPlayMode();
			}
		}
		else {
			okToSave = false;
			okToSaveAs = false;
			KeyframeDataAvailable(false);
		}
		}
		else {
			// Without an enabled mixer nothing is parsed and the panel's state is left as it was.
			sr.Close();
		}
	}

	// save data
	// filename = < scene name >.Session<id>.yyyy-MM-dd HH.mm.ss.txt
	// timestamp is optional
	// folder can be specified by public variable
	// folder is created relative to savePath if doesn't exist
	// writes total number of records, then <time>,<value> pairs
	void Save(int mode) {
		// check if using previous file info
		string filename = string.Empty;
		string dataFolderPath = string.Empty;

		// A remembered file is reused, so repeated saves overwrite it with the same session ID
		// instead of taking a new one.
		if (savedFilename.Length > 0) {
			dataFolderPath = savedFullPath;
			filename = savedFilename;
			mixerFilename = Application.loadedLevelName;
		}
		else {
			// Bumps the counter file before the mode is checked, so a Save As that is then
			// cancelled still uses up an ID.
			CreateSessionID();
	
			// filename
			mixerFilename = Application.loadedLevelName;
			// LoadAll later reads the ID back from the second dot-separated part of this name, so
			// a scene name containing a dot would not round-trip.
			filename = mixerFilename + ".Session" + sessionID.ToString();
			if (useTimestamp) {
				// The timestamp uses dots rather than colons and only adds parts after the ID,
				// leaving the part LoadAll reads in place.
				filename += "." + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");
			}
			filename += ".txt";
			dataFolderPath = savePath + "/" + dataFolder;
		}

		if (CheckDataFolderPath(dataFolderPath)) {
			if (mode == 0) {
				SaveFile(dataFolderPath, filename);
				// The mixer's SaveAll receives the session ID stored in the field: the last
				// CreateSessionID call's, or that of the session last loaded.
				SaveAll(mixerFilename);
			}
			else {
				dlgMode = 1; // Save
				dlgTitle = "Save As";
				dlgFullPath = dataFolderPath;
				dlgFilename = filename;
				CreateListOfFiles();
				windowRect = new Rect(Screen.width/2 - fileDialogWidth/2, 50, fileDialogWidth, fileDialogHeight);
				showFileDialogWindow = true;
			}
		}
		else {
			errorStatus = true;
			errorMessage = "Unable to save data to: " + dataFolderPath;			
		}
	}
	
	/// <summary>
	/// Keeps a counter in sessionID.txt inside the data folder: a missing file starts at 1, and
	/// otherwise the first line plus one is used, so a stored 4 yields 5. The value left in
	/// sessionID is then written back over the file.
	/// </summary>
	void CreateSessionID() {
		string line = string.Empty;
		string dataFolderPath = savePath + "/" + dataFolder;

		if (CheckDataFolderPath(dataFolderPath) ) {
			string filename = dataFolderPath + "/sessionID.txt";

			if (!System.IO.File.Exists(filename)) {
				sessionID = 1;
			}
			else {
			// read previous session ID and add 1, save back to file
			// ASSUMPTION: session ID files not deleted!
			StreamReader sr = new StreamReader(filename);
			line = sr.ReadLine();
			sr.Close();

			if (line != null) {
				if (Int32.TryParse(line, out sessionID)) {
					sessionID++;
				}
				else {
					errorStatus = true;
					errorMessage = "Unable to generate new session ID (ERR2)";
				}
			}
			else {
				errorStatus = true;
				errorMessage = "Unable to generate new session ID (ERR1)";
			}
			}

			StreamWriter sw = new StreamWriter(filename);
			line = sessionID.ToString();
			sw.WriteLine(line);
			sw.Close();
		}
		else {
			errorStatus = true;
			errorMessage = "Unable to open sessionID file: " + dataFolderPath;
		}
	}

	/// <summary>
	/// Also sets dataFilename, which the panel shows at the top; when the save came from the load
	/// prompt it continues straight into LoadFile.
	/// </summary>
	void SaveFile(string dataFolderPath, string filename) {
		// save data
		dataFilename = dataFolderPath + "/" + filename;
		SaveData();
		fileDataSaved = true;
		savedFullPath = dataFolderPath;
		savedFilename = filename;
		okToSave = false;
		okToSaveAs = true;
		// if from a prompt to save, then load a file
		if (loadFileAfterSavePrompt) {
			promptToSave = false;
			loadFileAfterSavePrompt = false;
			LoadFile();
		}
	}

	/// <summary>
	/// Passes the current sessionID so the mixer's own files match the data file's name.
	/// </summary>
	void SaveAll(string pMixerFilename) {
		OMS_Mixer mixer = GetComponent<OMS_Mixer>();
		if (mixer != null) {
		if (mixer.enabled) {
			mixer.SaveAll(sessionID, pMixerFilename);			
		}
		}
		
	}

	/// <summary>
	/// "Lab.Session7.txt" splits into "Lab", "Session7" and "txt"; removing "Session" or "session"
	/// leaves "7", so sessionID becomes 7 and the mixer gets LoadAll(7, "Lab"). A name with no dot
	/// is rejected.
	/// </summary>
	void LoadAll() {
		string tmpmixerFilename = string.Empty;

		// parse dlgFilename for sessionID
		string[] parsedFilename = null;
		int tmpSessionID = 0;

		if (dlgFilename.Length > 0) {
			parsedFilename = dlgFilename.Split(new char[] {'.'});
			if (parsedFilename.Length >= 2) {
				tmpmixerFilename = parsedFilename[0];
				parsedFilename[1] = parsedFilename[1].Replace("Session", string.Empty);
				parsedFilename[1] = parsedFilename[1].Replace("session", string.Empty);
				if (Int32.TryParse(parsedFilename[1], out tmpSessionID)) {
						sessionID = tmpSessionID;
						OMS_Mixer mixer = GetComponent<OMS_Mixer>();
						if (mixer != null) {
						if (mixer.enabled) {
						mixer.LoadAll(tmpSessionID, tmpmixerFilename);			
						}
						}
				}
				else {
					errorStatus = true;
					errorMessage = "Unable to parse sessionID: " + parsedFilename[1];
				}
			}
			else {
				errorStatus = true;
				errorMessage = "Invalid session filename: " + dlgFilename;
			}
		}
		else {
			errorStatus = true;
			errorMessage = "Unable to load session data files";
		}
	}
	
	void CreateListOfFiles() {
		string[] parsedPath;
		string tmpFilename = string.Empty;
		// The scroll resets and the list is rebuilt each time a dialog opens, so it reflects the
		// folder at that moment.
		fileList = Directory.GetFiles(dlgFullPath);
		scrollPosition = Vector2.zero;
		filenameList.Clear();
		for (int i=0; i<fileList.Length; i++) {
			// Splits on either separator, so the list shows the file names only. The counter and ID
			// files are hidden from the list so they cannot be opened as sessions.
			parsedPath = fileList[i].Split(new char[] {'\\', '/'});
			tmpFilename = parsedPath[parsedPath.Length-1];
			if (tmpFilename != "sessionID.txt" ) {
			if (tmpFilename != "mixerFileID.txt") {
			if (tmpFilename != "animationID.txt") {
				filenameList.Add(tmpFilename);
			}
			}
			}
		}
	}

	// save the weight data to disk
	void SaveData() {
		int count = 0;
		float tmpTime;
		int tmpFrame;
		string tmpStr;

		// The false argument overwrites, so with no enabled mixer the file is still created or
		// emptied, then closed with nothing in it.
		StreamWriter sw = new StreamWriter(dataFilename, false);
		if (sw == null) {
			errorStatus = true;
			errorMessage = "Unable to create StreamWriter write file";
			return;
		}

		// save the weight data
		OMS_Mixer mixer = GetComponent<OMS_Mixer>();
		if (mixer != null) {
		if (mixer.enabled) {
			// record count on first line
			count = mixer.GetDataCount();
			tmpStr = count.ToString();
			sw.WriteLine(tmpStr);
			// write the data
			for (int i=0; i<count; i++) {
				tmpTime = mixer.GetDataTime(i);
				tmpFrame = mixer.GetDataKeyframe(i);
				// Invariant culture writes a '.' decimal point regardless of locale, which
				// LoadData's parse expects.
				tmpStr = tmpTime.ToString(CultureInfo.InvariantCulture) + "," + tmpFrame.ToString();
				sw.WriteLine(tmpStr);
			}
		}
		}
		// clean up
		sw.Close();
	}

	/// <summary>
	/// True when the folder already exists or could be created.
	/// </summary>
	bool CheckDataFolderPath(string dataFolderPath) {
		bool check = true;
		
		// if doesn't exist, create the data folder for save
		if (!CheckFolder(dataFolderPath)) {
			if (!CreateFolder(dataFolderPath)) {
				check = false;
			}
		}
		return check;
	}
	
	bool CheckFolder(string fullPath) {
		bool check = false;
		if (Directory.Exists(fullPath)) {
			check = true;
		}
		return check;
	}
	
	bool CreateFolder(string fullPath) {
		bool check = true;
		// Success is judged by checking the folder again afterwards rather than by the call
		// itself.
		Directory.CreateDirectory(fullPath);
		if (!Directory.Exists(fullPath)) {
			check = false;
		}
		return check;
	}
	


	// Opens a File Window
	void FileDialogWindow(int windowID) {
		GUIStyle boxStyle = GUI.skin.GetStyle("filenameList");
		GUI.skin.settings.cursorColor = Color.black;
		
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Path:", GUILayout.Width(60));
		GUILayout.Label(dlgFullPath + "/");
		GUILayout.EndHorizontal();
		
		// filename list scroll
		GUILayout.BeginHorizontal();
		GUILayout.Space(70);
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(fileDialogWidth-108), GUILayout.Height(200));
		for (int i = 0; i < filenameList.Count; i++) {
			GUILayout.Label(filenameList[i], boxStyle);
			// The hit test uses the label just laid out and reacts only on a MouseDown event.
			if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown) {
				dlgFilename = filenameList[i];
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Filename:", GUILayout.Width(60));
		dlgFilename = GUILayout.TextField(dlgFilename, 255); 
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		// With a 600-pixel dialog this is 320 pixels of space, pushing the buttons to the right.
		GUILayout.Space(200+fileDialogWidth-480);
		if (dlgMode == 1) {
			if (GUILayout.Button("Save") && dlgFilename.Length > 0) {
				SaveSelectedFile();
			}
		}
		else if (dlgMode == 2) {
			if (GUILayout.Button("Open") && dlgFilename.Length > 0) {
				OpenFileSelected();
			}
		}

		if (GUILayout.Button("Cancel")) {
			showFileDialogWindow = false;
			loadFileAfterSavePrompt = false;
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		GUI.DragWindow();
	}

	void SaveSelectedFile() {
		showFileDialogWindow = false;
		SaveFile(dlgFullPath, dlgFilename);
		// mixerFilename still holds the scene name set by the Save call that opened this dialog.
		SaveAll(mixerFilename);
	}

	void OpenFileSelected() {
		showFileDialogWindow = false;
		// check if file exists, then load data, or throw error
		if (System.IO.File.Exists(dlgFullPath + "/" + dlgFilename)) {
			dataFilename = dlgFullPath + "/" + dlgFilename;
			LoadData();
		}
		else {
			errorStatus = true;
			errorMessage = "File does not exist: " + dlgFullPath + "/" + dlgFilename;
		}
	}
	


	// tells the animator that the data is loaded
	void KeyframeDataAvailable(bool keyframeDataAvailable) {
		OMS_MixerAnimator mixerAnimator = GetComponent<OMS_MixerAnimator>();
		if (mixerAnimator != null) {
		if (mixerAnimator.enabled) {
			mixerAnimator.KeyframeDataAvailable(keyframeDataAvailable);
		}
		}
	}

	void SwitchToPlayMode() {
		OMS_Mixer mixer = GetComponent<OMS_Mixer>();
		if (mixer != null) {
		if (mixer.enabled) {
			mixer.SwitchToPlayMode();
			// Save is disabled only when an enabled mixer actually switched.
			okToSave = false;
		}
		}
	}

	void SwitchToAutoPlayMode() {
		OMS_Mixer mixer = GetComponent<OMS_Mixer>();
		if (mixer != null) {
		if (mixer.enabled) {
			mixer.AutoPlay(nextScene, loopPlayback);
		}
		}
	}

	void FileLoadError() {
		OMS_Mixer mixer = GetComponent<OMS_Mixer>();
		if (mixer != null) {
		if (mixer.enabled) {
			mixer.FileLoadError();
		}
		}
	}

	// called by Mixer to enable save
	public void CanSave(bool canSave) {
		if (canSave) {
			okToSave = true;
			okToSaveAs = true;
		}
		else {
			okToSave = false;
			okToSaveAs = false;
		}
	}
	
	// called by Mixer to hide gui display
	public void HidePanel(bool hide) {
		hidePanel = hide;
	}

	// clears filename and path
	public void ClearFilename() {
		dataFilename = string.Empty;
	}
	
		// this is called when a private data setter is called
	public void MarkFileAsUnsaved() {
			fileDataSaved = false;
			savedFullPath = string.Empty;
			savedFilename = string.Empty;
			okToSave = true;
			okToSaveAs = true;
	}
	
	/// <summary>
	/// Returns the full path SaveFile just set; if the folder could not be made, no write happens
	/// and the previous value comes back.
	/// </summary>
	public string AutoSave () {
		// autosave data
		Save(0); // don't save as
		return dataFilename;
	}
	
	public bool IsDataSaved() {
		return fileDataSaved;
	}

		// called from Animator
	public void KeyframeDataUpdated(bool newKeyframeData) {
			if (newKeyframeData) {
				okToSave = true;
			}
			else {
				if (fileDataSaved) {
					okToSave = false;
				}
			}
	}

	// called from WebManager
	public void ResetFileInfo(string url) {
		if (url == "reset") {
			okToSave = false;
			okToSaveAs = false;
			dataFilename = string.Empty;
			dlgFilename = null;
			fileDataSaved = true;
			savedFullPath = string.Empty;
			savedFilename = string.Empty;
		}
		else {
			dataFilename = url;
			dlgFilename = string.Empty;
			okToSave = false;
			okToSaveAs = true;
			fileDataSaved = true;
			savedFullPath = string.Empty;
			savedFilename = string.Empty;
		}
	} 

		// called by OMS_MixerTestStartup to load new file into Viewer
	public void LoadAndPlayFile(string pFullPath, string pFilename, bool pAutoPlay, string pNextScene) {
		// this will call OpenFileSelected() with these values
		dlgFullPath = pFullPath;
		// autoPlay is set before loading so that, on success, LoadData chooses
		// SwitchToAutoPlayMode over SwitchToPlayMode.
		dlgFilename = pFilename;
		autoPlay = pAutoPlay;
		nextScene = pNextScene;
		OpenFileSelected();
	}

}
