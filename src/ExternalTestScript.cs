using UnityEngine;

public class ExternalTestScript : MonoBehaviour {
	OMS_Recorder omsr;
	OMS_DiskIO omsdio;
	OMS_Website omsweb;
	int omsrStatus;
	int prevOMSRStatus = 99;	// A huge number to make the final update occur properly at the beginning
	
	// Position of the panel
	private int panelPosX = 150;
	private int panelPosY = 6;
	
	string omsrStatusText = string.Empty;
	string errorMessage = string.Empty;

	// Use this for initialization
	void Start () {
		// Gets references to the scripts needed to control OMS
		omsr = gameObject.GetComponent<OMS_Recorder>();
		omsdio = gameObject.GetComponent<OMS_DiskIO>();
		omsweb = gameObject.GetComponent<OMS_Website>();
	}
	
	// Update is called once per frame
	void Update () {
		if(omsr != null)
		{
			if(omsr.enabled)
			{
				// Get the current status of OMS
				omsrStatus = omsr.GetStatus();
				if(omsrStatus != prevOMSRStatus)
				{
					prevOMSRStatus = omsrStatus;
				}
				// Update the status messages on the panel to allow debugging
				UpdateStatus();
			}
			else
			{
				errorMessage = "OMS_Recorder not enabled";
			}
		}
		else
		{
			errorMessage = "OMS_Recorder not found";
		}
	}

	// based on the current status of OMS, update the panel with the correct states
	void UpdateStatus()
	{
		switch(omsrStatus)
		{
		case 0:
			omsrStatusText = "Waiting";
			break;
		case 1:
			omsrStatusText = "Recording";
			break;
		case 2:
			omsrStatusText = "Play Mode, Waiting";
			break;
		case 3:
			omsrStatusText = "Play Mode, Playing";
			break;
		case 4:
			omsrStatusText = "Play Mode, Paused";
			break;
		case 5:
			omsrStatusText = "Play Mode, Ended";
			break;
		case -1:
			omsrStatusText = "Undetermined";
			break;
		case -2:
			omsrStatusText = "Play Mode, Undetermined ";
			break;
		default:
			omsrStatusText = "Unknown, Status=" + omsrStatus;
			break;
		}
	}
	

	// Game engine calls the OnGUI function repeatedly to draw the graphical user interface (GUI) on the screen
	private void OnGUI()
	{
		// Place box
		GUI.Box(new Rect(panelPosX, panelPosY, 200, 150), string.Empty);
		// Main panel title
		GUI.Label(new Rect(panelPosX + 70, panelPosY + 2, 100, 24), "Test Panel");
		
		// Status
		GUI.Label(new Rect(panelPosX + 4, panelPosY + 24, 198, 24), "Status: " + omsrStatusText);

		// Create load file button
		if(GUI.Button(new Rect(panelPosX + 4, panelPosY + 50, 192, 24), "Load file"))
		{
			errorMessage = string.Empty;
			
			if(omsdio != null)
			{
				if(omsdio.enabled)
				{
					// load file
					//	- path
					//	- file name
					//	- auto play
					//	- next scene
					omsdio.LoadAndPlayFile("G:/temp/oms_data", "SampleScene 2013-01-30 20.36.58.txt", false, null);
				}
				else
				{
					errorMessage = "OMS_DiskIO not enabled";
				}
			}
			else
			{
				errorMessage = "OMS_DiskIO not found";
			}
		}
		
		// Create load URL button
		if(GUI.Button(new Rect(panelPosX + 4, panelPosY + 76, 192, 22), "Load URL"))
		{
			errorMessage = string.Empty;
			
			if(omsweb != null)
			{
				if(omsweb.enabled)
				{
					// load file
					//	- url
					//	- auto play
					//	- next scene
					omsweb.LoadAndPlayFile("http://dl.dropbox.com/u/12345678/testdata.txt", false, null);
				}
				else
				{
					errorMessage = "OMS_Website not enabled";
				}
			}
			else
			{
				errorMessage = "OMS_Website not found";
			}
		}
		
		GUI.Label(new Rect(panelPosX + 4, panelPosY + 102, 198, 48), errorMessage);
	}
}
