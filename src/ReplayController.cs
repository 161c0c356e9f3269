using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the car body's world pose and the four wheels' local rotations each frame into parallel
/// lists, then replays them onto a separate playback object. All lists share one index, and
/// dataCount must match their length.
/// </summary>
public class ReplayController : MonoBehaviour 
{	
	/// <summary>
	/// Both names stay empty here, so the Reacquire methods search by an empty name.
	/// </summary>
	string playbackObjectName = string.Empty;
	string objectToRecordName = string.Empty;
	
	public GameObject objectToRecord;
	
	public GameObject wheelFLToRecord;
	public GameObject wheelFRToRecord;
	public GameObject wheelRLToRecord;
	public GameObject wheelRRToRecord;
	
	public GameObject playbackObject;
	
	public GameObject playbackObjectWFL;
	public GameObject playbackObjectWFR;
	public GameObject playbackObjectWRL;
	public GameObject playbackObjectWRR;
	
	//Recorded data variables
	private Vector3 recPosition;
	private Quaternion recRotation;
	
	private Quaternion recWFLRotation;
	private Quaternion recWFRRotation;
	private Quaternion recWRLRotation;
	private Quaternion recWRRRotation;
	
	private int dataCount;
	private float timeKeeper;
	
	//Recorded data lists
	private List<Vector3> dataPosition = new List<Vector3>();
	private List<Quaternion> dataRotation = new List<Quaternion>();
	
	private List<Quaternion> wheelFLRotation = new List<Quaternion>();
	private List<Quaternion> wheelFRRotation = new List<Quaternion>();
	private List<Quaternion> wheelRLRotation = new List<Quaternion>();
	private List<Quaternion> wheelRRRotation = new List<Quaternion>();

	private List<float> dataTime = new List<float>();
	private List<int> dataKeyframe = new List<int>();
	
	public bool recordOnStart; 					//Recording on Start()
	
	//Record & playback modes
	private bool recordMode;
	private bool playMode;
	private bool playbackMode;
	
	//Playback slider variables
	private int playbackIndex;
	private float sliderPosition;
	private float prevSliderPosition;
	private float startTime;
	
	//Playback speed variables
	private int playbackSpeed;
	private float playbackSpeedPosition;
	private float prevPlaybackSpeedPosition;
	private int playbackSpeedCounter;

	//Auto playback & looping
    bool autoPlayMode = false;
	public bool loopPlayback;
	
	//UI variables
	float displayPosX;
	float displayPosY;
	float displayPosZ;
	float displayRotX;
	float displayRotY;
	float displayRotZ;
	
	
	// default keyframe position is 0;
	// prerecorded cinematic data will save keyframe value = -1
	// imported old cinematic data (without any keyframes) will have keyframe value = -2
	// -1 & -2 are special cases, as we want to ignore these values during keyframe match-up during cinematic gameplay.
	static int recKeyframe = 0;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>

	void Awake()
	{
			//If there is no object specified to record, send error message.
			if(objectToRecord == null)
			{
				Debug.LogError("No object specified to record.");
				// Returning early leaves playbackObject active. Later methods still run and must
				// cope with null references.
				return;
			}
			
			//If there is no playback object specified, send error message.
			if(playbackObject == null)
			{
				Debug.LogError("No object specified for playback.");
				return;
			}	
			
			//Set playbackObject to inactive on Start() to prevent error when loading scene,
			//all other player scripts will run without "playbackObject"
			playbackObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () 
	{
		if (recordOnStart)
		{
			recordMode = true;
		}
	}
	
	/// <summary>
	/// Update the frame in this instance.
	/// </summary>
	void Update () 
	{
		//Toggles between record and playback mode
		if (Input.GetKeyDown(KeyCode.F9))
		{
			//Check if in playback or record mode and starts record first
			if (recordMode == false && playMode == false)
			{
				StartRecording();
			}
			//If recordMode is true, stop recording and prepare playback.
			else if (recordMode == true)
			{
				StopRecording();
			}
			else if (playMode == true)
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
	
		// One sample is taken per rendered frame, so the sample spacing follows the frame rate.
		// dataTime holds the elapsed time for each sample.
		if (recordMode == true)
		{
			//If there is no object to record, try to reacquire it.
			if(objectToRecord != null)
			{
				//Record the objects position and rotation.
				recPosition = objectToRecord.transform.position;
				recRotation = objectToRecord.transform.rotation;
				
				//Get local rotation for wheels
				recWFLRotation = wheelFLToRecord.transform.localRotation;
				recWFRRotation = wheelFRToRecord.transform.localRotation;
				recWRLRotation = wheelRLToRecord.transform.localRotation;
				recWRRRotation = wheelRRToRecord.transform.localRotation;
				
				//Increment time since record was started
				timeKeeper += Time.deltaTime;
				
				//Add data point to list
				dataPosition.Add(recPosition);
				dataRotation.Add(recRotation);
				
				wheelFLRotation.Add(recWFLRotation);
				wheelFRRotation.Add(recWFRRotation);
				wheelRLRotation.Add(recWRLRotation);
				wheelRRRotation.Add(recWRRRotation);
				
				dataTime.Add(timeKeeper);
				dataKeyframe.Add(recKeyframe);

				//Increment count of recorded frames
				dataCount++;
			}
			else
			{
				ReacquireObjectToRecord();
			}
		}
		else if (playbackMode == true)
		{
			//If there is no playback object, try to reacquire it.
			if(playbackObject == null)
			{
				ReacquirePlaybackObject();
			}
			else
			{
				//Playback the scene until the end of last frame.
				if (playbackIndex < (dataCount - 1))
				{
					// check if playback speed is negative and counter is less than speed
					// this is done to slow down the playback to normal when speed is negative
					if (playbackSpeed < 0 && playbackSpeedCounter < 0)
					{
						playbackSpeedCounter++;
					}
					else
					{
						// restart the slow-down counter from the negative speed
						if (playbackSpeed < 0)
						{
							playbackSpeedCounter = playbackSpeed;
						}
						
						if (playbackSpeed <= 0)
						{
							playbackIndex++;
						}
						else
						{
							playbackIndex += playbackSpeed;
							// A positive speed skips frames. The index is clamped so a jump such
							// as 8+5 in a 10-frame take lands on 9, not out of range.
							if (playbackIndex >= dataCount)
							{
								playbackIndex = dataCount - 1;
							}
						}
						
						playbackObject.transform.position = dataPosition[playbackIndex];
						playbackObject.transform.rotation = dataRotation[playbackIndex];
						
						playbackObjectWFL.transform.localRotation = wheelFLRotation[playbackIndex];
						playbackObjectWFR.transform.localRotation = wheelFRRotation[playbackIndex];
						playbackObjectWRL.transform.localRotation = wheelRLRotation[playbackIndex];
						playbackObjectWRR.transform.localRotation = wheelRRRotation[playbackIndex];
						
						//Update the slider with current frame number
						sliderPosition = playbackIndex;
					}
				}
				else
				{
					//If playback has reached end, enable loop or stop.
					if (loopPlayback == true)
					{
						// Frame 0 is not shown on the loop. The next update advances straight to
						// index 1.
						playbackIndex = 0;
					}
					else
					{
						playbackMode = false;
						// Must run before swapping is re-enabled, so the animation tool picks up
						// the final frame.
						SetAnimationToolIndex();
						DisableAnimationToolSwapping(false);
					}
				}
					
			}
			
		}
		else
		{
		
			// Check for playback and recorded objects or reacquire them
			if(objectToRecord == null)
			{
				ReacquireObjectToRecord();
			}
			
			if(playbackObject == null)
			{
				ReacquirePlaybackObject();
			}
		
		}
	}
	
	/// <summary>
	/// Attempts to reacquire object to record
	/// </summary>
	void ReacquireObjectToRecord()
	{
		objectToRecord = GameObject.Find(objectToRecordName);
	}
	
	/// <summary>
	/// Attempts to reacquire playback object
	/// </summary>
	void ReacquirePlaybackObject()
	{
		playbackObject = GameObject.Find(playbackObjectName);
	}
	
	/// <summary>
	/// Starts the recording.
	/// </summary>
	public void StartRecording()
	{
		//Reset timeKeeper and recordMode bool.
		startTime = Time.time;
		
		//Enable recordMode
		recordMode = true;
		
		// The frame lists are not cleared, so a new take is appended after any earlier one.
		// ResetScene clears them.
		timeKeeper = 0.0f;
	}
	
	/// <summary>
	/// Stops the recording.
	/// </summary>
	public void StopRecording()
	{
		//Check to see if there is any recorded data. If there is, prepare playback.
		if(dataCount > 0)
		{	
			//Prepare playback
			InitializePlayback();
			
			//Update keyframe data availability for KF matching
			KeyframeDataAvailable(false);
		}
	}
	
	/// <summary>
	/// Starts the playback.
	/// </summary>
	public void StartPlayback()
	{
		// Playing again from the last frame rewinds to the start instead of stopping at once.
		if (playbackIndex == (dataCount - 1))
		{
			sliderPosition = 0;
		}
		
		// The cast truncates, so the initial 0.1 becomes index 0.
		playbackIndex = (int)sliderPosition;
		playbackMode = true;
		
		DisableAnimationToolSwapping(true);
	}
	
	/// <summary>
	/// Pauses the playback
	/// </summary>
	public void PausePlayback()
	{
		//Reset & disable playing bool
		playbackMode = false;
		
		// check & set keyframe nav
		SetAnimationToolIndex();
		
		DisableAnimationToolSwapping(false);
	}
	
	/// <summary>
	/// Gets the object transform.
	/// </summary>
	/// <param name="t">T.</param>
	void GetObjectTransform(Transform t)
	{
		displayPosX = t.position.x;
		displayPosY = t.position.y;
		displayPosZ = t.position.z;
		displayRotX = t.eulerAngles.x;
		displayRotY = t.eulerAngles.y;
		displayRotZ = t.eulerAngles.z;
	}
	
	/// <summary>
	/// Initializes the playback.
	/// </summary>
	void InitializePlayback()
	{
		//Reset & disable record bool
		recordMode = false;
		
		//Set playMode
		playMode = true;
		
		playbackMode = false;
		
		// Try to find playback object if it does not exist
		if (playbackObject == null)
		{
			ReacquirePlaybackObject();
		}
		
		// If that fails, log an error
		if(playbackObject == null)
		{
			Debug.LogError("Unable to reacquire playbackObject for playback");
			return;
		}
		
		// Otherwise, get ready for playback!
		
		//Activate object to playback
		playbackObject.SetActive(true);
		
		//Set playbackObject to initial position
		playbackObject.transform.position = dataPosition[0];
		playbackObject.transform.rotation = dataRotation[0];
      
		//reset status
		playbackIndex = 0;
		// A non-integer start value, truncated to 0 by StartPlayback.
		sliderPosition = 0.1f;
		prevSliderPosition = 0.1f;

        // Always true at this point, because StopRecording only calls this when dataCount > 0.
        if (dataCount > 0)
        {
            startTime = dataTime[0];
        }
        else
        {
            startTime = 0f;
        }
		
		//Add preset data to Animation Tool
		InitializeAnimationData();
	}
	
	/// <summary>
	/// Resets the scene.
	/// </summary>
	public void ResetScene()
	{
		recordMode = false;
		playbackMode = false;
		playMode = false;

		dataCount = 0;

        dataPosition.Clear();
        dataRotation.Clear();

        wheelFLRotation.Clear();
        wheelFRRotation.Clear();
        wheelRLRotation.Clear();
        wheelRRRotation.Clear();

        dataTime.Clear();
        dataKeyframe.Clear();
		
		if (playbackObject != null)
		{
			playbackObject.SetActive(false);
		}

		//Add preset data to Animation Tool
		InitializeAnimationData();
		
		KeyframeDataAvailable(false);
	}
	
	/// <summary>
	/// Converts float to string
	/// </summary>
	/// <param name="timeValue">Time value.</param>
	string TimeToString(float timeValue)
	{
		// The time is shown relative to the first sample. The last field is tenths of a second,
		// shown with two digits: 75.37 s gives "01:15:03".
		float tempTime = timeValue - startTime;
		
		int Minutes = (int)(tempTime / 60);
		
		int Seconds = (int)(tempTime % 60);
		
		float milliSeconds = (int)((tempTime*10)%10);
		
		string myTime = string.Format("{0:00}:{1:00}:{2:00}", Minutes, Seconds, milliSeconds);

        return myTime;
	}

	/// <summary>
	/// Gets the number of data points recorded.
	/// </summary>
	/// <returns>The data count.</returns>
	public int GetDataCount()
	{
		return dataCount;
	}

	/// <summary>
	/// Gets the data position.
	/// </summary>
	/// <returns>The data position.</returns>
	/// <param name="index">Index.</param>
	public Vector3 GetDataPosition(int index)
	{
		Vector3 returnval = new Vector3(0.0f, 0.0f, 0.0f);
		
		// Negative indices are not guarded and will throw. Indices at or past the end return zero.
		if (index < dataCount)
		{
			returnval = dataPosition[index];
		}
		
		return returnval;
	}

	/// <summary>
	/// Gets the data rotation.
	/// </summary>
	/// <returns>The data rotation.</returns>
	/// <param name="index">Index.</param>
	public Quaternion GetDataRotation(int index)
	{
		// Out-of-range indices return an all-zero quaternion, not identity.
		Quaternion returnval = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
		
		if (index < dataCount)
		{
			returnval = dataRotation[index];
		}
		
		return returnval;
	}
	
	/// <summary>
	/// Gets the data time.
	/// </summary>
	/// <returns>The data time.</returns>
	/// <param name="index">Index.</param>
	public float GetDataTime(int index)
	{
		float returnval = 0.0f;
		
		if (index < dataCount)
		{
			returnval = dataTime[index];
		}
		
		return returnval;
	}
	
	/// <summary>
	/// Gets the data keyframe.
	/// </summary>
	/// <returns>The data keyframe.</returns>
	/// <param name="index">Index.</param>
	public int GetDataKeyframe(int index)
	{
		int returnval = 0;
		
		if (index < dataCount)
		{
			returnval = dataKeyframe[index];
		}
		
		return returnval;
	}
	
	/// <summary>
	/// Sets the data keyframe.
	/// </summary>
	/// <returns>void</returns>
	/// <param name="index">Index.</param>
	public void SetDataKeyframe(int index, int keyframe)
	{
		if (index < dataCount)
		{
			// overwrite the value in-situ
			dataKeyframe[index] = keyframe;
		}
	}
	
	public void ResetKeyframes()
	{
		// reset every point to keyframe zero
		for (int i = 0; i < dataCount; i++)
		{
			dataKeyframe[i] = 0;
		}
	}
	
	/// <summary>
	/// Clears the playback data.
	/// </summary>
	public void ClearData()
	{
		recordMode = false;
		playMode = false;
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
	
	/// <summary>
	/// Adds a data point.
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
	
	
	/// <summary>
	/// AutoPlay, great for playing back a single cinematic 
	/// </summary>
	/// <param name="pNextScene">P next scene.</param>
	/// <param name="pLoopPlayback">If set to <c>true</c> p loop playback.</param>
    public void AutoPlay(string pNextScene, bool pLoopPlayback) 
    {
		loopPlayback	= pLoopPlayback;
		
		// Activate object to playback
		if (playbackObject != null)
		{
			playbackObject.SetActive(true);
		}
		
		// reset status
		playbackIndex	= 0;
		autoPlayMode 	= true;
		playbackMode	= true;
    }
	
	
	// ---- UI ----
	
	/// <summary>
	/// Gets the playback index.
	/// </summary>
	/// <returns>The playback index.</returns>
	public int GetPlaybackIndex()
	{
		int returnval = 0;
		
		// Reports 0 when nothing is loaded, so UI code never sees a stale index.
		if (playMode && (dataCount > 0))
		{
			returnval = playbackIndex;
		}
		
		return returnval;
	}
	
	/// <summary>
	/// Sets the playback position.
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetPlaybackPosition(int index)
	{
		if (index < dataCount)
		{
			sliderPosition = index;
		}
	}
	
	
	// ---- Animation Tool ----
	
	/// <summary>
	/// Adds recorded data to AnimationDataManager 
	/// </summary>
	void InitializeAnimationData()
	{
		if (GetComponent<OMS_RecAnimator>() != null && GetComponent<OMS_RecAnimator>().enabled == true)
		{
			GetComponent<OMS_RecAnimator>().InitializeAnimationData();
		}
	}
	
	/// <summary>
	/// Sets Animation Tool current index to current, so that play-back and frame match
	/// </summary>
	void SetAnimationToolIndex()
	{
		if (GetComponent<OMS_RecAnimator>() != null && GetComponent<OMS_RecAnimator>().enabled == true)
		{
			// Indexing dataKeyframe requires playbackIndex to be within range, so this must not
			// run on empty data.
			GetComponent<OMS_RecAnimator>().SetCurrentIndex(playbackIndex, dataKeyframe[playbackIndex], sliderPosition);
		}
	}
	
	void DisableAnimationToolSwapping(bool disableSwapping)
	{
		if (GetComponent<OMS_RecAnimator>() != null && GetComponent<OMS_RecAnimator>().enabled == true)
		{
			GetComponent<OMS_RecAnimator>().DisableSwapping(disableSwapping);
		}
	}
	
	// This function is used to call the OMS Recorder when new data are made
	// available for matching during KF editing
	/// <summary>
	/// Calls to OMS Recorder when new keyframe data are available
	/// </summary>
	/// <param name="keyframeDataAvailable">keyframe data available bool</param>
	void KeyframeDataAvailable(bool keyframeDataAvailable)
	{
		if (GetComponent<OMS_RecAnimator>() != null && GetComponent<OMS_RecAnimator>().enabled == true)
		{
			GetComponent<OMS_RecAnimator>().KeyframeDataAvailable(keyframeDataAvailable);
		}
	}
	
	bool AnimationDataSaved()
	{
		bool returnval = true;
		
		if (GetComponent<OMS_RecAnimator>() != null && GetComponent<OMS_RecAnimator>().enabled == true)
		{
			returnval = GetComponent<OMS_RecAnimator>().IsDataSaved();
		}
		
		return returnval;
	}
	
	// ---- Quick Recorder ----
	
	/// <summary>
	/// Gets the playback object for Quick Recorder
	/// </summary>
	public GameObject GetPlaybackObject()
	{
		return playbackObject;
	}
	
	/// <summary>
	/// Gets the object to record for Quick Recorder
	/// </summary>
	public GameObject GetObjectToRecord()
	{
		return objectToRecord;
	}	
	
	/// <summary>
	/// Status codes: 0 idle, 1 recording, 3 playing, and while paused 2 at the start, 4 in the
	/// middle, 5 at the end. -2 means the index is past the end, and -1 is unreachable.
	/// </summary>
	public int GetStatus()
	{
		int returnval = -1;
		
		if (!recordMode && !playMode)
		{
			returnval = 0;
		}
		else if (recordMode)
		{
			returnval = 1;
		}
		else if (playbackMode == true)
		{
			returnval = 3;
		}
		else if (playMode == true)
		{
			if (playbackIndex == 0)
			{
				returnval = 2;
			}
			else if (playbackIndex < (dataCount - 1))
			{
				returnval = 4;
			}
			else if (playbackIndex == (dataCount - 1))
			{
				returnval = 5;
			}
			else
			{
				returnval = -2;
			}
		}
		
		return returnval;
	}
	
}
