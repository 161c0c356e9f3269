// Stands in for OMS_RecAnimator (src/OMS_RecAnimator.cs) until the Recorder issue brings that file
// into the build: ReplayController asks its own object for one, so the type must exist to compile.
// Only the members ReplayController calls; the Replay level adds none, so none of them runs there.
// Drop this file and its line in Game.csproj once OMS_RecAnimator.cs is built.
using UnityEngine;

public class OMS_RecAnimator : MonoBehaviour
{
	bool animationClipSaved = true;
	bool keyframeDataAvaiable;

	public void InitializeAnimationData()
	{
	}

	public void SetCurrentIndex(int index, int keyframe, float playbackPosition)
	{
	}

	public void DisableSwapping(bool disableSwapping)
	{
	}

	public bool IsDataSaved()
	{
		return animationClipSaved;
	}

	public void KeyframeDataAvailable(bool dataAvailable)
	{
		keyframeDataAvaiable = dataAvailable;
	}
}
