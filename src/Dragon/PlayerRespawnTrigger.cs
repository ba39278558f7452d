/*
 * Starts a region transition when the active exploration player enters the trigger, and runs
 * configured actions at four moments: on entry, when the transition starts, at its midpoint and
 * when it finishes. Each transition handler removes itself after one call, so every entry drives
 * one pass through the sequence. An action set can disable objects, play sounds filtered by the
 * leading character, spawn pooled VFX in the world or on either player, and deal damage that stops
 * at a minimum health. Sound IDs are resolved from their event paths in OnValidate.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PlayerRespawnTrigger : BaseObject
    {
        [SerializeField]
        private TriggerTransitionEvent m_regionAnchor = null;
        [SerializeField]
        private bool m_standUpAtEnd = false;

        [Space(20f)]
        [SerializeField]
        private Actions m_onAnchorTriggered = null;
        [Space(20f)]
        [SerializeField]
        private Actions m_onTransitionStarted = null;
        [Space(20f)]
        [SerializeField]
        private Actions m_onTransitionMidPoint = null;
        [Space(20f)]
        [SerializeField]
        private Actions m_onTransitionFinished = null;

        #region OnTrigger
        public void OnTriggerEnter(Collider collider)
        {
            Player player = collider.gameObject.GetComponent<Player>();
            // Only the player whose character type matches the current exploration type sets this
            // off; the other character passing through is ignored.
            if (player != null && player.CharacterType == DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType)
            {
                if (m_regionAnchor != null)
                {
                    TriggerActions(m_onAnchorTriggered);

                    // Each handler is removed before being added, so repeated entries during one
                    // transition do not stack duplicate callbacks.
                    TransitionLibrary.OnTransitionStarted -= OnTransitionStarted;
                    TransitionLibrary.OnTransitionStarted += OnTransitionStarted;
                    TransitionLibrary.OnTransitionShouldFinish -= OnTransitionShouldFinish;
                    TransitionLibrary.OnTransitionShouldFinish += OnTransitionShouldFinish;
                    TransitionLibrary.OnTransitionFinished -= OnTransitionEnded;
                    TransitionLibrary.OnTransitionFinished += OnTransitionEnded;
                    // The handlers are attached before the anchor is triggered, so a transition
                    // that reports its start immediately is still caught.
                    m_regionAnchor.Trigger(null, gameObject);
                }
            }
        }

        private void OnTransitionStarted(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionStarted -= OnTransitionStarted;
            TriggerActions(m_onTransitionStarted);
        }

        private void OnTransitionShouldFinish(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionShouldFinish -= OnTransitionShouldFinish;
            // When m_standUpAtEnd is set, SitDown is called on both the current and the
            // non-current exploration players before the midpoint actions run.
            if (m_standUpAtEnd)
            {
                DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().SitDown();
                DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer().SitDown();
            }
            TriggerActions(m_onTransitionMidPoint);
        }

        private void OnTransitionEnded(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionFinished -= OnTransitionEnded;
            TriggerActions(m_onTransitionFinished);
        }
        #endregion //OnTrigger

        #region Actions
        private void TriggerActions(Actions actions)
        {
            // Each array is read without a null check; Unity gives serialized array fields an
            // empty array, so an unset list simply skips its loop.
            int length = actions.GameObjectsToDisable.Length;
            for (int i = 0; i < length; i++)
            {
                if (actions.GameObjectsToDisable[i] != null)
                {
                    actions.GameObjectsToDisable[i].SetActive(false);
                }
            }

            length = actions.SoundsToPlay.Length;
            ExplorationCharacterType explorationCharacterType = DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType;
            for (int i = 0; i < length; i++)
            {
                // Entries with no event path are skipped; the post uses the FabricID cached in
                // OnValidate rather than the path.
                if (string.IsNullOrEmpty(actions.SoundsToPlay[i].FabricPath) == false)
                {
                    CurrentCharacterType characterType = actions.SoundsToPlay[i].LeadCharacter;
                    // Either always plays; Human and Dragon play only when that character is the
                    // current exploration character.
                    if (characterType == CurrentCharacterType.Either || (characterType == CurrentCharacterType.Human && explorationCharacterType == ExplorationCharacterType.Human)
                        || (characterType == CurrentCharacterType.Dragon && explorationCharacterType == ExplorationCharacterType.Dragon))
                    {
                        Fabric.EventManager.Instance.PostEvent(actions.SoundsToPlay[i].FabricID, Fabric.EventAction.PlaySound, gameObject);
                    }
                }
            }

            length = actions.VFXToSpawnInWorld.Length;
            for (int i = 0; i < length; i++)
            {
                VFXToSpawnInWorld vfxToSpawn = actions.VFXToSpawnInWorld[i];
                if (vfxToSpawn.VFXPrefab != null && vfxToSpawn.SpawnTransform != null)
                {
                    SpawnVFX(vfxToSpawn.VFXPrefab, vfxToSpawn.SpawnTransform, vfxToSpawn.AttachToTransform);
                }
            }

            length = actions.VFXToSpawnOnCharacter.Length;
            Player leaderPlayer = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer();
            Player followerPlayer = DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer();
            for (int i = 0; i < length; i++)
            {
                VFXToSpawnOnCharacter VFXToSpawn = actions.VFXToSpawnOnCharacter[i];
                if (VFXToSpawn.VFXPrefab != null)
                {
                    // Both spawns one effect on each player; LeaderOnly and FollowerOnly spawn one
                    // on the named player.
                    if(VFXToSpawn.TargetPlayer == TargetPlayer.Both || VFXToSpawn.TargetPlayer == TargetPlayer.LeaderOnly)
                    {
                        SpawnVFX(VFXToSpawn.VFXPrefab, leaderPlayer.transform, VFXToSpawn.AttachToCharacter);
                    }
                    if(VFXToSpawn.TargetPlayer == TargetPlayer.Both || VFXToSpawn.TargetPlayer == TargetPlayer.FollowerOnly)
                    {
                        SpawnVFX(VFXToSpawn.VFXPrefab, followerPlayer.transform, VFXToSpawn.AttachToCharacter);
                    }
                }
            }

            // A DamageAmount of zero skips damage entirely; otherwise each targeted player is
            // passed to DamagePlayer.
            if(actions.DamageAmount != 0)
            {
                if(actions.TargetsToDamage == TargetPlayer.Both || actions.TargetsToDamage == TargetPlayer.LeaderOnly)
                {
                    DamagePlayer(leaderPlayer, actions.DamageAmount, actions.MinRemainingHealth, actions.DamageInfo);
                }
                if (actions.TargetsToDamage == TargetPlayer.Both || actions.TargetsToDamage == TargetPlayer.FollowerOnly)
                {
                    DamagePlayer(followerPlayer, actions.DamageAmount, actions.MinRemainingHealth, actions.DamageInfo);
                }
            }       
        }

        private void SpawnVFX(VFXObject prefab, Transform spawnTransform, bool attach)
        {
            // A null from the pool skips the effect. Otherwise the effect is placed at the
            // transform's position and, when attach is set, parented to that transform so it
            // follows it.
            VFXObject vfxObject = VFXPool.Instance.GetFromPool(prefab, true);
            if (vfxObject != null)
            {
                vfxObject.transform.position = spawnTransform.position;
                if (attach)
                {
                    vfxObject.transform.SetParent(spawnTransform);
                }
                vfxObject.Play();
            }
        }

        private void DamagePlayer(Player target, int amount, int minRemainingHealth, DamageInfo info)
        {
            if (target != null)
            {
                CombatHandler combatHandler = target.GetCombatHandler();
                if (combatHandler != null)
                {
                    int currentHealth = combatHandler.CurrentHealth;
                    // Damage is capped so health ends no lower than minRemainingHealth. With 10
                    // health, 8 damage and a minimum of 4, max(2, 4) = 4, so 6 damage is dealt.
                    // With 3 health the result is -1, so no hit is sent and health is never
                    // raised.
                    int amountToDamage = currentHealth - Mathf.Max(currentHealth - amount, minRemainingHealth);
                    if(amountToDamage > 0)
                    {
                        combatHandler.OnHit(transform, amountToDamage, info);
                    }
                }
            }
        }
        #endregion //Actions

        #region Editor
        /// <summary>
        /// Runs in the editor when values change and stores each sound's Fabric event ID, so
        /// playback needs no name lookup.
        /// </summary>
        private void OnValidate()
        {
            CacheFabricIDs(m_onAnchorTriggered);
            CacheFabricIDs(m_onTransitionStarted);
            CacheFabricIDs(m_onTransitionMidPoint);
            CacheFabricIDs(m_onTransitionFinished);
        }

        private void CacheFabricIDs(Actions actions)
        {
            if (actions != null)
            {
                int length = actions.SoundsToPlay.Length;
                for (int i = 0; i < length; i++)
                {
                    actions.SoundsToPlay[i].FabricID = Fabric.EventManager.GetIDFromEventName(actions.SoundsToPlay[i].FabricPath);
                }
            }
        }
        #endregion //Editor

        #region Internals
        private enum CurrentCharacterType
        {
            Human,
            Dragon,
            Either
        }

        private enum TargetPlayer
        {
            LeaderOnly,
            FollowerOnly,
            Both
        }

        [System.Serializable]
        private class SoundToPlay
        {
            public string FabricPath;
            [HideInInspector]
            public int FabricID = 0;

            public CurrentCharacterType LeadCharacter = CurrentCharacterType.Either;
        }

        [System.Serializable]
        private class VFXToSpawnInWorld
        {
            public VFXObject VFXPrefab;
            public Transform SpawnTransform;
            public bool AttachToTransform;
        }

        [System.Serializable]
        private class VFXToSpawnOnCharacter
        {
            public VFXObject VFXPrefab;
            public TargetPlayer TargetPlayer;
            public bool AttachToCharacter;
        }

        [System.Serializable]
        private class Actions
        {
            public GameObject[] GameObjectsToDisable;
            public SoundToPlay[] SoundsToPlay;
            public VFXToSpawnInWorld[] VFXToSpawnInWorld;
            public VFXToSpawnOnCharacter[] VFXToSpawnOnCharacter;
            public TargetPlayer TargetsToDamage;
            public int DamageAmount;
            /// <summary>
            /// By default, damage stops at 4 health and is dealt as Puzzle damage with no
            /// knockback.
            /// </summary>
            public int MinRemainingHealth = 4;
            public DamageInfo DamageInfo = new DamageInfo() { damageType = CombatHandler.DamageType.Puzzle, knockbackForce = 0f };
        }
        #endregion //Internals
    }
}
