/*
 * Records an object's motion at a fixed interval and plays it back smoothly. While recording,
 * FixedUpdate stores one snapShot every c_updateSkip physics steps into the current Replay's
 * fixed-size array. During playback, Update advances an accumulated time and turns it into a
 * fractional snapshot index. It then slerps rotation and fits position, and optionally rigidbody
 * velocities, along a Catmull-Rom spline through neighbouring snapshots. A single m_state value
 * gates both loops, so recording and playback never run at the same time. Reaching the last
 * snapshot, or stopping playback, clears the snapshots, so a recording can be played to its end
 * only once.
 */
using UnityEngine;

[System.Serializable]
public class Replay {
    /// <summary>
    /// Number of valid entries at the front of m_arSnapshots; entries at or beyond it are not read
    /// during playback.
    /// </summary>
    public int m_nbSnaps = 0;
    /// <summary>
    /// The array length is taken from MAXSNAP at the moment each Replay is constructed, so changing
    /// MAXSNAP later does not resize an existing replay.
    /// </summary>
    public snapShot[] m_arSnapshots = new snapShot[ReplayController_.MAXSNAP];
}

public class ReplayController_ : MonoBehaviour
{
    public enum eRecorderState
    {
        state_none,
        state_recording,
        state_playing,
        state_paused,
        state_qty
    }

    /// <summary>
    /// One snapshot is stored per this many FixedUpdate calls. With a fixedDeltaTime of 0.02, each
    /// snapshot therefore spans 0.4 seconds of playback time.
    /// </summary>
    public const int c_updateSkip = 20;
    public static int MAXSNAP = 4096;
    eRecorderState m_state;
    Replay m_currentReplay = new Replay();
    float m_playbackTimeSum = 0.0f;
    int m_nbUpdate = 0;
    int m_snapIdx = 0;
    bool m_isSkiped = false;
    bool m_useFixedUpdateMultiplier = false;
    float m_lastMotorSpeed = 0.0f;
    bool m_canApplyVelocity=true;

    /// <summary>
    /// Scales playback speed and replayed velocities. A negative value runs time backwards until
    /// the accumulated time clamps at zero.
    /// </summary>
    public float m_timeMult = 1.0f;


    public eRecorderState State
    {
        get { return m_state; }
    }
    public Replay CurrentReplay
    {
        get { return m_currentReplay; }
    }

    public float TotalRecordTime
    {
        // Duration that the stored snapshots cover. For example, 100 snaps × 20 × 0.02 gives 40
        // seconds. It uses the current fixedDeltaTime, so changing that value rescales playback.
        get { return m_currentReplay.m_nbSnaps * ReplayController_.c_updateSkip * Time.fixedDeltaTime; }
    }

    public bool UseFixedUpdateMultiplier
    {
        set {m_useFixedUpdateMultiplier = value;}
    }

    /// <summary>
    /// When false, ApplySnap and Update set rigidbody velocities to zero instead of replaying the
    /// recorded ones.
    /// </summary>
    public bool CanApplyVelocity
    {
        set {m_canApplyVelocity = value;}
    }


    /// <summary>
    /// Selects which snapshot vector GetCubicHermiteSpline interpolates.
    /// </summary>
    enum eHermiteType
    {
        position,
        velocity,
        angular_velocity
    }

    public void WriteReplay()
    {
    }

    public void SkipIdleFrames()
    {
    }

    public void startRecording()
    {
        // The snapshot count is reset to zero, so new snaps overwrite the array from the start.
        m_snapIdx = 0;
        m_currentReplay.m_nbSnaps = 0;
        m_nbUpdate = 0;
        m_state = eRecorderState.state_recording;
    }

    public void resumeRecording()
    {
        // Unlike startRecording, m_nbSnaps is kept, so new snapshots are appended after the
        // existing ones.
        m_snapIdx = 0;
        m_nbUpdate = 0;
        m_state = eRecorderState.state_recording;
    }

    public void stopRecording()
    {
        m_state = eRecorderState.state_none;
    }

    public void pause()
    {
        m_state=eRecorderState.state_paused;
    }
    public void resumePause()
    {
        if(m_state!=eRecorderState.state_paused)
        {
            return;
        }

        m_state=eRecorderState.state_playing;
    }

    public void startPlayAtIndex(int index)
    {
        m_snapIdx = index; 
        // Sets the time sum so that Update's interpolation resumes exactly at this snapshot. For
        // example, index 10 × 0.02 × 20 gives 4.0 seconds.
        m_playbackTimeSum = (float)(m_snapIdx*Time.fixedDeltaTime*(double)ReplayController_.c_updateSkip);
        m_state = eRecorderState.state_playing;
    }

    public void startPlayback()
    {
        m_isSkiped = false;
        m_snapIdx = 0; 
        m_nbUpdate = 0;
        m_playbackTimeSum = 0.0f;
        m_state = eRecorderState.state_playing;
    }

    
    public void stopPlayBack()
    {
        m_state = eRecorderState.state_none;
        // The recording is discarded, so playback cannot be restarted afterwards.
        ClearSnapshots();
    }

    // Use this for initialization
    void Start()
    {
    }

    void FixedUpdate()
    {
        // Recording is suspended while time is frozen by a timeScale of zero.
        if (m_state == eRecorderState.state_recording && Time.timeScale != 0.0f)
        {
            // The pre-increment makes the first snapshot land on the 20th fixed step rather than
            // the first.
            if ((m_nbUpdate += 1) % c_updateSkip == 0)
            {
                if (m_currentReplay.m_nbSnaps < MAXSNAP)
                {
                    m_currentReplay.m_arSnapshots[m_currentReplay.m_nbSnaps] = GetSnapshot();
                    m_currentReplay.m_nbSnaps += 1;
                }
            }
            // Once the array is full, this error is logged on every later recording step.
            if (m_currentReplay.m_nbSnaps>=MAXSNAP)
            {
                Debug.LogError("Maximum amount if replay snapshots has been reached. Please allocate more memory for MAXSNAP constant!", gameObject);
            }
        }
    }

    public float GetReplayPlaybackTime()
    {
        return m_playbackTimeSum;
    }


    public bool IsCloseToEnd()
    {
        // True within the last three snapshots. For example, with 100 snaps this holds for indexes
        // 97, 98 and 99.
        return m_snapIdx > (m_currentReplay.m_nbSnaps - 4);
    }

    public int GetCurrentSnapIndex()
    {
        return m_snapIdx;
    }

    float GetTotalPlaybackRecordTime()
    {
        return m_currentReplay.m_nbSnaps * c_updateSkip * Time.fixedDeltaTime;
    }

    float GetPlaybackSnapInterpolation()
    {
        // This reduces to time sum ÷ (c_updateSkip × fixedDeltaTime). For example, 10 seconds ÷
        // 0.4 gives 25.0, which is snapshot 25 with a fraction of 0.
        return (m_playbackTimeSum / GetTotalPlaybackRecordTime()) * m_currentReplay.m_nbSnaps;
    }

    public Vector3 GetPositionAtCurrentPlaytime()
    {
        float snapIdxFloat = GetPlaybackSnapInterpolation();
        int baseIdx = (int)(snapIdxFloat);
        return GetCubicHermiteSpline(baseIdx, snapIdxFloat - baseIdx, eHermiteType.position);
    }

    public void ApplySnap(int snapIdx)
    {
        // Places the object exactly on one snapshot without interpolation. Unlike Update, it does
        // not check whether the rigidbody is kinematic.
        transform.rotation = m_currentReplay.m_arSnapshots[snapIdx].rot();
        transform.position = m_currentReplay.m_arSnapshots[snapIdx].pos();

        if (rigidbody != null)
        {
            if (m_canApplyVelocity)
            {
                rigidbody.velocity = m_currentReplay.m_arSnapshots[snapIdx].vel();
                rigidbody.angularVelocity = m_currentReplay.m_arSnapshots[snapIdx].avel();
            }
            else
            {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
        }
    }

    public void Update()
    {
        if (m_state == eRecorderState.state_playing && Time.timeScale != 0.0f)
        {
            float totalPlaybackRecordTime = TotalRecordTime;

            //14.02.2012 fixed out of sychronization problems by using deltaTime
            if(m_useFixedUpdateMultiplier)
            {
                m_playbackTimeSum += (Time.deltaTime*m_timeMult);         
            }
            else
            {
                m_playbackTimeSum += Time.deltaTime*m_timeMult;
            }

            // The clamp keeps reverse playback (a negative m_timeMult) from producing a negative
            // snapshot index.
            if (m_playbackTimeSum < 0)
            {
                m_playbackTimeSum = 0;
            }

            if (m_playbackTimeSum >= totalPlaybackRecordTime)
            {
                EndOfReplay();
            }
            else
            {
                float snapIdxFloat = GetPlaybackSnapInterpolation();
                m_snapIdx = (int)(snapIdxFloat);
                float deltaSnapT = snapIdxFloat - m_snapIdx;
                // The spline and slerp need a following snapshot, so playback ends at the last
                // one. For example, with 100 snaps and a sum of 39.7 seconds, the index is 99.25,
                // so index 99 ends the replay.
                if (m_snapIdx < (m_currentReplay.m_nbSnaps - 1))
                {
                    transform.rotation = Quaternion.Slerp(m_currentReplay.m_arSnapshots[m_snapIdx].rot(),
                                                      m_currentReplay.m_arSnapshots[m_snapIdx+1].rot(), deltaSnapT);

                    transform.position = GetCubicHermiteSpline(m_snapIdx, deltaSnapT, eHermiteType.position);

                    // Kinematic bodies only follow the transform. Velocities are scaled by
                    // m_timeMult so that physics matches the playback speed.
                    if (rigidbody != null && rigidbody.isKinematic == false)
                    {

                        if (m_canApplyVelocity)
                        {
                            rigidbody.velocity = GetCubicHermiteSpline(m_snapIdx, deltaSnapT, eHermiteType.velocity) * m_timeMult;
                            rigidbody.angularVelocity = GetCubicHermiteSpline(m_snapIdx, deltaSnapT, eHermiteType.angular_velocity) * m_timeMult;
                        }
                        else
                        {
                            rigidbody.velocity = Vector3.zero;
                            rigidbody.angularVelocity = Vector3.zero;
                        }
                        
                    }
                }
                else
                {
					EndOfReplay();
                    
                }
            }
        }

    }

    public void EndOfReplay()
    {
        // Called when playback runs past its recorded time or reaches the final snapshot. It
        // clears the snapshots in the same way as stopPlayBack.
        m_state = eRecorderState.state_none;
        ClearSnapshots();
    }

    public snapShot GetFirstPlaybackSnapshot()
    {
        return m_currentReplay.m_arSnapshots[0];
    }

    public snapShot GetLastPlaybackSnapshot()
    {
        // Reads the last valid entry, not the end of the array.
        return m_currentReplay.m_arSnapshots[m_currentReplay.m_nbSnaps - 1];
    }

    public Quaternion GetCurrentPlaybackSnapshotRotation(bool isInterpolated)
    {
        if (m_currentReplay == null || m_currentReplay.m_nbSnaps <= 0)
        {
            return Quaternion.identity;
        }

        if (isInterpolated == false)
        {
            // Uses m_snapIdx as last set by Update or AdjustSnapshotIndexToPosition. The
            // interpolated path below recomputes the index from the time sum instead.
            return m_currentReplay.m_arSnapshots[m_snapIdx].rot();
        }

        float snapIdxFloat = GetPlaybackSnapInterpolation();
        int baseIdx = (int)(snapIdxFloat);
        float deltaT = snapIdxFloat - baseIdx;
        return Quaternion.Slerp(m_currentReplay.m_arSnapshots[baseIdx].rot(),
                                                      m_currentReplay.m_arSnapshots[baseIdx+1].rot(), deltaT);
    }

    public Vector3 GetPlaybackSnapshotPosition(int index)
    {
        if (m_currentReplay != null && m_currentReplay.m_nbSnaps > 0)
        {
            return m_currentReplay.m_arSnapshots[index].pos();
        }

        return Vector3.zero;
    }

    public Vector3 GetOffsetPlaybackSnapshotPosition(int offset)
    {
        if (m_currentReplay != null && m_currentReplay.m_nbSnaps > 0)
        {
            // Clamps the target index into the recorded range. For example, a snapIdx of 1 with an
            // offset of −2 reads snapshot 0.
            return GetPlaybackSnapshotPosition(Mathf.Clamp(m_snapIdx + offset, 0, m_currentReplay.m_nbSnaps - 1));
        }

        return Vector3.zero;
    }

    public float GetPlaybackSpeed()
    {
        if (m_snapIdx < (m_currentReplay.m_nbSnaps - 1))
        {
            // Returns the speed stored in the current snapshot. It returns 0 at the final snapshot
            // or when the replay is empty.
            return m_currentReplay.m_arSnapshots[m_snapIdx].carSpeed;
        }    

        return 0;
    }

    public Vector3 GetPlaybackDirection()
    {
        // Returns the unit vector from the current snapshot towards the next one, or zero within
        // the last two snapshots.
        if (m_snapIdx < (m_currentReplay.m_nbSnaps - 2))
        {
            return (GetOffsetPlaybackSnapshotPosition(1) - GetOffsetPlaybackSnapshotPosition(0)).normalized;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Nudges the playback index by at most one step. It moves towards whichever of the snapshots
    /// two back, current or two ahead lies closest to pos, then rebuilds the time sum from that
    /// index.
    /// </summary>
    public void AdjustSnapshotIndexToPosition(Vector3 pos, float timeDeltaNorm)
    {
        Vector3 posNow = GetOffsetPlaybackSnapshotPosition(0);
        Vector3 posFw = GetOffsetPlaybackSnapshotPosition(2);
        Vector3 posBw = GetOffsetPlaybackSnapshotPosition(-2);

        float distBw = Vector3.Distance(posBw, pos);
        float distNow = Vector3.Distance(posNow, pos);
        float distFw = Vector3.Distance(posFw, pos);

        if (distFw < distNow)
        {
            m_snapIdx++;
        }
        else if (distBw < distNow)
        {
            m_snapIdx--;
        }

        // Folds the fraction into the range [0, 0.5) and later doubles it. For example, with
        // snapIdx 10 and 0.7, the value becomes 0.2 and then 10.4 snaps, giving 10.4 × 20 × 0.02 =
        // 4.16 seconds.
        if (timeDeltaNorm > 0.5f)
        {
            timeDeltaNorm -= 0.5f;
        }

        //4.3.2012 optimaze
        m_playbackTimeSum = (float)(((double)(m_snapIdx + timeDeltaNorm * 2.0f) * (double)ReplayController_.c_updateSkip) * (double)Time.fixedDeltaTime);
    }

    
    public snapShot GetSnapshot()
    {
        // Builds one snapshot from the live transform and rigidbody. FixedUpdate stores the
        // returned object without copying it.
        snapShot targetSnapshot = new snapShot(transform, rigidbody);
        return targetSnapshot;
    }

    
    void ClearSnapshots()
    {
        // Only the used slots are nulled; the array itself is kept for reuse.
        for (int i = 0; i < m_currentReplay.m_nbSnaps; i++)
        {
            m_currentReplay.m_arSnapshots[i] = null;
        }
        m_currentReplay.m_nbSnaps = 0;
    }

    Vector3 GetCubicHermiteSpline(int index, float tNorm, eHermiteType type)
    {
        if (index < 0)
        {
            index = 0;
        }

        // Picks the four control points around the segment, clamped at both ends. For example,
        // with 5 snaps, index 0 gives [0,0,1,2] and index 4 gives [3,4,4,4].
        int[] indexes ={    (((index - 1) >= 0) ? index - 1 : 0), 
                            index, ((index + 1) < m_currentReplay.m_nbSnaps) ? (index + 1) : index,
                            0  
                      };
        indexes[3] = ((index + 2) < m_currentReplay.m_nbSnaps) ? (index + 2) : indexes[2];



        Vector3 p1 = Vector3.zero;
        Vector3 p2 = Vector3.zero;
        Vector3 p3 = Vector3.zero;
        Vector3 p4 = Vector3.zero;
        switch (type)
        {
            case eHermiteType.position:
                p1 = m_currentReplay.m_arSnapshots[indexes[0]].pos();
                p2 = m_currentReplay.m_arSnapshots[indexes[1]].pos();
                p3 = m_currentReplay.m_arSnapshots[indexes[2]].pos();
                p4 = m_currentReplay.m_arSnapshots[indexes[3]].pos();
                break;

            case eHermiteType.velocity:
                p1 = m_currentReplay.m_arSnapshots[indexes[0]].vel();
                p2 = m_currentReplay.m_arSnapshots[indexes[1]].vel();
                p3 = m_currentReplay.m_arSnapshots[indexes[2]].vel();
                p4 = m_currentReplay.m_arSnapshots[indexes[3]].vel();
                break;

            case eHermiteType.angular_velocity:
                p1 = m_currentReplay.m_arSnapshots[indexes[0]].avel();
                p2 = m_currentReplay.m_arSnapshots[indexes[1]].avel();
                p3 = m_currentReplay.m_arSnapshots[indexes[2]].avel();
                p4 = m_currentReplay.m_arSnapshots[indexes[3]].avel();
                break;
        }

        double tSq = tNorm * tNorm;
        double tCu = tSq * tNorm;

        // These are Catmull-Rom basis weights. At t=0 they are (0,2,0,0), and after the ×0.5 below
        // the result equals p2. At t=1 they are (0,0,2,0), giving p3, so the curve passes through
        // each snapshot.
        Vector4 coords = new Vector4((float)(-tCu + 2.0 * tSq) - tNorm,
            (float)(3.0 * tCu - 5.0 * tSq + 2.0),
            (float)(-3.0 * tCu + 4.0 * tSq) + tNorm,
            (float)(tCu - tSq));

        Vector3 point = new Vector3();
        //4.3.2012 optimaze
        point.x = (float)(0.5d * (coords.x * p1.x + coords.y * p2.x + coords.z * p3.x + coords.w * p4.x));
        point.y = (float)(0.5d * (coords.x * p1.y + coords.y * p2.y + coords.z * p3.y + coords.w * p4.y));
        point.z = (float)(0.5d * (coords.x * p1.z + coords.y * p2.z + coords.z * p3.z + coords.w * p4.z));
        return point;
    }
}
