/*
 * Drives a Cinemachine virtual camera that follows the current exploration player through
 * m_targetTransform. Each frame the target copies the player's position, but after a player switch
 * it blends there from the previous target position over m_switchPlayerDuration. Depth markers
 * give a collider width at set z positions. The width at the target's depth is interpolated
 * between the two nearest markers, and the collider's width eases toward it with a per-second cap.
 * Inside the look region the camera's pitch tilts by up to AngleDelta and the collider height
 * grows up to BoundsHeight. The marker search in Update depends on the descending z order that
 * Start puts the array in.
 */
using Cinemachine;
using System;
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
    [RequireComponent(typeof(CinemachineVirtualCamera))]
    public class GoregutterPlayerFollowCam : MonoBehaviour
    {
        /// <summary>
        /// Pairs a depth position with the collider width wanted at that depth.
        /// </summary>
        [Serializable]
        private class CamDataByDepth
        {
            public Transform DepthMarker;
            public float BoundsWidth;
        }

        /// <summary>
        /// Describes the tilt region: x from MinX to MaxX, and z from StartZ (no tilt, height 0)
        /// toward EndZ (full AngleDelta and full BoundsHeight).
        /// </summary>
        [Serializable]
        private class LookData
        {
            public float AngleDelta;
            public float BoundsHeight;
            public Transform MinX;
            public Transform MaxX;
            public Transform StartZ;
            public Transform EndZ;
        }

        private Vector3 m_previousPlayerPosition = Vector3.zero;
        private CinemachineVirtualCamera m_vcam;
        private Transform m_currentPlayer;
        /// <summary>
        /// Sentinel meaning there is no depth marker on that side of the target.
        /// </summary>
        private const int UNASSIGNED = -1;
        private int m_markerBehind = UNASSIGNED;
        private int m_markerInFront = UNASSIGNED;
        /// <summary>
        /// -1 when no switch blend is running; otherwise the seconds elapsed in the blend, from 0
        /// to m_switchPlayerDuration.
        /// </summary>
        private float m_switchPlayerTimer;
        private float m_targetWidth;
        private float m_currentWidth;
        /// <summary>
        /// Pitch captured in Start; it is the baseline that the look-region tilt is added to.
        /// </summary>
        private float m_regularLookRot;

        /// <summary>
        /// m_acceleration scales the per-frame Lerp fraction of the width easing, and m_maxSpeed
        /// caps the width change in units per second.
        /// </summary>
        [SerializeField] private float m_acceleration;
        [SerializeField] private float m_maxSpeed;
        [SerializeField] private float m_switchPlayerDuration;
        [SerializeField] private Transform m_targetTransform;
        /// <summary>
        /// Update overwrites its x and y size every frame and keeps its z size.
        /// </summary>
        [SerializeField] private BoxCollider m_cameraLimits;
        [SerializeField] private CamDataByDepth[] m_depthMarkers;
        [SerializeField] private LookData m_lookData;

        // ----------------------- Unity Methods -----------------------

        void Start()
        {
            //sort values by depth from closest to furtherest
            System.Collections.Generic.List<CamDataByDepth> sortedList = new System.Collections.Generic.List<CamDataByDepth>();
            // Insertion sort into descending z: each marker goes before the first placed entry
            // with a smaller z, otherwise to the end. For example, z values 5, 10, 2 give [5],
            // then [10,5], then [10,5,2]. Equal z values keep their input order. m_depthMarkers
            // must hold at least one element.
            sortedList.Add(m_depthMarkers[0]);
            for (int i = 1; i < m_depthMarkers.Length; i++)
            {
                bool foundSpot = false;
                for (int j = 0; j < i; j++)
                {
                    if (m_depthMarkers[i].DepthMarker.position.z > sortedList[j].DepthMarker.position.z)
                    {
                        sortedList.Insert(j, m_depthMarkers[i]);
                        foundSpot = true;
                        break;
                    }
                }

                if (!foundSpot)
                {
                    sortedList.Add(m_depthMarkers[i]);
                }
            }

            m_depthMarkers = sortedList.ToArray();

            // Reorders the look transforms so that MinX has the smaller x and StartZ the larger z,
            // however they were assigned.
            if (m_lookData.MinX.position.x > m_lookData.MaxX.position.x)
            {
                Transform tempTransform = m_lookData.MinX;
                m_lookData.MinX = m_lookData.MaxX;
                m_lookData.MaxX = tempTransform;
            }

            if (m_lookData.StartZ.position.z < m_lookData.EndZ.position.z)
            {
                Transform tempTransform = m_lookData.StartZ;
                m_lookData.StartZ = m_lookData.EndZ;
                m_lookData.EndZ = tempTransform;
            }


            m_regularLookRot = transform.rotation.eulerAngles.x;
        }

        private void OnEnable()
        {
            m_vcam = GetComponent<CinemachineVirtualCamera>();
            m_vcam.Follow = m_targetTransform;
            m_currentPlayer = null;
            m_previousPlayerPosition = Vector3.zero;
            // -1 means no blend is pending. The width values below are reset to 0, so the collider
            // width grows from zero after each enable.
            m_switchPlayerTimer = -1;
            if (DragonGlobalAccessor.DragonGame != null)
            {
                // Stopping first ensures only one search coroutine runs.
                StopAllCoroutines();
                StartCoroutine(TryFollowPlayer());
                DragonGlobalAccessor.DragonGame.OnSwitchPlayer -= OnSwitchPlayer;
                DragonGlobalAccessor.DragonGame.OnSwitchPlayer += OnSwitchPlayer;
            }

            m_currentWidth = 0;
            m_targetWidth = 0;
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnSwitchPlayer -= OnSwitchPlayer;

            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnSwitchPlayer -= OnSwitchPlayer;
            }
        }

        /// <summary>
        /// Checks once per frame, at the end of the frame, until a player exists, then snaps the
        /// target to it. It exits without waiting if the game accessor is null. It also ends
        /// without yielding if a player is found on the first check.
        /// </summary>
        IEnumerator TryFollowPlayer()
        {
            Player player = null;
            WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
            while (DragonGlobalAccessor.DragonGame != null && m_currentPlayer == null)
            {
                player = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer();
                if (player == null)
                {
                    yield return waitFrame;
                }
                else
                {
                    m_currentPlayer = player.transform;
                    m_targetTransform.position = m_currentPlayer.position;
                }
            }
        }

        private void OnSwitchPlayer(ExplorationCharacterType newPlayer)
        {
            if (DragonGlobalAccessor.DragonGame != null)
            {
                // The blend starts from wherever the target is now, which may be partway through
                // an earlier blend.
                m_previousPlayerPosition = m_targetTransform.position;
                Player player = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer();
                if (player == null)
                {
                    m_currentPlayer = null;
                    StopAllCoroutines();
                    StartCoroutine(TryFollowPlayer());
                }
                else
                {
                    m_currentPlayer = player.transform;
                    // Update overwrites this position in the same frame with the blended value
                    // while the timer is running.
                    m_targetTransform.position = m_currentPlayer.position;
                    // A blend in progress is mirrored. With a duration of 1 and 0.3 s elapsed, the
                    // timer becomes 0.7, so the next Update puts the target 70% of the way from
                    // the old target position to the new player, and the blend ends after the
                    // remaining 0.3 s.
                    if (m_switchPlayerTimer >= 0)
                    {
                        m_switchPlayerTimer = m_switchPlayerDuration - m_switchPlayerTimer;
                    }
                    else
                    {
                        m_switchPlayerTimer = 0;
                    }
                }
            }
        }

        private void Update()
        {
            if (m_targetTransform != null && m_currentPlayer != null)
            {
                if (m_switchPlayerTimer >= 0)
                {
                    // Clamping keeps the Lerp fraction within 0..1 and ends the blend exactly at
                    // the duration.
                    m_switchPlayerTimer = Mathf.Clamp(m_switchPlayerTimer + Time.deltaTime, 0, m_switchPlayerDuration);
                    m_targetTransform.position = Vector3.Lerp(m_previousPlayerPosition, m_currentPlayer.position, m_switchPlayerTimer / m_switchPlayerDuration);
                    if (m_switchPlayerTimer >= m_switchPlayerDuration)
                    {
                        // Back to -1, so from the next frame the target simply copies the player
                        // position.
                        m_switchPlayerTimer = -1;
                    }
                }
                else
                {
                    m_targetTransform.position = m_currentPlayer.position;
                }
            }

            // Only a front marker means the target is beyond the highest-z marker, so it takes the
            // first marker's width. Only a behind marker means the target is below the lowest, so
            // it takes the last marker's width. If both are unassigned, for example with no
            // player, m_targetWidth keeps its previous value.
            CalculateLimitingMarkers();
            if (m_markerBehind == UNASSIGNED && m_markerInFront != UNASSIGNED)
            {
                m_targetWidth = m_depthMarkers[m_markerInFront].BoundsWidth;
            }
            else if (m_markerBehind != UNASSIGNED && m_markerInFront == UNASSIGNED)
            {
                m_targetWidth = m_depthMarkers[m_markerBehind].BoundsWidth;
            }
            else if (m_markerBehind != UNASSIGNED && m_markerInFront != UNASSIGNED &&
                     m_depthMarkers[m_markerBehind].DepthMarker != null && m_depthMarkers[m_markerInFront].DepthMarker != null)
            {
                float playerPos = m_targetTransform.position.z;
                float behindPos = m_depthMarkers[m_markerBehind].DepthMarker.position.z;
                float frontPos = m_depthMarkers[m_markerInFront].DepthMarker.position.z;
                // Fraction of the way from the behind marker to the front marker. For example,
                // behind z 10 with width 4 and front z 2 with width 8, and a target at z 6: t =
                // |(6-10)/(2-10)| = 0.5, so the width is 6.
                float t = (frontPos - behindPos == 0) ? 1 : Mathf.Abs((playerPos - behindPos) / (frontPos - behindPos));
                m_targetWidth = Mathf.Lerp(m_depthMarkers[m_markerBehind].BoundsWidth, m_depthMarkers[m_markerInFront].BoundsWidth, t);
            }

            float sign = m_currentWidth > m_targetWidth ? -1 : 1;
            // Step size is the gap that a Lerp by deltaTime*acceleration would close; Mathf.Lerp
            // clamps its fraction, so it never exceeds the full gap. For example, current 2,
            // target 6, acceleration 5 and dt 0.02 give a fraction of 0.1 and a step of 0.4. With
            // m_maxSpeed 10 the cap is 0.2, so the width becomes 2.2.
            float amount = Mathf.Abs(m_currentWidth - Mathf.Lerp(m_currentWidth, m_targetWidth, Time.deltaTime * m_acceleration));
            amount = Mathf.Clamp(amount, -m_maxSpeed * Time.deltaTime, m_maxSpeed * Time.deltaTime);

            m_currentWidth += sign * amount;

            // The height stays 0 unless the target is inside the look region.
            float newBoundsHeight = 0;

            if (m_targetTransform != null && m_lookData.MinX != null && m_lookData.MaxX != null && m_lookData.StartZ != null && m_lookData.EndZ != null)
            {
                float angle = m_regularLookRot;
                Vector3 targetPos = m_targetTransform.position;
                float targetZ = m_targetTransform.position.z;
                float frontPos = m_lookData.StartZ.position.z;
                float backPos = m_lookData.EndZ.position.z;
                // The region has no lower z bound. Past EndZ, t exceeds 1 and Mathf.Lerp clamps
                // it, so the tilt stays at full AngleDelta. For example, StartZ 20, EndZ 10 and a
                // target at z 15 give t = |(15-20)/(10-20)| = 0.5, which is half the tilt and half
                // of BoundsHeight.
                if (targetPos.x >= m_lookData.MinX.position.x && targetPos.x <= m_lookData.MaxX.position.x && targetPos.z <= frontPos)
                {
                    float t = (frontPos - backPos == 0) ? 1 : Mathf.Abs((targetZ - frontPos) / (backPos - frontPos));
                    angle = Mathf.Lerp(m_regularLookRot, m_regularLookRot + m_lookData.AngleDelta, t);
                    newBoundsHeight = Mathf.Lerp(0, m_lookData.BoundsHeight, t);
                }
                // Rewritten every frame, so the pitch snaps back to m_regularLookRot as soon as
                // the target leaves the region; only the x angle changes.
                transform.rotation = Quaternion.Euler(angle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            }

            if (m_cameraLimits != null)
            {
                m_cameraLimits.size = new Vector3(m_currentWidth, newBoundsHeight, m_cameraLimits.size.z);
            }
        }

        private void CalculateLimitingMarkers()
        {
            // Both markers are reset each call, so results from the previous frame never carry
            // over.
            m_markerBehind = UNASSIGNED;
            m_markerInFront = UNASSIGNED;

            // Without a player both stay unassigned, and Update then leaves m_targetWidth
            // unchanged.
            if (m_currentPlayer == null)
            {
                return;
            }

            float playerDepth = m_targetTransform.position.z;
            float comparedDepth = 0;
            int n = m_depthMarkers.Length;
            for (int i = 0; i < n; i++)
            {
                // A marker with no DepthMarker is treated as being at z 0. Because the array is
                // sorted descending, the last marker above the target ends up as behind, and the
                // first marker below it becomes front. A marker at exactly the target's z is
                // skipped.
                comparedDepth = (m_depthMarkers[i].DepthMarker == null) ? 0 : m_depthMarkers[i].DepthMarker.position.z;
                if (comparedDepth > playerDepth)
                {
                    m_markerBehind = i;
                }
                else if (comparedDepth < playerDepth)
                {
                    m_markerInFront = i;
                    break;
                }
            }
        }
    }
}
