using UnityEngine;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class RaceManager : MonoBehaviour {

	public GameObject carPlaceHolder;
	public GameObject playerCar;
	public GameObject spawnPosition;
	public GameObject spawnPositionReverse;	
	public GameObject waypointContainer;
	public GameObject waypointContainerReverse;
	public GameObject wrongDirection;
	public GameObject raceStatsPanel;
	public UILabel timer;
	public UILabel counter;
	public UILabel lapCounter;
	public UILabel timeLeftTimer;
	public UILabel LoadingLabel;
	
	public string trackName;	
	public int numberOfLaps = 1;
	public int secondsBeforeCountDown = 2;
	public int countDownSeconds = 3;
	public int secondsToWaitAfterRace = 3;
	public int timeLimitForBonus= 0;
	public int currentLap = 1;
	public int previousLevelIndex = 0;
	public MyPhysicMaterial[] physicMaterials = new MyPhysicMaterial[0];
	public float[] lapTimes = new float[1];
	
	private float timerBefore;
	public float timerCountDown = 0;	
	public int count = 0;
	private int oldCount = 0;	
	private float raceTimer;
	private float lapTimer;
	private float leftTimer;
	private float pointsTimer;
	
	public bool raceStarted = false;
	public bool raceEnded = false;
	public bool freerideMode = false;
			
	private CarDynamics cardynamics;
	private PointsManager pointsManager;
	private RaceAudioManager raceAudioManager;	
	private WrongDirectionChecker wrongDirectionChecker;	
	private CarCameras carCameras;
	private Drivetrain drivetrain;
	private Axles axles;
	private WaypointEditor waypointEditor;
	
	public PersistentData persistentData;
	public CountryDetection countryDetection;
	private UIRoot uiRoot;	

	public CheckPoint startPoint;
	public CheckPoint endPoint;
	public GameObject checkPointsContainer;
	public CheckPoint[] checkPoints;
	public CheckPoint nextCheckPoint;
	
	private int nextCheckPointIndex = 0;
	private string formattedTime;
	private bool  persistentDataUpdated = false;
	
	public ObscuredFloat timeMultiplier;
	
	void Awake(){
	
	    persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
        countryDetection = FindObjectOfType(typeof(CountryDetection)) as CountryDetection;		
		uiRoot = FindObjectOfType( typeof(UIRoot) ) as UIRoot;
		
		if (persistentData != null) {
			// DEACTIVATE SPLASH SCREEN
			persistentData.guiSplashTexture.texture = null;
			
			// DEACTIVATE LOADING & SAVING SCREENS
			persistentData.guiLoadingTexture.gameObject.SetActive(false);
			persistentData.guiSavingTexture.gameObject.SetActive(false);
		}
		
		// RESUME TIME AND SOUND, PAUSED WHEN A RACE WAS PAUSED, RESTARTED OR LEFT
		DisablePauseMode();
		
		Resources.UnloadUnusedAssets();
		Init();
	}
		
	void Init() {

		// DEACTIVATE LOADING SCREEN
		if (LoadingLabel != null) {			
			LoadingLabel.gameObject.SetActive(false);
		}
	
	    // REMOVE PE MENU SETTINGS
		if (persistentData != null) {
		
			persistentData.garageMode = false;
		
			// INIT THE PLAYER CAR
			if (playerCar == null) {
				playerCar = (GameObject)GameObject.Instantiate(Resources.Load(persistentData.vehicles[persistentData.selectedVehicle].prefabPath), spawnPosition.transform.position, spawnPosition.transform.rotation);
			}		
			playerCar.transform.parent = carPlaceHolder.transform;
			playerCar.SetActive (true);
			
			pointsManager = playerCar.GetComponent<PointsManager>();
			raceAudioManager = GetComponent<RaceAudioManager>();
			drivetrain = playerCar.GetComponent<Drivetrain>();	
			cardynamics = playerCar.GetComponent<CarDynamics>();	
			axles = playerCar.GetComponent<Axles>();	
			if (physicMaterials.Length > 0) {
				cardynamics.physicMaterials =  physicMaterials;
			}
				
			foreach(Wheel wheel in axles.allWheels){
				if (wheel.caliperModel!=null){
					Destroy(wheel.caliperModel.gameObject);
					wheel.caliperModel=null;
				}
			}
			
			wrongDirectionChecker = playerCar.GetComponent<WrongDirectionChecker>();			

			cardynamics.SetController(cardynamics.controller.ToString());			
			carCameras = playerCar.GetComponent<CarCameras>();
			carCameras.enabled = false;
			persistentData.showLeaderBoardOnLevelLoad = false;
			persistentData.tracks[persistentData.selectedTrack].wrongDirection = false;
			
			// INIT TRACK INFO
			trackName = persistentData.tracks[persistentData.selectedTrack].name;
			numberOfLaps = persistentData.tracks[persistentData.selectedTrack].numberOfLaps;
			timeLimitForBonus = persistentData.tracks[persistentData.selectedTrack].timeLimitForBonus;
			freerideMode = persistentData.tracks[persistentData.selectedTrack].freerideMode || persistentData.tracks[persistentData.selectedTrack].trainingTrack;
			wrongDirectionChecker.freerideMode = freerideMode;
		
			if (persistentData.tracks[persistentData.selectedTrack].inverseDirection == true) {
				if (waypointContainerReverse != null){				
					wrongDirectionChecker.waypointContainer = waypointContainerReverse;
					waypointEditor = waypointContainerReverse.GetComponent<WaypointEditor>();
					if (waypointEditor != null) {
						waypointEditor.inverseDirection = false;
						waypointEditor.InitSpline(false);
					}
				}
				else {
					wrongDirectionChecker.waypointContainer = waypointContainer;
					if (waypointContainer != null) {
						waypointEditor = waypointContainer.GetComponent<WaypointEditor>();	
					}
					if (waypointEditor != null) {
						waypointEditor.inverseDirection = true;
						waypointEditor.InitSpline(false);
					}
				}
				if (spawnPositionReverse != null) {
					playerCar.transform.position = spawnPositionReverse.transform.position;
					playerCar.transform.rotation = spawnPositionReverse.transform.rotation;
				}
			}
			else {							
				wrongDirectionChecker.waypointContainer = waypointContainer;
				if (waypointContainer != null){				
					waypointEditor = waypointContainer.GetComponent<WaypointEditor>();
				}
				if (waypointEditor != null) {
					waypointEditor.inverseDirection = false;					
					waypointEditor.InitSpline(false);					
				}
				if (spawnPosition != null) {
					playerCar.transform.position = spawnPosition.transform.position;
					playerCar.transform.rotation = spawnPosition.transform.rotation;		
				}
			}
			
			Camera.main.transform.position = playerCar.transform.position;
			Camera.main.transform.rotation = playerCar.transform.rotation;
			carCameras.activeCamera = Camera.main;
			carCameras.enabled = true;
		}
		else if (playerCar) {
		    playerCar.transform.parent = carPlaceHolder.transform;
			pointsManager = playerCar.GetComponent<PointsManager>();
			raceAudioManager = GetComponent<RaceAudioManager>();
			drivetrain = playerCar.GetComponent<Drivetrain>();	
			cardynamics = playerCar.GetComponent<CarDynamics>();						
			if (physicMaterials.Length > 0) {
				cardynamics.physicMaterials =  physicMaterials;
			}
			playerCar.SetActive (true);		
		}
  		
		// INIT OTHER STUFF
		timerBefore = secondsBeforeCountDown;
		timerCountDown = countDownSeconds;
		
		if (counter != null) {
			counter.gameObject.SetActive(false);
		}
		
		GetCheckPoints();
		
		if (startPoint != null) {
			if (endPoint == null || endPoint == startPoint) {
				endPoint = Instantiate(startPoint, startPoint.transform.position, startPoint.transform.rotation) as CheckPoint;
				endPoint.transform.name = "EndPoint";
				endPoint.transform.parent = startPoint.transform.parent;
				endPoint.transform.localScale = startPoint.transform.localScale;
			}
		    if (persistentData != null && persistentData.tracks[persistentData.selectedTrack].inverseDirection == true) {
		    	CheckPoint tempEndPoint = startPoint;
		    	startPoint = endPoint;
		    	endPoint = tempEndPoint;
		    }
	    	if (wrongDirectionChecker != null) {
	    		startPoint.wrongDirectionChecker = wrongDirectionChecker;
	    		endPoint.wrongDirectionChecker = wrongDirectionChecker;
	    	}
			endPoint.gameObject.SetActive(false);
		}
		else {
			Debug.LogWarning("RaceManager: Startpoint has not been initialized.  (" + transform.name + ")");
		}		
		
		lapTimes = new float[numberOfLaps];
		currentLap = 1;
		
		leftTimer = timeLimitForBonus * 2 * 0.1f;
	}
	
	void Start(){		
	    if( persistentData && ! persistentData.paidVersion ) {
			persistentData.HideBanner();
		}
		
		if( persistentData ) {
		    CustomizeCar();
		}
	}
		
	void CustomizeCar(){
		
		// CUSTOMIZE CAR BODY COLOR
		int bodyColorIndex =  persistentData.vehicles[persistentData.selectedVehicle].selectedBodyColor;
		persistentData.ChangeBodyColor(playerCar, bodyColorIndex , persistentData.selectedVehicle);
				
	    // CUSTOMIZE RIMS	
		int rimIndex = persistentData.vehicles[persistentData.selectedVehicle].ownedRims[persistentData.vehicles[persistentData.selectedVehicle].selectedRim].indexRim;
		persistentData.ChangeRim(playerCar, rimIndex);
			
		// CUSTOMIZE RIM COLOR	
		string[] allRimColorIndexes = persistentData.vehicles[persistentData.selectedVehicle].ownedRims[persistentData.vehicles[persistentData.selectedVehicle].selectedRim].indexColors.Split(',');
		int rimColorIndex = int.Parse(allRimColorIndexes[persistentData.vehicles[persistentData.selectedVehicle].ownedRims[persistentData.vehicles[persistentData.selectedVehicle].selectedRim].selectedRimColor]);
		persistentData.ChangeRimColor(rimColorIndex);
	}
	
	void GetCheckPoints() {
		if (checkPointsContainer != null) {
			CheckPoint [] allCheckPoints = checkPointsContainer.GetComponentsInChildren<CheckPoint>();
			checkPoints = new CheckPoint[allCheckPoints.Length];
			int j = 0;
			foreach(CheckPoint checkPoint in allCheckPoints) {
				if (wrongDirectionChecker != null) {
					checkPoint.wrongDirectionChecker = wrongDirectionChecker;
				}
				checkPoints[j] = checkPoint;
				j++;
			}
		}
		else {
			Debug.LogWarning("RaceManager: checkPointsContainer has not been initialized.  (" + transform.name + ")");
		}
	}
			
	public void EnablePauseMode() {
		if (persistentData != null) {
			persistentData.inGame = false;
		}
		Time.timeScale = 0f;
		AudioListener.pause = true;
    }

	public void DisablePauseMode() {
		if (persistentData != null) {
			persistentData.inGame = true;
		}
		Time.timeScale = 1f;
		AudioListener.pause = false;
	}
	
	void Update() {
		UpdateRace();
	}

	void UpdateRace() {
		// COUNTER
		if (counter != null) {
			if (timerBefore > 0){
				timerBefore = timerBefore - Time.deltaTime;
			}
			else if (timerCountDown >= -2 && !raceEnded) {
				timerCountDown = timerCountDown - Time.deltaTime;
				counter.gameObject.SetActive(true);
				oldCount = count;
				count = Mathf.CeilToInt(timerCountDown);
				if (oldCount != count) {
					if (count > 0) {
						counter.text = count + string.Empty;
						if (raceAudioManager != null) {
							raceAudioManager.raceCountDownSource.PlayOneShot (raceAudioManager.raceCountDown, AudioListener.volume);
						}
					}
					else if (count == 0) {
						counter.text = "GO!";
						if (raceAudioManager != null) {
							raceAudioManager.raceStartSource.PlayOneShot (raceAudioManager.raceStart, AudioListener.volume);
						}
					}
				}
			}
			else {		
				counter.text = string.Empty;
			}
		}
		
		// RACE STARTED
		if (timerCountDown <= 0) {
			raceStarted = true;
		}
		
		// WRONG DIRECTION
		if (wrongDirectionChecker != null && ! freerideMode) {
			if (! wrongDirectionChecker.wrongDirection || raceEnded) {	
				if (wrongDirection != null) {
					wrongDirection.SetActive(false);
				}
		
				// POINTS
				if (pointsManager.deltaPoints != 0 && !raceEnded && !cardynamics.allWheelsOutOfTrack){
					pointsTimer += Time.deltaTime;
					if (pointsTimer >= 0.075f) {
						raceAudioManager.pointsEarnedSource.PlayOneShot (raceAudioManager.pointsEarned, AudioListener.volume);	
						pointsTimer = 0;
					}
				}

				// NEXT CHECKPOINT
				if (startPoint != null) {
					if (startPoint.passed == true) { 					
						if (checkPoints.Length > 0 && nextCheckPointIndex < checkPoints.Length) {
							nextCheckPoint = checkPoints[nextCheckPointIndex];
							if (nextCheckPoint != null) {
								if (nextCheckPoint.passed) {
									nextCheckPointIndex = nextCheckPointIndex + 1;
								}
							}
							else {
								nextCheckPointIndex = nextCheckPointIndex + 1;
							}							
						}		
						else {
							nextCheckPoint = endPoint;					
							nextCheckPoint.gameObject.SetActive(true);
						}
								
						if (nextCheckPoint ==  endPoint && nextCheckPoint.passed == true) {
							if ( currentLap == numberOfLaps){							
								if (timeLeftTimer != null) {
									timeLeftTimer.gameObject.SetActive(false);
								}
								EndRace("RACE  ENDED!", true);
							}
							else {
								nextCheckPointIndex = 0;
								ResetCheckPoints();								
								currentLap = currentLap + 1;	
								lapTimer = 0;
							}
						}
					}	
				}
			}
			else {
				if (wrongDirection != null) {
					wrongDirection.SetActive(true);
				}
			}
		}
		
		// RACE TIME
		if (raceStarted && ! freerideMode) {
			if (!raceEnded) {
				raceTimer += Time.deltaTime;
				lapTimer += Time.deltaTime;					
				lapTimes[currentLap - 1] = lapTimer;
			}
			if (raceTimer >= (timeLimitForBonus * 2) * 0.9f && timeLeftTimer != null) {
				if (leftTimer > 0.0f && !raceEnded) {
					timeLeftTimer.gameObject.SetActive(true);
					timeLeftTimer.text = FormatTime(leftTimer);
					leftTimer -= Time.deltaTime;
				} else if (leftTimer <= 0.0f) {
					timeLeftTimer.gameObject.SetActive(false);										
					EndRace("TIME  UP!", false);					
					leftTimer = 0;					
				}
			}
		}
		formattedTime = FormatTime(raceTimer);
		if (timer != null) {		
			timer.text = formattedTime;
		}
			
		if (!raceStarted) {
			if (cardynamics) {
				cardynamics.carController.started = false;
				cardynamics.carController.externalThrottleInput = -1.0f;	
				cardynamics.carController.externalBrakeInput = 1;	
				cardynamics.carController.externalClutchInput = 1;
			}
		}
		else {
			if (!raceEnded && cardynamics) {
				cardynamics.carController.started = true;						
			}
		}
		
		// LAP COUNTER
		if (lapCounter != null) {		
			if ( ! freerideMode) {		
				lapCounter.text = currentLap + "/" + numberOfLaps;
			}
			else {				
				lapCounter.text = "N/A";	
			}
		}
	} 
	
	void EndRace(string reason, bool success) {
	
		raceEnded = true;
		pointsManager.raceEnded = true;
		cardynamics.carController.started = false;
		cardynamics.carController.externalThrottleInput = 0.0f;	
		cardynamics.carController.externalBrakeInput = 1;			
		counter.text = reason;
		counter.gameObject.SetActive(true);
		if (timerCountDown < -1) {
			timerCountDown = secondsToWaitAfterRace;
		}
		if (timerCountDown > 0) {
			timerCountDown = timerCountDown - Time.deltaTime;
		}
		else {
			
		    if (persistentData != null && ! persistentDataUpdated) {
		    
				counter.gameObject.SetActive(false);
				persistentDataUpdated = true;
				RaceStatsManager raceStatsManager = raceStatsPanel.GetComponent<RaceStatsManager>();
				raceStatsPanel.SetActive(true);
				
				raceStatsManager.trackName.text =  "Race Statistics for " + trackName;			
				raceStatsManager.playerName.text =  persistentData.playerName + "  " + persistentData.vehicles[persistentData.selectedVehicle].name;
						
				if (raceStatsManager.flag != null) {
					raceStatsManager.flag.transform.localPosition =  new Vector3(raceStatsManager.playerName.relativeSize.x * raceStatsManager.playerName.transform.localScale.x * 0.5f + raceStatsManager.flag.transform.localScale.x , raceStatsManager.flag.transform.localPosition.y, raceStatsManager.flag.transform.localPosition.z);
				}
				
				if (countryDetection.done && countryDetection.countryCode != string.Empty && raceStatsManager.flag != null) {
					raceStatsManager.flag.spriteName = countryDetection.countryCode;					
				}

				if (success) {					
					timeMultiplier =  timeLimitForBonus/raceTimer;					
					ObscuredInt cash = (int) pointsManager.totalPoints/200;
					persistentData.tracks[persistentData.selectedTrack].points = (int)((int)pointsManager.totalPoints*timeMultiplier);
					if ((int)persistentData.tracks[persistentData.selectedTrack].points >= persistentData.minScoreForLeaderboard || ! persistentData.leaderboardOnlineWorld) {
						persistentData.submitScore = true;
					}
					else { 
						persistentData.submitScore = false;
					}
					if (persistentData.careerMode) {
	 					if (persistentData.championships[persistentData.selectedChampionship].tracks[persistentData.selectedTrackInChampionship].maxPoints < persistentData.tracks[persistentData.selectedTrack].points) {
							persistentData.championships[persistentData.selectedChampionship].tracks[persistentData.selectedTrackInChampionship].maxPoints =  persistentData.tracks[persistentData.selectedTrack].points;
							PlayerPrefsObscured.SetInt("maxPoints_" + persistentData.selectedChampionship + "_" + persistentData.selectedTrackInChampionship +string.Empty, (int)persistentData.championships[persistentData.selectedChampionship].tracks[persistentData.selectedTrackInChampionship].maxPoints);
							persistentData.showLeaderBoardOnLevelLoad = false;
	 					}
					}
					else {
						persistentData.showLeaderBoardOnLevelLoad = true;
					}
					
					persistentData.totalPoints += persistentData.tracks[persistentData.selectedTrack].points;
					ObscuredInt percentage = (int)persistentData.tracks[persistentData.selectedTrack].points  - (int)pointsManager.totalPoints;
					persistentData.tracks[persistentData.selectedTrack].time  = formattedTime;
					persistentData.cash += cash;	
					PlayerPrefsObscured.SetInt("cash", (int)persistentData.cash);
					PlayerPrefsObscured.SetInt("totalPoints", (int)persistentData.totalPoints);
					PlayerPrefsObscured.Save();
				
					raceStatsManager.raceTime.text =  formattedTime + ((int)percentage < 0 ? " (Slow Race Penalty: " + percentage +  " Points)" : " (Fast Race Bonus: " + percentage + " Points)");
					raceStatsManager.racePoints.text =  persistentData.tracks[persistentData.selectedTrack].points + " (Best Combo X" + pointsManager.bestCombo + ")";
					raceStatsManager.totalPoints.text =  persistentData.totalPoints + string.Empty;
	 				raceStatsManager.cashEarned.text = cash + "$" + " (Total: " + persistentData.cash + "$)";		
					raceStatsManager.longestDrift.text =  RoundTo (pointsManager.bestDriftTime,1) + " secs";
					raceStatsManager.topDriftSpeed.text = Mathf.Round (pointsManager.bestDriftSpeed)  + (persistentData.UnitKmh ? " Kmh" : " MPH");
					raceStatsManager.biggestDriftAngle.text = RoundTo (pointsManager.bestDriftAngle, 1) + " degrees";
		 			if (persistentData.UnitKmh){
						raceStatsManager.closestDriftToWall.text = pointsManager.bestProximity == 0 ? "-" : (Mathf.Round (pointsManager.bestProximity * 1000f))  + " mm" ;
					}
					else {
						raceStatsManager.closestDriftToWall.text = pointsManager.bestProximity == 0 ? "-" : (RoundTo ((pointsManager.bestProximity  * 39.37f), 2))  + " inches";
					}
				}			
				else {
		 			int cash = 0;
		 			persistentData.submitScore = false;
		 			persistentData.showLeaderBoardOnLevelLoad = false;
					raceStatsManager.raceTime.text = "-";
					raceStatsManager.racePoints.text =  "-";
					raceStatsManager.totalPoints.text =  "-";
	 				raceStatsManager.cashEarned.text = cash + "$" + " (Total: " + persistentData.cash + "$)";		
					raceStatsManager.longestDrift.text = "-";
					raceStatsManager.topDriftSpeed.text = "-";
					raceStatsManager.biggestDriftAngle.text = "-";
		 			raceStatsManager.closestDriftToWall.text = "-";	
				}
					
			}
			 			
		}
	} 
	
	void AndroidShareContent() {
	}

	// Restart the current level
	public void RestartRace() {
		AudioListener.pause = true;
		LoadLevel(Application.loadedLevel);
	}
	
	public void MainMenu() {
		AudioListener.pause = true;
		LoadLevel(previousLevelIndex);
	}
	
	public void QuitRace() {
		if (persistentData != null) {
			persistentData.submitScore = false;
			persistentData.showLeaderBoardOnLevelLoad = false;
		}
		AudioListener.pause = true;
		LoadLevel(previousLevelIndex);
	}

	void LoadLevel(int level) {
		if (persistentData != null) {
			// SET A RANDOM LOADING IMAGE
			int randomIndex = Random.Range(0, persistentData.loadingImages.Length);
			persistentData.guiSplashTexture.texture = Resources.Load(persistentData.loadingImages[randomIndex], typeof(Texture)) as Texture;
			persistentData.guiLoadingTexture.gameObject.SetActive(true);
			persistentData.ShowBanner();
		}
		DestroyImmediate( playerCar );
		playerCar = null;
		uiRoot.gameObject.SetActive(false);
		DestroyImmediate( uiRoot );
		uiRoot = null;
		Resources.UnloadUnusedAssets();
		Application.LoadLevel(level);
	}
	
	void ResetCheckPoints(){
		foreach(CheckPoint checkPoint in checkPoints){ 
			if(checkPoint != null){
				checkPoint.passed = false;
			}
		}
		endPoint.passed = false;
		nextCheckPoint = null;
	}
	 
   public string FormatTime(float time) {
     
        int intTime = (int)(time*100.0f);
        int minutes = intTime / 6000;
        int seconds = (intTime - minutes * 6000 ) / 100;
        int milliseconds = intTime - minutes * 6000 - seconds*100;
        return (minutes < 10 ? "0" + minutes : minutes + string.Empty) + ":" +  (seconds < 10 ? "0" + seconds : seconds + string.Empty) + ":" +  (milliseconds < 10 ? "0" + milliseconds : milliseconds + string.Empty);
    }	  

	float RoundTo (float value, int precision){
		int  baseValue = 1;
	  	for(int iterator = 1; iterator <= precision; iterator++){
	    	baseValue *= 10;
	  	}
	  	return Mathf.Round(value * baseValue) / baseValue;
	}
	 
}
