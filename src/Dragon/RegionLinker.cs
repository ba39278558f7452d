/*
 * Moves the human and dragon characters between regions through paired anchors, and places them at
 * scene spawn points or checkpoints when a scene loads. On Awake it checks every link's spawn and
 * destination transforms against the navigation mesh, snaps the ones that sit just off it and logs
 * a summary. It then registers itself with each link. At run time an anchor calls
 * PerformRegionLink, which resolves the link, switches the active region through RegionManager and
 * teleports the leader (the current exploration character) and the follower (the other one).
 * RegionManager calls the spawn entry points during its own startup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
namespace Sellaren.Dragon
{
    public class RegionLinker : BaseObject
    {
        /// <summary>
        /// Chooses which pair of transforms Verify checks on each anchor: the leader and follower
        /// spawns, or the enter and exit destinations.
        /// </summary>
        public enum VerificationStyle { Spawns = 0, Destinations = 1 }

        [SerializeField] private List<RegionLink> m_regionLinks;
        /// <summary>
        /// Seconds the follower waits before it is warped after the leader on a link that is not a
        /// direct spawn.
        /// </summary>
        [SerializeField] private float m_followerDelay = 1f;
        /// <summary>
        /// m_human and m_dragon may be left unassigned; RefreshPlayersNavMeshAgent fills them from
        /// the game's exploration players before any teleport.
        /// </summary>
        [SerializeField] private AIMovement m_human;
        [SerializeField] private AIMovement m_dragon;

        /// <summary>
        /// Created in Awake, so Awake must have run before a non-direct link is performed.
        /// </summary>
        private GenericTimer m_warpTimer;

        /// <summary>
        /// Adds up the counts reported by each non-null link, and returns 0 when the list itself is
        /// null.
        /// </summary>
        public int GetPropogationCount()
        {
            if (m_regionLinks != null)
            {
                int count = 0;
                for (int i = 0; i < m_regionLinks.Count; i++)
                {
                    if (m_regionLinks[i] != null) { count += m_regionLinks[i].GetPropogationCount(); }
                }
                return count;
            }
            return 0;
        }

        /// <summary>
        /// Registers this linker with every non-null link and totals the integers they return,
        /// logging the total only when it is above zero.
        /// </summary>
        public void Propogate(bool verbose = false)
        {
            int propogationCount = 0;
            for (int i = 0; i < m_regionLinks.Count; i++)
            {
                if(m_regionLinks[i] != null) { propogationCount += m_regionLinks[i].RegisterLinker(this);  }
            }

            if(propogationCount > 0)
            {
                Debug.Log("Linker propogation occured " + propogationCount +((propogationCount == 1) ? " time. " : " times. "));
            }
        }

        public void Verify(VerificationStyle style, bool verbose = false)
        {

            // Four counters indexed directly by the codes RayCastToNavMesh returns: 0 already on
            // the mesh, 1 moved onto it, 2 over geometry with no mesh, 3 over nothing and off the
            // mesh.
            List<int> castResult;
            castResult = new List<int> { 0, 0, 0, 0 };
            for (int i = 0; i < m_regionLinks.Count; i++)
            {
                RegionLink link = m_regionLinks[i];

                if(link != null)
                {
                    TriggerRegionLinkEvent anchorA = link.AnchorA;
                    TriggerRegionLinkEvent anchorB = link.AnchorB;

                    // A link missing either anchor is only logged and adds nothing to the
                    // counters.
                    if (anchorA != null && anchorB != null)
                    {
                        switch (style)
                        {
                            case VerificationStyle.Spawns:
                                VerifySpawns(anchorA, anchorB, ref castResult, verbose);
                                break;
                            case VerificationStyle.Destinations:
                                VerifyDestinations(anchorA, anchorB, ref castResult, verbose);
                                break;
                        }
                    }
                    else
                    {
                        Debug.Log("The region linker contains a link with a null anchor. Please assign or remove this.");
                    }
                }
                else
                {
                    Debug.Log("The region linker contains a null Link. Please assign or remove this.");
                }

            }

            // The report is raised as an error only when a manual fix is needed (code 2 or 3),
            // unless verbose asks for it anyway. Example: seven spawns already correct and one
            // with nothing below it give "7 Spawns were already correct." and "1 Spawns were not
            // above geometry.", followed by the console hint.
            if (castResult[2] + castResult[3] > 0 || verbose)
            {
                string operation = style.ToString();

                string errorLog = string.Format("Mesh Linker NavMesh {0} Verification has reported problems:\n\n", operation);
                errorLog += (castResult[0] > 0) ? string.Format("{0} {1} were already correct.\n", castResult[0], operation) : string.Empty;
                errorLog += (castResult[1] > 0) ? string.Format("{0} {1} were automatically rectified.\n", castResult[1], operation) : string.Empty;
                errorLog += (castResult[2] > 0) ? string.Format("{0} {1} were above geometry but without a corresponding navigation mesh.\n", castResult[2], operation) : string.Empty;
                errorLog += (castResult[3] > 0) ? string.Format("{0} {1} were not above geometry.\n", castResult[3], operation) : string.Empty;
                errorLog += ((castResult[2] + castResult[3]) > 0) ? "\nPlease check the console for further information on required manual fixes." : string.Empty;
                Debug.LogError(errorLog);
            }
        }

        /// <summary>
        /// Either all four spawn transforms of a link are counted, or none are when any one of them
        /// is unassigned.
        /// </summary>
        private void VerifySpawns(TriggerRegionLinkEvent anchorA, TriggerRegionLinkEvent anchorB, ref List<int> castResult, bool verbose)
        {
            if (anchorA.LeaderSpawn != null && anchorA.FollowerSpawn != null && anchorB.LeaderSpawn != null && anchorB.FollowerSpawn != null)
            {
                castResult[RayCastToNavMesh(anchorA.LeaderSpawn, verbose)]++;
                castResult[RayCastToNavMesh(anchorA.FollowerSpawn, verbose)]++;
                castResult[RayCastToNavMesh(anchorB.LeaderSpawn, verbose)]++;
                castResult[RayCastToNavMesh(anchorB.FollowerSpawn, verbose)]++;
            }
            else
            {
                Debug.Log("The region linker contains a link with an unassigned spawn transform. Please assign or remove this.");
            }
        }

        /// <summary>
        /// Same all-or-nothing rule as VerifySpawns, applied to the enter and exit destinations.
        /// </summary>
        private void VerifyDestinations(TriggerRegionLinkEvent anchorA, TriggerRegionLinkEvent anchorB, ref List<int> castResult, bool verbose)
        {
            if (anchorA.EnterDestination != null && anchorA.ExitDestination != null && anchorB.EnterDestination != null && anchorB.ExitDestination != null)
            {
                castResult[RayCastToNavMesh(anchorA.EnterDestination, verbose)]++;
                castResult[RayCastToNavMesh(anchorA.ExitDestination, verbose)]++;
                castResult[RayCastToNavMesh(anchorB.EnterDestination, verbose)]++;
                castResult[RayCastToNavMesh(anchorB.ExitDestination, verbose)]++;
            }
            else
            {
                Debug.Log("The region linker contains a link with an unassigned destination transform. Please assign or remove this.");
            }
        }

        /// <summary>
        /// Classifies one transform and may move it. A downward ray from its position finds the
        /// ground, and the navigation mesh is sampled within 0.1 units of the hit point. A nearby
        /// mesh point that differs from the current position becomes the new position (code 1); an
        /// equal one gives code 0. When the ray hits nothing, the transform's own position is
        /// sampled instead and nothing is moved. Codes 2 and 3 log a per-object error, with the
        /// object as context, only when verbose is set.
        /// </summary>
        private int RayCastToNavMesh(Transform transform, bool verbose)
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit))
            {
                NavMeshHit navHit;
                if (NavMesh.SamplePosition(hit.point, out navHit, 0.1f, NavMesh.AllAreas))
                {
                    if(transform.position != navHit.position)
                    {
                        transform.position = navHit.position;
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    if (verbose) { Debug.LogError(string.Format("[{0}] The Region Link Anchor is on terrain with no corresponding Navigation Mesh.", transform.gameObject.name), transform.gameObject); }
                    return 2;
                }

            }
            else
            {
                NavMeshHit navHit;
                if (NavMesh.SamplePosition(transform.position, out navHit, 0.1f, NavMesh.AllAreas))
                {
                    return 0;
                }
                else
                {
                    if (verbose) { Debug.LogError(string.Format("[{0}] The Region Link Anchor is not on terrain and therefore has no corresponding Navigation Mesh.", transform.gameObject.name), transform.gameObject); }
                    return 3;
                }
            }
        }

        /// <summary>
        /// Finds the link joining the two anchors in either order, then asks that link whether
        /// travel from anchorFrom is allowed.
        /// </summary>
        public bool ValidateLink(TriggerRegionLinkEvent anchorFrom, TriggerRegionLinkEvent anchorTo)
        {
            RegionLink pendingLink = m_regionLinks.Find(x => (x.AnchorA == anchorFrom && x.AnchorB == anchorTo) || (x.AnchorA == anchorTo && x.AnchorB == anchorFrom));
            return pendingLink.ValidateLink(anchorFrom);
		}

        /// <summary>
        /// The link is normally resolved by the single-argument overload; a null link only logs an
        /// error.
        /// </summary>
        public void PerformRegionLink(TriggerRegionLinkEvent anchorFrom, RegionLink link)
        {
            if (link == null)
            {
                Debug.LogError("A Region Link Operation occurred however no corresponding Region Links were located in the Region Linker.");
                return;
            }

            // Nothing moves when the link rejects anchorFrom.
            if (link.ValidateLink(anchorFrom))
            {
                // Travel always lands on the opposite anchor of the pair.
                TriggerRegionLinkEvent destinationAnchor = (link.AnchorA == anchorFrom) ? link.AnchorB : link.AnchorA;
                RegionManager.SetActiveRegion(destinationAnchor.Region);
                // Must run before leader and follower are chosen, so that neither movement
                // reference is still null.
                RefreshPlayersNavMeshAgent();
                // The character currently being controlled leads and the other one follows.
                AIMovement leader = (DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Human) ? m_human : m_dragon;
                AIMovement follower = (DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Human) ? m_dragon : m_human;
                Player humanPlayer = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human);
                Player dragonPlayer = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon);

                if (humanPlayer) { humanPlayer.AIMovement.StopLookAts(); }
                if (dragonPlayer) { dragonPlayer.AIMovement.StopLookAts(); }

                // A direct-spawn anchor places both characters at once on separate spawns.
                // Otherwise the leader goes to the exit destination now, and the follower reaches
                // the same transform after m_followerDelay seconds through the captured
                // destination anchor.
                if (destinationAnchor.DirectSpawn)
                {
                    WarpToTransform(leader, destinationAnchor.LeaderSpawn);
                    WarpToTransform(follower, destinationAnchor.FollowerSpawn);
                }
                else
                {
                    WarpToTransform(leader, destinationAnchor.ExitDestination);
                    m_warpTimer.Start(m_followerDelay, new System.Action(delegate () { WarpToTransform(follower, destinationAnchor.ExitDestination); }));
                }
            }
        }

        /// <summary>
        /// Resolves the link by membership alone, so the order of anchors inside a link does not
        /// matter; a null result is reported by the other overload.
        /// </summary>
        public void PerformRegionLink(TriggerRegionLinkEvent anchorFrom)
        {
            //Find the appropriate link. I was going to make this more efficient with direct comparisons but network instantiation here will always order links the wrong way around.
            RegionLink pendingLink = m_regionLinks.Find(x => x.Contains(anchorFrom));
            PerformRegionLink(anchorFrom, pendingLink);
        }

        /// <summary>
        /// Used on scene entry: isSpawning true makes RegionManager switch off every other region.
        /// Each character's position is set through Teleport, and its rotation is then copied from
        /// the spawn transform.
        /// </summary>
        public void SpawnOnSceneAnchor(SceneSpawnPoint spawnAnchor)
        {
            RegionManager.SetActiveRegion(spawnAnchor.Region, true);
            RefreshPlayersNavMeshAgent();
            AIMovement leader = (DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Human) ? m_human : m_dragon;
            AIMovement follower = (DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Human) ? m_dragon : m_human;
            leader.Teleport(spawnAnchor.LeaderSpawn.position);
            follower.Teleport(spawnAnchor.FollowerSpawn.position);
            leader.transform.rotation = spawnAnchor.LeaderSpawn.rotation;
            follower.transform.rotation = spawnAnchor.FollowerSpawn.rotation;
        }

        /// <summary>
        /// Picks a checkpoint by name among the active and enabled TriggerCheckPointEvent objects.
        /// An exact name match wins; failing that, the first name that starts with checkpointID is
        /// used. Example: if "Cave_10" is found before "Cave_1", an ID of "Cave_1" still selects
        /// "Cave_1", while "Cave" selects whichever of the two comes first.
        /// </summary>
        public void SpawnOnSceneCheckpoint(string checkpointID, bool fastTravel = false)
        {
            TriggerCheckPointEvent[] foundCheckpoints = FindObjectsOfType<TriggerCheckPointEvent>();
            GameObject checkpointObject = null;
            bool fullNameMatch = false;
            for (int i = 0; i < foundCheckpoints.Length; i++)
            {
                if (foundCheckpoints[i] != null && foundCheckpoints[i].isActiveAndEnabled && foundCheckpoints[i].name == checkpointID)
                {
                    checkpointObject = foundCheckpoints[i].runtimeBaseGameObject;
                    fullNameMatch = true;
                    break;
                }
            }

            if (!fullNameMatch)
            {
                for (int i = 0; i < foundCheckpoints.Length; i++)
                {
                    if (foundCheckpoints[i] != null && foundCheckpoints[i].isActiveAndEnabled && foundCheckpoints[i].name.StartsWith(checkpointID))
                    {
                        checkpointObject = foundCheckpoints[i].runtimeBaseGameObject;
                        break; 
                    }
                }
            }

            if (checkpointObject != null)
            {
                // The component is fetched again from runtimeBaseGameObject, and a missing one is
                // logged.
                TriggerCheckPointEvent checkpoint = checkpointObject.GetComponent<TriggerCheckPointEvent>();
                if (checkpoint != null)
                {
                    Region passedRegion = checkpoint.GetRegion();
                    Transform dragonSpawn = checkpoint.GetDragonSpawnPoint();
                    Transform humanSpawn = checkpoint.GetHumanSpawnPoint();
                    RegionManager.SetActiveRegion(passedRegion, true);
                    RefreshPlayersNavMeshAgent();
                    // Checkpoints place the characters by type, dragon and human, rather than as
                    // leader and follower.
                    m_dragon.Teleport(dragonSpawn.position);
                    m_human.Teleport(humanSpawn.position);
                    m_dragon.transform.rotation = dragonSpawn.rotation;
                    m_human.transform.rotation = humanSpawn.rotation;
                    checkpoint.EnableActiveCheckpointVisuals();
				}
				else
				{
                    Debug.LogError("[Checkpoint load] The checkpoint object does not contain a TriggerCheckPointEvent.");
				}
            }
            else
            {
                Debug.LogError("[Checkpoint load] The checkpoint does not exist in the scene.");
            }

		}

        /// <summary>
        /// Uses the Teleport overload that takes a Transform rather than a position.
        /// </summary>
        private void WarpToTransform(AIMovement aiMovement, Transform target)
        {
            aiMovement.Teleport(target);
        }

        /// <summary>
        /// Places both characters on the leader and follower spawns of the side chosen below:
        /// AnchorA when it is anchorFrom, otherwise AnchorB. isSpawning is true, so other regions
        /// are switched off.
        /// </summary>
        public void SpawnOnLink(TriggerRegionLinkEvent anchorFrom)
        {
            RegionLink pendingLink = GetLinkToAnchor(anchorFrom);
            
            if (pendingLink == null)
            {
                Debug.LogError("A Region Link Operation occurred however no corresponding Region Links were located in the Region Linker.");
                return;
            }
            TriggerRegionLinkEvent destinationAnchor = (pendingLink.AnchorA == anchorFrom) ? pendingLink.AnchorA : pendingLink.AnchorB;

            RegionManager.SetActiveRegion(destinationAnchor.Region, true);
            RefreshPlayersNavMeshAgent();
            AIMovement leader = (DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Human) ? m_human : m_dragon;
            AIMovement follower = (DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Human) ? m_dragon : m_human;
            leader.Teleport(destinationAnchor.LeaderSpawn.position);
            follower.Teleport(destinationAnchor.FollowerSpawn.position);
            leader.transform.rotation = destinationAnchor.LeaderSpawn.rotation;
            follower.transform.rotation = destinationAnchor.FollowerSpawn.rotation;
        }

        /// <summary>
        /// Maps a stored link index and side flag to an anchor; an index outside 0 to Count-1 logs
        /// an error and returns null.
        /// </summary>
        public TriggerRegionLinkEvent GetAnchorFromRegionLinkIndex(int index, bool isAnchorA)
        {
            if (index >= 0 && index < m_regionLinks.Count)
            {
                return (isAnchorA) ? m_regionLinks[index].AnchorA : m_regionLinks[index].AnchorB;
            }
            else
            {
                Debug.LogError("GetAnchorFromRegionLinkIndex with invalid index " + index + " count: " + m_regionLinks.Count);
                return null;
            }
        }

        /// <summary>
        /// Only fills a movement reference that is null, taking the AIMovement component from the
        /// game's exploration player of that type; references that are already assigned are kept.
        /// </summary>
        private void RefreshPlayersNavMeshAgent()
        {
            if(m_human == null)
            {
                m_human = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human).GetComponent<AIMovement>();
            }

            if(m_dragon == null)
            {
                m_dragon = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).GetComponent<AIMovement>();
            }
        }

        /// <summary>
        /// Returns the first non-null link, in list order, that contains the anchor, or null when
        /// none does.
        /// </summary>
        public RegionLink GetLinkToAnchor(TriggerRegionLinkEvent destination)
        {
            for(int i = 0; i < m_regionLinks.Count; i++)
            {
                if(m_regionLinks[i] != null)
                {
                    if (m_regionLinks[i].Contains(destination)) { return m_regionLinks[i]; }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the spawn check and then the destination check without verbose output, so a report
        /// appears only when a manual fix is needed. Either check may move transforms, and both
        /// finish before the linker registers with its links.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_warpTimer = new GenericTimer();
            Verify(VerificationStyle.Spawns);
            Verify(VerificationStyle.Destinations);
            Propogate();
        }

        protected override void Start()
        {
            base.Start();
		}

    }

}
