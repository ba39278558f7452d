/*
 * Plays the synchronized landing or take-off sequence of the human and dragon players.
 * StartAnimationSync picks the mode and length, then Update advances m_syncTime each frame and
 * passes the normalized progress to both players. Update also fires the scene's environment VFX at
 * set times and, during take-off, asks the game to load the next scene once a progress threshold
 * is passed. After m_maxTime seconds, FinishAnimationSync restores the HUD, and for a landing it
 * also hands control back. InitVFXForScene must run first for the VFX to show, and
 * PrepareForTakeOff and SetFastTravelOn/Off set options that the next sync reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonLandingAndTakeOffManager : MonoBehaviour
    {
        [SerializeField]
        AnimationClip m_landingAnimation;
        [SerializeField]
        AnimationClip m_takeOffAnimation;
        [SerializeField]
        AnimationClip m_takeOffFirstAnimation;


        [Header("Environment VFX")]
        [SerializeField]
        private GameObject m_havenholmeVFXPrefab;
        [SerializeField]
        private GameObject m_valkasVFXPrefab;
        [SerializeField]
        private GameObject m_bloodBriarVFXPrefab;

        /// <summary>
        /// Seconds into a first-time take-off at which the VFX fires, read in order;
        /// StartAnimationSync reads index 0, so the list needs at least one entry.
        /// </summary>
        [SerializeField]
        private List<float> m_takeOffVFXActivationFirstTime;

        /// <summary>
        /// These defaults are replaced by the clip lengths in Start.
        /// </summary>
        float m_landingAnimationTime = 6.0f;
        float m_takeOffAnimationTime = 3.9f;
        float m_takeOffFirstAnimationTime = 16.667f;

        /// <summary>
        /// Fraction of take-off progress at which scene loading is requested; for example, 0.8 of a
        /// 3.9 s take-off is about 3.12 s in.
        /// </summary>
        [SerializeField]
        float m_takeOffStartLoadingSkyHubTimeRange = 0.8f;
        [SerializeField]
        float m_takeOffFirstTimeStartLoadingSkyHubTimeRange = 0.9f;

        /// <summary>
        /// Seconds into an ordinary take-off or a landing at which the VFX is activated.
        /// </summary>
        [SerializeField]
        float m_takeOffActivationTime = 2.0f;
        [SerializeField]
        float m_landingActivationTime = 2.0f;
        /// <summary>
        /// How long each first-time take-off VFX activation stays on before it is hidden, so the
        /// next activation time can fire it again.
        /// </summary>
        float m_vfxExecutionTime = 1.1f;


        bool m_isLanding = false;
        bool m_isSyncing = false;


        float m_syncTime;

        bool m_FastTravel;
        string m_FastTravelCheckpointID;


        Player m_human;
        Player m_dragon;
        /// <summary>
        /// Where the human is teleported when a landing finishes.
        /// </summary>
        Vector3 m_teleportPosChild;
        bool m_hasStartedLoadingScene;
        Transform m_humanAnimTransform;
        GameObject m_currentVFX;
        ParticleSystem m_currentVFXSystem;

        float m_maxTime;
        float m_vfxTime;
        bool m_isFirstTimeTakeOff = false;
        int m_vfxIndexFirstTimeTakeOff;
        float m_vfxFiredTime;

        void Start()
        {
            // The sync lengths follow the assigned clips, so all three clips must be set.
            m_landingAnimationTime = m_landingAnimation.length;
            m_takeOffAnimationTime = m_takeOffAnimation.length;
            m_takeOffFirstAnimationTime = m_takeOffFirstAnimation.length;
        }

        public void InitVFXForScene(SceneLoader.Scene scene)
        {
            // Valkas and BloodBriar scenes get their own prefab, and every other scene falls back
            // to the Havenholme one.
            if (scene == SceneLoader.Scene.ValkasMountain_Boss || scene == SceneLoader.Scene.ValkasMountain_Dungeon || scene == SceneLoader.Scene.ValkasMountain_Exploration || scene == SceneLoader.Scene.Valkas_SideIsland_1 || scene == SceneLoader.Scene.Valkas_SideIsland_2)
            {
                m_currentVFX = GameObject.Instantiate(m_valkasVFXPrefab) as GameObject;
            }
            else if (scene == SceneLoader.Scene.BloodBriar_Boss || scene == SceneLoader.Scene.BloodBriar_Dungeon || scene == SceneLoader.Scene.BloodBriar_Exploration || scene == SceneLoader.Scene.BloodBriar_SideIsland_1 || scene == SceneLoader.Scene.BloodBriar_SideIsland_2)
            {
                m_currentVFX = GameObject.Instantiate(m_bloodBriarVFXPrefab) as GameObject;
            }
            else
            {
                m_currentVFX = GameObject.Instantiate(m_havenholmeVFXPrefab) as GameObject;
            }

            // Parented at zero local position, the VFX moves with this manager, which
            // StartAnimationSync places at the dragon; it starts inactive until CheckToFireVFX
            // turns it on.
            m_currentVFX.transform.SetParent(this.transform, false);
            m_currentVFX.transform.localPosition = Vector3.zero;
            m_currentVFXSystem = m_currentVFX.GetComponent<ParticleSystem>();
            m_currentVFX.SetActive(false);

        }

        void Update()
        {
            if (m_isSyncing)
            {
                // Once m_syncTime reaches m_maxTime, the next frame ends the sync instead of
                // advancing it.
                if (m_syncTime < m_maxTime)
                {
                    // For example, 1.95 s into a 3.9 s take-off gives 0.5.
                    float percentageOfSync = m_syncTime / m_maxTime;

                    CheckToFireVFX();


                    // Tracking stops at 99% progress, so the landing teleport uses the pose from
                    // just before the end.
                    if (m_isLanding && percentageOfSync < 0.99f && m_humanAnimTransform != null)
                    {
                        m_teleportPosChild = m_humanAnimTransform.position;
                    }


                    m_human.UpdateLandingTakeOffAnimation(m_isLanding, percentageOfSync);
                    m_dragon.UpdateLandingTakeOffAnimation(m_isLanding, percentageOfSync);


                    float takeOffStartLoadingSkyHubTimeRange = m_isFirstTimeTakeOff ? m_takeOffFirstTimeStartLoadingSkyHubTimeRange : m_takeOffStartLoadingSkyHubTimeRange;

                    //Take Off
                    if (!m_isLanding && !m_hasStartedLoadingScene && percentageOfSync >= takeOffStartLoadingSkyHubTimeRange)
                    {
                        m_hasStartedLoadingScene = true;
                        if(m_FastTravel )
                        {
                            Sellaren.Dragon.DragonGlobalAccessor.DragonGame.FastTravelLanding(m_FastTravelCheckpointID);

                        }
                        else
                        {
                            Sellaren.Dragon.DragonGlobalAccessor.DragonGame.GoToSkyHub();
                        }
                    }

                    // On a landing, the models are enabled only on the first frame, while
                    // m_syncTime is still exactly the 0 set by StartAnimationSync; take-off
                    // enables them in StartAnimationSync.
                    if(m_syncTime == 0.0f && m_isLanding)
                    {
                        m_human.EnableModel(true);
                        m_dragon.EnableModel(true);
                    }

                    // Time advances after it has been used, so the first frame reports progress 0.
                    m_syncTime += Time.deltaTime;
                }
                else
                {
                    FinishAnimationSync();
                }
            }
        }

        void CheckToFireVFX()
        {
            // Counts down a first-time take-off activation and hides the VFX at zero, which lets
            // the check below fire it again, since that check requires the VFX to be inactive.
            if (m_vfxFiredTime > 0.0f)
            {
                m_vfxFiredTime -= Time.deltaTime;
                if (m_vfxFiredTime <= 0.0f)
                {
                    m_currentVFX.SetActive(false);
                }
            }

            // In a landing or an ordinary take-off m_vfxTime is never advanced, so the VFX stays
            // on unless m_vfxFiredTime hides it.
            if (m_syncTime >= m_vfxTime && m_currentVFX != null && !m_currentVFX.activeSelf)
            {
                m_currentVFX.SetActive(true);
                if (m_currentVFXSystem != null)
                {
                    m_currentVFXSystem.Play();
                    if (m_isFirstTimeTakeOff)
                    {
                        // With times {2, 5}, the VFX fires at 2 s, hides about 1.1 s later, fires
                        // at 5 s, and then stays on, because after the last entry no hide time is
                        // set.
                        if (m_vfxIndexFirstTimeTakeOff < m_takeOffVFXActivationFirstTime.Count - 1)
                        {
                            m_vfxIndexFirstTimeTakeOff++;
                            m_vfxTime = m_takeOffVFXActivationFirstTime[m_vfxIndexFirstTimeTakeOff];
                            m_vfxFiredTime = m_vfxExecutionTime;
                        }                        
                    }
                }
            }

        }

        /// <summary>
        /// Must be called before StartAnimationSync to take effect, and the flag stays set for
        /// later syncs until changed.
        /// </summary>
        public void PrepareForTakeOff(bool isFirstTimeTakeOff)
        {
            m_isFirstTimeTakeOff = isFirstTimeTakeOff;
        }

        public void StartAnimationSync(bool isLanding, TransitionProfile profile)
        {
            // Hides the HUD, finds both players, finishes any given transition, and then picks the
            // length and first VFX time for the chosen mode.
            Sellaren.Dragon.DragonGlobalAccessor.DragonGameUIManager.EnableHUD(false);
            Sellaren.Dragon.DragonGlobalAccessor.DragonGameUIManager.HUDManager.HideMenu();
            DragonGame game = Sellaren.Dragon.DragonGlobalAccessor.DragonGame;


            m_human = game.GetExplorationPlayerOfType(ExplorationCharacterType.Human);
            m_dragon = game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon);

            // Moves the manager, and with it the parented VFX, to the dragon.
            this.transform.position = m_dragon.transform.position;

            if (!isLanding)
            {
                m_human.EnableModel(true);
                m_dragon.EnableModel(true);
            }

            if (profile != null)
            {
                TransitionLibrary.FinishTransition(profile);
            }

            m_isLanding = isLanding;
            m_syncTime = 0;
            // Fallback teleport target, used when the human has no anim transform.
            m_teleportPosChild = m_human.transform.position;

            m_humanAnimTransform = m_human.GetPlayerAnimTransform();

            if (m_humanAnimTransform != null)
            {
                m_teleportPosChild = m_humanAnimTransform.position;
            }


            if (m_isLanding)
            {
                m_maxTime = m_landingAnimationTime;
                m_vfxTime = m_landingActivationTime;
            }
            else if (m_isFirstTimeTakeOff)
            {
                m_maxTime = m_takeOffFirstAnimationTime;
                m_vfxIndexFirstTimeTakeOff = 0;
                m_vfxTime = m_takeOffVFXActivationFirstTime[m_vfxIndexFirstTimeTakeOff];
            }
            else
            {
                m_maxTime = m_takeOffAnimationTime;
                m_vfxTime = m_takeOffActivationTime;
            }



            // Reset so that this take-off can request a scene load again.
            m_hasStartedLoadingScene = false;
            m_isSyncing = true;

        }

        void FinishAnimationSync()
        {
            Sellaren.Dragon.DragonGlobalAccessor.DragonGameUIManager.EnableHUD(true);
            Sellaren.Dragon.DragonGlobalAccessor.DragonGameUIManager.HUDManager.ShowMenu();

            Sellaren.Dragon.DragonGlobalAccessor.DragonGame.RefreshHeartDisplays();
            m_isSyncing = false;
            // Only a landing plays the ending animation, teleports the human, re-enables input and
            // activates the landing camera.
            if (m_isLanding)
            {
                m_human.UpdateLandingEndedAnimation();
                m_dragon.UpdateLandingEndedAnimation();

                m_human.Teleport(m_teleportPosChild);

                Sellaren.Dragon.DragonGlobalAccessor.DragonInputManager.ForceEnableInput();

                Sellaren.Dragon.DragonGlobalAccessor.DragonCameraController.ActivateLandingCam(true);
            }

            if (m_currentVFX != null)
            {
                m_currentVFX.SetActive(false);
            }
        }

        void OnDestroy()
        {
            // The Unity object test skips the notice when DragonGame is already gone.
            if (Sellaren.Dragon.DragonGlobalAccessor.DragonGame)
            {
                Sellaren.Dragon.DragonGlobalAccessor.DragonGame.FinishLandingTakeOff();
            }
        }

        internal void SetFastTravelOn(string checkpointID)
        {
            // Read at the take-off loading point in Update.
            m_FastTravel = true;
            m_FastTravelCheckpointID = checkpointID;
        }

        internal void SetFastTravelOff()
        {
            m_FastTravel = false;
            m_FastTravelCheckpointID = string.Empty;
        }
    }
}
