/*
 * Plays race sound effects and a background music playlist. Awake finds PersistentData and reads
 * its stored random track index. Start builds one child AudioSource for each assigned clip, plus
 * one music source scaled by the saved music volume. Update, while in-game music is enabled and
 * audio is not paused, shows the track title for five seconds. Whenever the music source stops,
 * Update calls PlayMusic, which picks the next track at random or in sequence. Slider handlers
 * change volumes live, and cancel restores the saved values.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class RaceAudioManager : MonoBehaviour {
	
	public AudioClip raceCountDown;
	public AudioClip raceCheckPoint;
	public AudioClip raceStart;
	public AudioClip raceWon;
	public AudioClip raceLost;
	public AudioClip pointsEarned;
	public AudioClip[] backgroundMusic;
	public GameObject backgroundMusicTitle;
	private UILabel backgroundMusicLabel;
	private UISprite speakerSprite;
	public bool loopBackgroundMusic;
	public bool RandomizeBackgroundMusic;
	public PersistentData persistentData;


	[HideInInspector]
	public AudioSource raceCountDownSource;
	[HideInInspector]
	public AudioSource raceCheckPointSource;
	[HideInInspector]
	public AudioSource raceStartSource;
	[HideInInspector]
	public AudioSource raceWonSource;
	[HideInInspector]
	public AudioSource raceLostSource;
	[HideInInspector]
	public AudioSource pointsEarnedSource;
	[HideInInspector]
	public AudioSource backgroundMusicSource;

	private bool timerStarted;
	private float timer;
	private int musicIndex ;
	private int randomIndex ;
	private int nextRandomIndex;

	public float	raceCountDownVolume 		= 1.0f;
	public float	raceCountDownPitch	= 1.0f;

	public float	raceCheckPointVolume 		= 1.0f;
	public float	raceCheckPointPitch		= 1.0f;

	public float	raceStartVolume 		= 1.0f;
	public float	raceStartPitch		= 1.0f;

	public float	raceWonVolume 		= 1.0f;
	public float	raceWonPitch		= 1.0f;

	public float	raceLostVolume 		= 1.0f;
	public float	raceLostPitch		= 1.0f;
	
	public float	pointsEarnedVolume 		= 1.0f;
	public float	pointsEarnedPitch		= 1.0f;

	public float	backgroundMusicVolume 		= 1.0f;

	/// <summary>
	/// Each clip gets its own child GameObject named after the clip, with a fixed 4 to 80 distance
	/// range. Because ignoreListenerVolume is set, AudioListener.volume does not scale these
	/// sources. playOnAwake is off, so a source sounds only when Play is called.
	/// </summary>
	AudioSource CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, float volume, float pitch, Vector3 position) {
		GameObject audioSource = new GameObject(clip.name);
		audioSource.transform.parent = transform;
		audioSource.transform.localPosition = position;
		audioSource.transform.localRotation = Quaternion.identity;

		audioSource.AddComponent(typeof(AudioSource));
		audioSource.audio.clip				= clip;
		audioSource.audio.minDistance		= 4.0f;
		audioSource.audio.maxDistance		= 80;
		audioSource.audio.volume 			= volume;
		audioSource.audio.pitch				= pitch;	
		audioSource.audio.playOnAwake		= false;
		audioSource.audio.loop				= loop;
		audioSource.audio.ignoreListenerVolume = true;
		if (playImmediately)
			audioSource.audio.Play();

		return audioSource.audio;
	}


	void Awake(){
		// Awake runs before Start, so the stored index is in place before the first random pick;
		// that pick then avoids repeating the track last recorded in PersistentData.
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		if (persistentData != null){
			randomIndex = persistentData.randomIndex;
		}
	}

	
	
	
	void OnEnable ()
	{

	}

	void  Start () {

	
		// Create all the AudioSources we are going to use for this AudioManager.
		if (raceCountDown != null && raceCountDownSource == null) {
			// A source is built only when its clip is assigned and none exists yet; an unassigned
			// clip leaves its source field null.
			raceCountDownSource = CreateAudioSource(raceCountDown, false, false, raceCountDownVolume, raceCountDownPitch, Vector3.zero);
		}

		if (raceCheckPoint != null && raceCheckPointSource == null) {
			raceCheckPointSource = CreateAudioSource(raceCheckPoint, false, false, raceCheckPointVolume, raceCheckPointPitch, Vector3.zero);
		}

		if (raceWon != null && raceWonSource == null) {
			raceWonSource = CreateAudioSource(raceWon, false, false, raceWonVolume, raceWonPitch, Vector3.zero);
		}

		if (raceLost != null && raceLostSource == null) {
			raceLostSource = CreateAudioSource(raceLost, false, false, raceLostVolume, raceLostPitch, Vector3.zero);
		}
		
		if (raceStart != null && raceStartSource == null) {
			raceStartSource = CreateAudioSource(raceStart, false, false, raceStartVolume, raceStartPitch, Vector3.zero);
		}
		
		if (pointsEarned != null && pointsEarnedSource == null) {
			pointsEarnedSource = CreateAudioSource(pointsEarned, false, false, pointsEarnedVolume, pointsEarnedPitch, Vector3.zero);
		}

		// The music source exists only when PersistentData was found; otherwise
		// backgroundMusicSource stays null and Update skips all music handling. Example: an
		// inspector volume of 1.0 with a saved musicVolume of 0.5 gives 0.5.
		if (backgroundMusic.Length != 0 && persistentData != null){//load music volume
			backgroundMusicVolume *= persistentData.musicVolume;
			// The source starts on clip 0 without playing, and the first PlayMusic call replaces
			// the clip.
			backgroundMusicSource = CreateAudioSource(backgroundMusic[0], false, false, backgroundMusicVolume, 1.0f, Vector3.zero);
		}
		

		if (backgroundMusicTitle != null){
				backgroundMusicLabel = backgroundMusicTitle.GetComponentInChildren<UILabel>();
				speakerSprite = backgroundMusicTitle.GetComponentInChildren<UISprite>();
			}
		
	


	}

	private void PlayMusic(){
		// Random.Range with ints excludes the upper bound. With 3 tracks and randomIndex 1, the
		// loop redraws until it gets 0 or 2. With a single track the loop is skipped and the same
		// index is reused.
		if (RandomizeBackgroundMusic) {
			nextRandomIndex = randomIndex;
			if (backgroundMusic.Length > 1){
				while (nextRandomIndex == randomIndex){
					nextRandomIndex= UnityEngine.Random.Range(0, backgroundMusic.Length);
				}
			}
			randomIndex = nextRandomIndex;
			if (persistentData != null){
				persistentData.randomIndex= randomIndex;
			}
			backgroundMusicSource.clip = backgroundMusic [randomIndex];
		} else {
			// In sequential mode musicIndex advances by one after each play, so tracks go in
			// array order.
			backgroundMusicSource.clip = backgroundMusic [musicIndex];
		}


		if (backgroundMusicTitle != null){
			backgroundMusicTitle.SetActive(true);
			backgroundMusicLabel.text = backgroundMusicSource.clip.name;
			// The speaker is placed left of the centred label: x = -(labelWidth*labelScaleX/2 +
			// spriteScaleX/2). For example, 4*20/2 + 16/2 gives -48.
			if (speakerSprite != null)	
				speakerSprite.transform.localPosition = new Vector3 (- (backgroundMusicLabel.relativeSize.x * backgroundMusicLabel.transform.localScale.x * .5f + speakerSprite.transform.localScale.x * .5f),	speakerSprite.transform.localPosition.y, speakerSprite.transform.localPosition.z);
				// Resetting the timer lets Update hide the title five seconds after each new track
				// starts.
				timer = 0;
				timerStarted = true;
		}


		backgroundMusicSource.Play();
		// musicIndex counts plays in both modes, so random mode also reaches the end of the
		// playlist after backgroundMusic.Length tracks.
		musicIndex++;
	}

	void Update ()
	{
		if (backgroundMusicSource != null && !AudioListener.pause){
			
			if (persistentData.inGameMusic){
				if (timerStarted){
					timer += Time.deltaTime;
					// The title stays visible for five seconds of unpaused frame time.
					if (timer >= 5){
						if (backgroundMusicTitle != null){
							backgroundMusicTitle.SetActive (false);
						}
						timerStarted = false;	
					
					}
				}
				// A stopped source triggers the next track; this includes the very first one,
				// since Start creates the source without playing it.
				if (!backgroundMusicSource.isPlaying){
					// All tracks have played; with looping on, the playlist starts again from the
					// first.
					if (musicIndex == backgroundMusic.Length){
						// Without looping, musicIndex stays equal to the array length, so no
						// further track is started.
						if( loopBackgroundMusic){
							musicIndex = 0;
							PlayMusic ();
						}
						
						
					}
					else {
						PlayMusic ();
						
					}
				}
			}else {
				if (backgroundMusicSource.isPlaying){
					backgroundMusicSource.Stop();
				}
				if (backgroundMusicTitle != null)
					backgroundMusicTitle.SetActive (false);
			}
		}
	}


    	 
	/// <summary>
	/// The slider value replaces the music volume directly; nothing is saved here.
	/// </summary>
	void OnSliderMusicVolumeChange(float stepValue){
		if (backgroundMusicSource != null)
			backgroundMusicSource.volume = stepValue;
	}
	
	void OnSliderSoundsVolumeChange(float stepValue){
		AudioListener.volume = stepValue;
	}
	
	/// <summary>
	/// Cancel restores both volumes from the values stored in PersistentData.
	/// </summary>
	void OnCancelVolumeChange(){
		if (backgroundMusicSource != null)
			backgroundMusicSource.volume = persistentData.musicVolume;
		AudioListener.volume = persistentData.soundsVolume;
	}


	
	
}
