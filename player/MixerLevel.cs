using System;
using UnityEngine;

/// <summary>
/// The named level "Mixer" (motion mixer), opened by name as an editor user opens that scene: two
/// vehicles named "OMS_Parent", each with OMS_Recorder and OMS_DiskIO, its four wheels and a playback
/// copy; under the second a trailer named "OMS_Child" with its own recorder, disk I/O, wheels and
/// playback copy; the main camera with OMS_SmoothFollow as the mixer's playback camera; and the mixer
/// object "OMS_Mixer" carrying OMS_Mixer, OMS_MixerIO and OMS_MixerAnimator. The user moves the
/// vehicles with `set` between frames (`OMS_Parent#2` names the second).
/// </summary>
public static class MixerLevel
{
	public static void Build()
	{
		GUISkin fileDialogSkin = new GUISkin { name = "OMS_FileDialogSkin" };

		// The mixer comes first, so its autosave names the objects' files before their recorders save.
		GameObject mixerObject = new GameObject("OMS_Mixer");
		OMS_Mixer mixer = mixerObject.AddComponent<OMS_Mixer>();
		OMS_MixerIO mixerIO = mixerObject.AddComponent<OMS_MixerIO>();
		mixerIO.fileDialogGUISkin = fileDialogSkin;
		OMS_MixerAnimator animator = mixerObject.AddComponent<OMS_MixerAnimator>();
		animator.fileDialogGUISkin = fileDialogSkin;
		mixerObject.AddComponent<ReplayCalls>();

		// The inspector's ticks on OMS_Mixer, named in MIXER_SETTINGS (e.g. "recordOnStart loopPlayback autoSave").
		foreach (string setting in (Environment.GetEnvironmentVariable("MIXER_SETTINGS") ?? string.Empty).Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
			typeof(OMS_Mixer).GetField(setting).SetValue(mixer, true);

		GameObject camera = new GameObject("MainCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 10, -20);
		camera.AddComponent<OMS_SmoothFollow>();
		mixer.playbackCamera = camera;

		Vehicle(RecorderLevel.Car("OMS_Parent"), RecorderLevel.Car("PlaybackCarA"), 1);
		GameObject carB = Vehicle(RecorderLevel.Car("OMS_Parent"), RecorderLevel.Car("PlaybackCarB"), 2);
		carB.transform.position = new Vector3(5, 0, 0);
		GameObject trailer = Vehicle(RecorderLevel.Car("OMS_Child"), RecorderLevel.Car("PlaybackTrailer"), 3);
		trailer.transform.parent = carB.transform;
		trailer.transform.localPosition = new Vector3(0, 0, -5);
	}

	/// <summary>Puts a recorder and its disk I/O (with its mixer file ID) on the vehicle, wired to its wheels and playback copy.</summary>
	static GameObject Vehicle(GameObject vehicle, GameObject playback, int mixerFileID)
	{
		OMS_Recorder recorder = vehicle.AddComponent<OMS_Recorder>();
		recorder.objectToRecord = vehicle;
		recorder.wheelFLToRecord = RecorderLevel.Wheel(vehicle, 0);
		recorder.wheelFRToRecord = RecorderLevel.Wheel(vehicle, 1);
		recorder.wheelRLToRecord = RecorderLevel.Wheel(vehicle, 2);
		recorder.wheelRRToRecord = RecorderLevel.Wheel(vehicle, 3);
		recorder.playbackObject = playback;
		recorder.playbackObjectWFL = RecorderLevel.Wheel(playback, 0);
		recorder.playbackObjectWFR = RecorderLevel.Wheel(playback, 1);
		recorder.playbackObjectWRL = RecorderLevel.Wheel(playback, 2);
		recorder.playbackObjectWRR = RecorderLevel.Wheel(playback, 3);
		OMS_DiskIO diskIO = vehicle.AddComponent<OMS_DiskIO>();
		diskIO.mixerFileID = mixerFileID;
		return vehicle;
	}
}
