/*
 * Tests two replay components of the Replay level. ReplayController steps through numbered states
 * on F9, recording the car and playing it back on an inactive copy with its wheels.
 * ReplayController_ stores a snapshot of its own object every 20 frames and replays them with a
 * time multiplier, between snapshots.
 */
using UnityEngine;
using Xunit;

public class ReplayTests : GameTest
{
	readonly ReplayController replay;
	readonly ReplayController_ recorder;
	readonly GameObject car;

	public ReplayTests()
	{
		Restart("Replay");
		replay = Find<ReplayController>();
		recorder = Find<ReplayController_>();
		car = GameObject.Find("Car");
	}

	static void F9()
	{
		Input.QueueKey(KeyCode.F9);
		UnityHost.RunFrames(1);
	}

	static void Near(float expected, float actual)
	{
		Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f);
	}

	/// <summary>Records the car at x = 0, 1, 2, 3, turning the body 10 and the front left wheel 30 degrees a frame.</summary>
	void RecordFourFrames()
	{
		// The first F9's frame records x = 0, and the loop adds 1 to 3; the stopping frame adds no
		// sample, so 9,9,9 never appears in playback.
		F9();
		for (int i = 1; i < 4; i++)
		{
			car.transform.position = new Vector3(i, 0, 0);
			car.transform.rotation = Quaternion.Euler(0, 10 * i, 0);
			replay.wheelFLToRecord.transform.localRotation = Quaternion.Euler(30 * i, 0, 0);
			UnityHost.RunFrames(1);
		}
		Assert.Equal(1, replay.GetStatus());
		car.transform.position = new Vector3(9, 9, 9);
		F9();
	}

	[Fact]
	public void F9RecordsTheCarAndPlaysItBackOnTheCopy()
	{
		// The copy stays inactive and status 0 until a recording exists; after one it is active on
		// sample 0 with status 2.
		GameObject copy = replay.GetPlaybackObject();
		Assert.False(copy.activeSelf);
		Assert.Equal(0, replay.GetStatus());
		RecordFourFrames();
		Assert.True(copy.activeSelf);
		Assert.Equal(Vector3.zero, copy.transform.position);
		Assert.Equal(2, replay.GetStatus());

		// The F9 that starts playback shows sample 1 at once: x = 1, body 10 degrees, wheel 30.
		F9();
		Assert.Equal(3, replay.GetStatus());
		Assert.Equal(new Vector3(1, 0, 0), copy.transform.position);
		Assert.Equal(Quaternion.Euler(0, 10, 0), copy.transform.rotation);
		Assert.Equal(Quaternion.Euler(30, 0, 0), replay.playbackObjectWFL.transform.localRotation);
		// The next F9 gives status 4 and the one after resumes; the wheel reaches 3 × 30 = 90
		// degrees, and status 5 then holds the last pose.
		F9();
		Assert.Equal(4, replay.GetStatus());
		F9();
		UnityHost.RunFrames(1);
		Assert.Equal(new Vector3(3, 0, 0), copy.transform.position);
		Assert.Equal(Quaternion.Euler(90, 0, 0), replay.playbackObjectWFL.transform.localRotation);
		UnityHost.RunFrames(3);
		Assert.Equal(5, replay.GetStatus());
		Assert.Equal(new Vector3(3, 0, 0), copy.transform.position);

		F9();
		Assert.Equal(new Vector3(1, 0, 0), copy.transform.position);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void GivenDataReplacesARecordingAndLoopsWithTheWheelsAtRest()
	{
		RecordFourFrames();
		// ClearData returns to status 0; three points with times 0, 0.5 and 1 replace the
		// recording.
		replay.ClearData();
		Assert.Equal(0, replay.GetStatus());
		replay.AddDataPoint(new Vector3(5, 0, 0), Quaternion.identity, 0f, -1);
		replay.AddDataPoint(new Vector3(6, 0, 0), Quaternion.identity, 0.5f, -1);
		replay.AddDataPoint(new Vector3(7, 0, 0), Quaternion.identity, 1f, -1);
		Assert.Equal(3, replay.GetDataCount());

		// The loop goes x = 6, then 7 after three frames, then back to 6; the wheels stay at
		// identity.
		replay.AutoPlay("Menu", true);
		GameObject copy = replay.GetPlaybackObject();
		UnityHost.RunFrames(1);
		Assert.Equal(new Vector3(6, 0, 0), copy.transform.position);
		Assert.Equal(Quaternion.identity, replay.playbackObjectWFL.transform.localRotation);
		UnityHost.RunFrames(2);
		Assert.Equal(new Vector3(7, 0, 0), copy.transform.position);
		UnityHost.RunFrames(1);
		Assert.Equal(new Vector3(6, 0, 0), copy.transform.position);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void PlaybackStartsAtTheSetPositionAndResetClearsTheScene()
	{
		RecordFourFrames();
		// Position 1 makes the first playback frame show index 2; ResetScene then hides the copy
		// and clears all data.
		replay.SetPlaybackPosition(1);
		F9();
		Assert.Equal(2, replay.GetPlaybackIndex());
		Assert.Equal(new Vector3(2, 0, 0), replay.GetPlaybackObject().transform.position);
		replay.ResetScene();
		Assert.False(replay.GetPlaybackObject().activeSelf);
		Assert.Equal(0, replay.GetStatus());
		Assert.Equal(0, replay.GetDataCount());
	}

	[Fact]
	public void ReplayObjectRecordsEveryTwentyStepsAndPlaysThePathBack()
	{
		Rigidbody body = recorder.rigidbody;
		// After 19 frames the count is still k, the 20th frame adds one, and the 40 paused frames
		// add none.
		recorder.startRecording();
		for (int k = 0; k < 4; k++)
		{
			recorder.transform.position = new Vector3(k * k, 0, 0);
			recorder.transform.rotation = Quaternion.Euler(0, 30 * k, 0);
			body.velocity = new Vector3(k, 0, 0);
			UnityHost.RunFrames(19);
			Assert.Equal(k, recorder.CurrentReplay.m_nbSnaps);
			UnityHost.RunFrames(1);
			if (k == 1)
			{
				recorder.pause();
				UnityHost.RunFrames(40);
				recorder.resumeRecording();
			}
		}
		Assert.Equal(4, recorder.CurrentReplay.m_nbSnaps);
		Assert.Equal(new Vector3(4, 0, 0), recorder.GetPlaybackSnapshotPosition(2));
		Assert.Equal(3f, recorder.GetLastPlaybackSnapshot().carSpeed);

		recorder.stopRecording();
		recorder.transform.position = new Vector3(50, 50, 50);
		// At multiplier 2 a snapshot lasts 10 frames, so after 10 frames the object is at x = 1
		// with velocity 2.
		recorder.m_timeMult = 2f;
		recorder.startPlayback();
		UnityHost.RunFrames(10);
		Near(1f, recorder.transform.position.x);
		Near(2f, body.velocity.x);
		// Halfway to snapshot 2, x is 2.25 rather than the linear 2.5, and yaw is 45, between 30
		// and 60.
		UnityHost.RunFrames(5);
		Near(2.25f, recorder.transform.position.x);
		Near(45f, recorder.transform.eulerAngles.y);
		Near(3f, body.velocity.x);
		UnityHost.RunFrames(20);
		Assert.Equal(ReplayController_.eRecorderState.state_none, recorder.State);
		Assert.Equal(0, recorder.CurrentReplay.m_nbSnaps);
	}

	[Fact]
	public void HermiteEndPointsAndIndexAdjustment()
	{
		recorder.startRecording();
		for (int k = 0; k < 4; k++)
		{
			recorder.transform.position = new Vector3(k * k, 0, 0);
			UnityHost.RunFrames(20);
		}
		recorder.stopRecording();

		recorder.startPlayAtIndex(3);
		Near(9f, recorder.GetPositionAtCurrentPlaytime().x);
		recorder.startPlayAtIndex(0);
		// From index 0 toward the origin at 0.75 the index stays 0; from index 2 toward x = 9 it
		// moves to 3, while toward x = 4 it lands at 6.6875.
		recorder.AdjustSnapshotIndexToPosition(Vector3.zero, 0.75f);
		Assert.Equal(0, recorder.GetCurrentSnapIndex());
		Near(0.3125f, recorder.GetPositionAtCurrentPlaytime().x);
		recorder.startPlayAtIndex(2);
		recorder.AdjustSnapshotIndexToPosition(new Vector3(9, 0, 0), 0.25f);
		Assert.Equal(3, recorder.GetCurrentSnapIndex());
		recorder.startPlayAtIndex(2);
		recorder.AdjustSnapshotIndexToPosition(new Vector3(4, 0, 0), 0.25f);
		Near(6.6875f, recorder.GetPositionAtCurrentPlaytime().x);
	}
}
