using UnityEngine;
using System.Globalization;
using System.Text.RegularExpressions;  // for Regex

public class OMS_Website : MonoBehaviour {
	public GUISkin optionalGUISkin = null;
	public string url = null;
	private WWW www;								// WWW class variable used to download a file from the URL
	private bool waitingForDownload = false;		// Flag to specify whether or not the logged data file is currently being downloaded
	private bool errorStatus = false;				// Flag to specify whether an error occurred while processing the data file
	private string errorMessageHeader = "Object Motion Studio Website Error:";
	private string errorMessage = string.Empty;		// Used to store a specific error message describing the error that occurred while processing the file
	private bool promptForURL = false;				// Flag to specify whether the user is currently being prompted for a URL
	private bool hidePanel = false;					// Flag to specify whether to hide display the control panel
	private bool userHideDisplay = false;			// Flag to specify whether the user has opted to hide the control panel
	private float keyPressTime = 0.0f;
	public bool autoPlay = false;					// Setting to specify whether to attempt to load a specified logged data file directly after the current scene is loaded
	private bool autoPlayMode = false;				// Autoplay state
	public string nextScene = null;					// The scene to be played. If no value is specified, this is set to the current scene
	public bool loopPlayback = false;				// Setting to specify whether to loop playback of the logged data file
	public bool hidePanelFromPlayer = false;		// Setting to specify whether hide the control panel
	private int leftPanelX = 6;						// X-coordinate of the control panel
	private int leftPanelY = 390;					// Y-coordinate of the control panel
	private KeyCode hideLeftKey = KeyCode.LeftControl;	// User double tap key to hide control panel
	private KeyCode hideRightKey = KeyCode.RightControl;	// User double tap key to hide control panel
	private float doubleTapTime = 0.5f;					// Delay before allowing hiding control panel with double tap again
	public bool showDownloadProgress = true;		// Setting to specify whether to show download progress percentage

	private void Awake()
	{
		if(nextScene != null && nextScene.Length > 0 && !Application.CanStreamedLevelBeLoaded(nextScene))
		{
			errorStatus = true;
			errorMessage += "PlaybackScene specified in inspector doesn't exist or is not in the build settings: " + nextScene;
		}
	}

	// Game engine calls the Update function once per game frame
	private void Update()
	{
		if(autoPlay && !autoPlayMode)
		{
			autoPlayMode = true;
			ProcessURL();
		}

		// Check if the downloading of the logged data file is currently being processed
		if(waitingForDownload && www.isDone)
		{
			// Update this flag to specify that the file is no longer being downloaded
			waitingForDownload = false;

			// Check if an error downloading the file has occurred
			if(www.error != null)
			{
				// Update this flag to specify that an error has occurred
				errorStatus = true;

				// Get the description of any error that occurred
				errorMessage = www.error;

				FileLoadError();
			}
			else
			{
				// Process the file
				ProcessFile();
			}
		}

		if(Input.GetKeyUp(hideLeftKey) || Input.GetKeyUp(hideRightKey))
		{
			if(Time.time - keyPressTime > doubleTapTime)
			{
				if(userHideDisplay)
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

	// Processes the URL
	private void ProcessURL()
	{
		if(url != null)
		{
			// Check if a URL was specified
			if(url.Length > 0)
			{
				// Create a new WWW class instance to download the file
				www = new WWW(url); 

				// Update this flag to specify that the file is being downloaded
				waitingForDownload = true;
			}
			else
			{
				// Update this flag to specify that an error has occurred
				errorStatus = true;

				// Set an error message
				errorMessage = "URL not specified";
			}
		}
		else
		{
			// Update this flag to specify that an error has occurred
			errorStatus = true;
			
			// Set an error message
			errorMessage = "URL not specified";
		}
	}

	private void OnGUI()
	{
		// Check if a custom GUI skin was specified
		if(optionalGUISkin != null)
		{
			GUI.skin = optionalGUISkin;
		}

		if(errorStatus)
		{
			GUI.Box(new Rect(Screen.width / 2 - 200, 100, 400, 82), string.Empty);
			GUI.Label(new Rect(Screen.width / 2 - 196, 106, 398, 48), errorMessageHeader + "\n" + errorMessage);

			if(GUI.Button(new Rect(Screen.width / 2 + 96, 154, 100, 24), "OK"))
			{
				errorStatus = false;
				errorMessage = string.Empty;
			}

			if(Input.GetMouseButtonDown(0))
			{
				errorStatus = false;
				errorMessage = string.Empty;
			}
		}

		if(waitingForDownload && showDownloadProgress)
		{
			float progress = www.progress * 100;
			GUI.Box(new Rect(Screen.width / 2 - 10, Screen.height / 2, 60, 24), progress.ToString("0.00") + "%");
		}

		// Check if the control panel is to be hidden
		if(hidePanel || hidePanelFromPlayer) return;

		// Check if the user has opted to hide the control panel
		if(userHideDisplay) return;

		// Check if not autoplaying
		if(!autoPlay)
		{
			// Display the control panel
			// Place box
			GUI.Box(new Rect(leftPanelX, leftPanelY, 108, 50), string.Empty);
			// Main panel title
			GUI.Label(new Rect(leftPanelX + 28, leftPanelY + 2, 100, 20), "Website");
			// Make sure the playback panel is enabled
			GUI.enabled = true;
			// Create open button
			if(GUI.Button(new Rect(leftPanelX + 4, leftPanelY + 22, 100, 20), "Open..."))
			{
				// Set this flag to specify that an error has not occurred
				errorStatus = false;
				
				// Set this flag to specify that the user is being prompted for a URL
				promptForURL = true;
			}
		}

		// Check if the user is being prompted for a URL
		if(promptForURL)
		{
			// Display a box with a text field and an ok and cancel button
			GUI.Box(new Rect(Screen.width / 2 - 296, 150, 592, 62), string.Empty);
			GUI.Label(new Rect(Screen.width / 2 - 292, 154, 40, 24), "URL:");
			url = GUI.TextArea(new Rect(Screen.width / 2 - 258, 154, 550, 24), url);

			// Display an ok button
			if(GUI.Button(new Rect(Screen.width / 2 + 88, 184, 100, 24), "OK"))
			{
				// Update this flag to specify that the user is no longer being prompted for a URL
				promptForURL = false;

				CheckURLInput();
			}

			// Display a cancel button
			if(GUI.Button(new Rect(Screen.width / 2 + 192, 184, 100, 24), "Cancel"))
			{
				// Update this flag to specify that the user is no longer being prompted for a URL
				promptForURL = false;
			}
			
			// Check if the enter key was pressed
			if(Event.current.keyCode == KeyCode.Return)
			{
				// Update this flag to specify that the user is no longer being prompted for a URL
				promptForURL = false;
				
				CheckURLInput();
			}
		}
	}

	// Checks if the URL input by the user is valid
	private void CheckURLInput()
	{
		// Check if a URL was specified
		if(url != null && url.Length > 0)
		{
			// Process the supplied URL
			ProcessURL();
		}
	}

	// Processes the downloaded logged data file
	private void ProcessFile()
	{
		bool loadSuccess = true;							// Flag specifying whether file loaded is valid
		int numberOfRecords = 0;							// Number of records available
		int currentRecordNumber = 1;						// Current record being processed
		string[] currentRecord;								// Stores current record being processed + columns
		string[] analysedData = null;						// Stores information about the file
		float xPos, yPos, zPos, rotationW;					// Used to read in the data
		float xRot, yRot, zRot;								// Used to read in the data
		Vector3 objectPosition;								// Stores position
		Quaternion objectOrientation;						// Stores orientation
		float currentTime;									// Used to read in the data
		int keyframe;										// Used to read in the data
		bool parseError = false;							// Flag specifying whether a parse error has occurred

		// Reset the log file name and time in the control panel
		SetDiskIOFileInfo("reset");

		// A new file starts unflagged: the checks below read errorStatus
		errorStatus = false;

		// Check if the downloaded text string contains any data
		if(www.text != null)
		{
			if(www.text.Length > 0)
			{
				// Read in each line
				// Each record is separated by the new-line character
				analysedData = www.text.Split('\n');
				if(analysedData != null)
				{
					if(analysedData.Length > 0)
					{
						// Check whether the record length is not null
						if(analysedData[0] == null)
						{
							analysedData[0] = string.Empty;
						}
						// The first line contains the total number of lines
						if(analysedData[0].Length > 0)
						{
							// Check if the total number of records successfully parsed
							if(int.TryParse(analysedData[0], out numberOfRecords))
							{
								// Do nothing
							}
							else
							{
								// Update this flag to specify that an error has occurred
								errorStatus = true;
								
								// Set an error message
								errorMessage = "Unable to use data in file (ERR1)";

							}
						}
						else
						{
							// Update this flag to specify that an error has occurred
							errorStatus = true;
							
							// Set an error message
							errorMessage = "Unable to use data in file (ERR2)";
							
							errorMessage = "First record length is zero";
						}
					}
					else
					{
						// Update this flag to specify that an error has occurred
						errorStatus = true;
						
						// Set an error message
						errorMessage = "Unable to use data in file (ERR3)";
					}
				}
				else
				{
					// Update this flag to specify that an error has occurred
					errorStatus = true;
					
					// Set an error message
					errorMessage = "Unable to use data in file (ERR4)";
				}
			}
			else
			{
				// Update this flag to specify that an error has occurred
				errorStatus = true;
				
				// Set an error message
				errorMessage = "File contains no data (No records)";
			}
		}
		else
		{
			// Update this flag to specify that an error has occurred
			errorStatus = true;
			
			// Set an error message
			errorMessage = "File contains no data (Empty)";
		}

		// Check for error
		if(errorStatus)
		{
			FileLoadError();
			return;
		}
		
		OMS_Recorder omsr = gameObject.GetComponent<OMS_Recorder>();
		
		// Make sure there is an OMS_Recorder component available
		if(omsr != null && omsr.enabled)
		{
			// Clear the recorder data
			omsr.ClearData();
			
			// Process the logged data file
			while((currentRecordNumber <= numberOfRecords) && (parseError == false) && (errorStatus == false))
			{
				// Check if the line is valid
				if(currentRecordNumber < analysedData.Length && analysedData[currentRecordNumber] != null)
				{
					if(analysedData[currentRecordNumber].Length > 0)
					{
						// Get the measurements recorded on each line
						// Each measurement is separated by a comma
						currentRecord = analysedData[currentRecordNumber].Split(',');
						
						if(currentRecord.Length >= 9)
						{
							// Check if the measurements were successfully parsed
							if(!float.TryParse(currentRecord[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xPos))
							{
								parseError = true;
							}
							else if(!float.TryParse(currentRecord[1], NumberStyles.Float, CultureInfo.InvariantCulture, out yPos))
							{
								parseError = true;	
							}
							else if(!float.TryParse(currentRecord[2], NumberStyles.Float, CultureInfo.InvariantCulture, out zPos))
							{
								parseError = true;
							}
							else
							{
								objectPosition = new Vector3(xPos, yPos, zPos);
								
								if(!float.TryParse(currentRecord[3], NumberStyles.Float, CultureInfo.InvariantCulture, out xRot))
								{
									parseError = true;
								}
								else if(!float.TryParse(currentRecord[4], NumberStyles.Float, CultureInfo.InvariantCulture, out yRot))
								{
									parseError = true;	
								}
								else if(!float.TryParse(currentRecord[5], NumberStyles.Float, CultureInfo.InvariantCulture, out zRot))
								{
									parseError = true;
								}
								else if(!float.TryParse(currentRecord[6], NumberStyles.Float, CultureInfo.InvariantCulture, out rotationW))
								{
									parseError = true;
								}
								else
								{
									objectOrientation = new Quaternion(xRot, yRot, zRot, rotationW);
									
									if(!float.TryParse(currentRecord[7], NumberStyles.Float, CultureInfo.InvariantCulture, out currentTime))
									{
										parseError = true;
									}
									else if(!int.TryParse(currentRecord[8], out keyframe))
									{
										parseError = true;
									}
									else
									{	
										// Add data point
										omsr.AddDataPoint(objectPosition, objectOrientation, currentTime, keyframe);
									}
								}
							}
						}
						else
						{
							// Update this flag to specify that an error has occurred
							errorStatus = true;
							
							// Set an error message
							errorMessage = "Record " + currentRecordNumber + ": Missing data in record";
						}
					}
					else
					{
						// Update this flag to specify that an error has occurred
						errorStatus = true;
						
						// Set an error message
						errorMessage = "Record " + currentRecordNumber + " length is zero";
					}
				}
				else
				{
					// Update this flag to specify that an error has occurred
					errorStatus = true;
					
					// Set an error message
					errorMessage = "Record " + currentRecordNumber + " is null";
				}
				
				currentRecordNumber++;
			}
		}

		// Check if a parse error occurred
		if(parseError)
		{
			// Update this flag to specify that the file was not loaded successfully
			loadSuccess = false;

			// Update this flag to specify that an error has occurred
			errorStatus = true;

			// Set an error message
			errorMessage = "Parse error while processing file";

			FileLoadError();
		}
		else if(errorStatus)
		{
			// Update this flag to specify that the file was not loaded successfully
			loadSuccess = false;

			FileLoadError();
		}
		else if(numberOfRecords == 0 && !errorStatus)
		{
			// Update this flag to specify that the file was not loaded successfully
			loadSuccess = false;

			// Update this flag to specify that an error has occurred
			errorStatus = true;
			
			// Set an error message
			errorMessage = "Unable to use data in file (ERR5)";

			FileLoadError();
		}

		// Check if the file was loaded successfully
		if(loadSuccess)
		{
			SetDiskIOFileInfo(url);

			// Check if playing back the logged data
			if(autoPlay)
			{
				StartAutoPlayMode();
			}
			else
			{
				StartPlayMode();
			}
		}
	}

	// Resets the log file name and time in the control panel
	private void SetDiskIOFileInfo(string url)
	{
		OMS_DiskIO omsdio = gameObject.GetComponent<OMS_DiskIO>();
		if(omsdio != null && omsdio.enabled)
		{
			omsdio.ResetFileInfo(url);
		}
	}
	
	// Starts playback of recorded data
	private void StartPlayMode()
	{
		OMS_Recorder omsr = gameObject.GetComponent<OMS_Recorder>();
		if(omsr != null && omsr.enabled)
		{
			// Switch to Play mode
			omsr.SwitchToPlayMode(false);
		}
	}
	
	// Starts playing file back in Autoplay mode
	private void StartAutoPlayMode()
	{
		OMS_Recorder omsr = gameObject.GetComponent<OMS_Recorder>();
		if(omsr != null && omsr.enabled)
		{
			omsr.AutoPlay(nextScene, loopPlayback);
		}
	}

	// Notifies the OMS_Recorder script that an error has occurred while loading the file
	private void FileLoadError()
	{
		OMS_Recorder omsr = gameObject.GetComponent<OMS_Recorder>();
		if(omsr != null && omsr.enabled)
		{
			omsr.FileLoadError();
		}
	}

	// Setter to turn the control panel on or off
	public void HidePanel(bool hide)
	{
		// Update the flag
		hidePanel = hide;
	}

	// Sets the path of the logged data file to load and play back
	public void LoadAndPlayFile(string pURL, bool pAutoPlay, string pNextScene)
	{
		url = pURL;
		autoPlay = pAutoPlay;
		nextScene = pNextScene;

		ProcessURL();
	}
}
