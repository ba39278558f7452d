/*
 * Drives the player-controlled human's combat. Awake hooks heart unlocks, death and game pause,
 * and OnDestroy unhooks them. Update reads the attack button and, by attack type, starts an
 * attack, continues a combo inside the weapon's timing window, turns a held press into a charge,
 * accumulates charge, and releases it as a heavy or first combo attack. OnHit picks a rumble
 * profile from heavy attack, resistance and blocking before the base damage handling, and ignores
 * hits during an airstrike. On death, a coroutine heals the player at intervals during peace until
 * they are no longer knocked out.
 */
using System.Collections;
using Sellaren.Dragon;
using UnityEngine;

namespace Sellaren.Dragon
{
public class PlayerHumanCombatHandler : HumanCombatHandler
{
    #region Variables.

    protected PlayerCharacterStats m_playerStats;
    private DragonInputManager m_inputManager;
    private Player m_player;
    private float m_chargeTimer;
    private bool m_executingChargeAttack;

    #endregion

    #region Interface.

    protected override void Awake()
    {
        base.Awake();
        m_inputManager = DragonGlobalAccessor.DragonInputManager;
        m_player = GetComponent<Player>();
        // The cast requires the base stats to be PlayerCharacterStats; any other type throws
        // InvalidCastException.
        m_playerStats = (PlayerCharacterStats)m_stats;
        if (DragonGlobalAccessor.PlayerProgress != null)
        {
            DragonGlobalAccessor.PlayerProgress.OnUnlockedHearts += OnUnlockedHearts;
        }

        OnDeath += StartResurrection;
        // Pausing ends the current attack through OnGamePaused.
        DragonGlobalAccessor.DragonGame.OnGamePaused += OnGamePaused;
    }


    private void OnGamePaused(bool changingPauseMenu)
    {
        EndAttacking();
    }

    /// <summary>
    /// Unsubscribing mirrors Awake, so the global game and progress objects hold no handler
    /// delegates after destruction.
    /// </summary>
    private void OnDestroy()
    {
        if (DragonGlobalAccessor.PlayerProgress != null)
        {
            DragonGlobalAccessor.PlayerProgress.OnUnlockedHearts -= OnUnlockedHearts;
        }

        OnDeath -= StartResurrection;
        DragonGlobalAccessor.DragonGame.OnGamePaused -= OnGamePaused;
    }

    protected override void SetStartingHealth()
    {
        // Max hearts is the stat's starting count plus hearts unlocked in progress; health is then
        // filled to the new maximum.
        MaxHearts = m_stats.startingHearts + DragonGlobalAccessor.PlayerProgress.GetHumanExtraHearts();
        CurrentHealth = MaxHealth;
    }

    private void OnUnlockedHearts(int amount)
    {
        // Clamped from zero to the display limit; 5 hearts plus 2 with a limit of 6 gives 6.
        // Unlocking also refills health.
        MaxHearts = Mathf.Clamp(MaxHearts + amount, 0, PlayerHeartsDisplay.MAX_NUMBER_OF_HEARTS);
        CurrentHealth = MaxHealth;
    }

    private void Update()
    {
        // No attack input is handled while switching controller, opening a chest, with no weapon,
        // or when not player controlled.
        if (m_player.CurrentlySwitchingController || m_player.IsOpeningChest || m_currentWeapon == null || !m_player.IsPlayerControlled)
        {
            return;
        }

        if (m_inputManager.attackWasPressed)
        {
            // A fresh attack press cancels all other hold inputs before the attack branches run.
            m_inputManager.CancelAllHoldButtons();
        }

        if (!m_isAttacking)
        {
            if (m_inputManager.attackWasPressed)
            {
                m_chargeTimer = 0.0f;
                m_animatorController.Attack();
            }
            else if (m_inputManager.attackWasReleased)
            {
                m_animatorController.EndAttack();
            }
        }
        else if (m_attackType == AttackType.Into)
        {
            // In the Into type, a held button starts the charge attack; otherwise the charge is
            // cancelled and its timer reset.
            if (m_inputManager.attackPressed)
            {
                StartChargeAttack(false);
            }
            else
            {
                m_chargeTimer = 0.0f;
                m_animatorController.CancelChargeAttack(true);
            }
        }
        else if (m_attackType == AttackType.Combo)
        {
            if (m_inputManager.attackWasPressed)
            {
                UpdateComboAttack();
            }
            else if (m_inputManager.attackPressed)
            {
                // Holding during a combo accumulates time; once it exceeds
                // chargeAttackTriggerTime, e.g. 0.4 seconds, a charge starts. A new press in the
                // same frame takes the combo branch instead.
                m_chargeTimer += Time.deltaTime;
                if (m_chargeTimer > m_playerStats.chargeAttackTriggerTime)
                {
                    StartChargeAttack(false);
                }
            }
            else
            {
                m_chargeTimer = 0.0f;
                m_animatorController.CancelChargeAttack(false);
            }
        }
        else if (m_attackType == AttackType.Charged)
        {
            if (m_inputManager.attackPressed)
            {
                UpdateChargeAttack(false);
            }
            else if (m_inputManager.attackWasReleased)
            {
                m_chargeTimer = 0.0f;

                // m_executingChargeAttack stops a later release from firing again until
                // SetupChargeAttack clears it.
                if (!m_executingChargeAttack)
                {
                    ExecuteChargeAttack();
                }
            }
        }
    }

    protected override void ExecuteChargeAttack()
    {
        base.ExecuteChargeAttack();

        // A fully charged release does the heavy attack check; an early release falls back to the
        // first combo attack.
        if (m_chargeAttackState == ChargeState.Charged)
        {
            CheckForHeavyAttack();
        }
        else
        {
            ComboAttack(1);
        }

        m_executingChargeAttack = true;
    }

    private void UpdateChargeAttack(bool setAttackTrigger)
    {
        switch (m_chargeAttackState)
        {
            case ChargeState.None:
                // nothing
                break;
            case ChargeState.Charging:
                // Leaving the Charged attack type mid-charge resets the charge instead of
                // completing it.
                if (m_attackType != AttackType.Charged)
                {
                    m_chargeTimer = 0;
                    SetChargeAttackState(ChargeState.None);
                    return;
                }

                m_chargeTimer += Time.deltaTime;
                // Charging completes when the timer reaches the weapon's charge time times the
                // ChargeAttackTime modifier; 1.0 seconds with a 0.8 modifier completes after 0.8
                // seconds.
                if (m_chargeTimer >= m_currentWeapon.Stats.chargeTime * m_status.GetModifier(ItemBonusStat.ChargeAttackTime))
                {
                    SetChargeAttackState(ChargeState.Charged);
                }
                break;
            case ChargeState.Charged:
                // nothing
                break;
            default:
                break;
        }
    }

    protected override void SetupChargeAttack()
    {
        base.SetupChargeAttack();
        m_chargeTimer = 0.0f;
        m_executingChargeAttack = false;
    }

    private void UpdateComboAttack()
    {
        // Presses during a transition on layer 0 are ignored, so normalised time is read only from
        // a settled state.
        if (m_animatorController.IsInTransition(0))
        {
            return;
        }

        float currentTime = m_animatorController.GetCurrentStateNormalisedTime(0);

        Vector2 comboTimeRange = m_currentWeapon.Stats.GetComboTime(m_comboLevel);
        // The press advances the combo only inside the window for the current level. A window of
        // (0.3, 0.8) accepts a press at 0.5 and ignores one at 0.9.
        if (currentTime >= comboTimeRange.x && currentTime < comboTimeRange.y)
        {
            ComboAttack(m_comboLevel + 1);
        }
    }

    public override void ComboAttack(int level)
    {
        // Caps the combo at level 3; a request for level 4 is dropped without effect.
        if (level > 3)
        {
            return;
        }
        
        base.ComboAttack(level);
    }

    public override void SetEquipment(EquipmentType type, IEquippable equipment, bool isStartingEquipment)
    {
        base.SetEquipment(type, equipment, isStartingEquipment);
        switch (type)
        {
            case EquipmentType.Weapon:
                // The as cast yields null for non-Weapon equipment. That clears the current weapon
                // and skips the animator update, and Update then ignores input.
                m_currentWeapon = equipment as Weapon;

                if (m_currentWeapon != null)
                {
                    m_currentWeapon.SetPlayerOwned();

                    // The animator's weapon level follows the saved progress level for this weapon
                    // type.
                    PlayerAnimatorController playerAnimator = (PlayerAnimatorController)m_animatorController;
                    playerAnimator.SetWeaponLevel(DragonGlobalAccessor.PlayerProgress.GetWeaponLevel(m_currentWeapon.Stats.weaponType));
                }
                break;
            case EquipmentType.Armour:
                break;
        }
    }

    public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
    {
        // During an airstrike, the hit is dropped before rumble and base damage handling.
        if (m_status.IsAirstrike)
        {
            return;
        }
        
        // determine rumble
        if (damageInfo.isHeavyAttack)
        {
            if (IsBlocking)
            {
                // critical hit while blocking
                GlobalAccessor.InputManager.StartRumbleWithProfile("ScribblerShieldCriticalHit", ExplorationCharacterType.Human);
            }
            else
            {
                // critical hit
                GlobalAccessor.InputManager.StartRumbleWithProfile("PlayerCriticalHit", ExplorationCharacterType.Human);
            }
        }
        else
        {
            // Positive total resistance picks the PlayerHit rumble; zero or less picks the
            // blocking or no-damage rumble.
            float totalResistance = GetTotalResistance(sender, damageInfo);
            if (totalResistance > 0f)
            {
                GlobalAccessor.InputManager.StartRumbleWithProfile("PlayerHit", ExplorationCharacterType.Human);
            }
            else if (IsBlocking)
            {
                // getting hit while blocking
                GlobalAccessor.InputManager.StartRumbleWithProfile("ScribblerShieldHit", ExplorationCharacterType.Human);
            }
            else
            {
                // hit but no dmg
                GlobalAccessor.InputManager.StartRumbleWithProfile("PlayerHitNoDamage", ExplorationCharacterType.Human);
            }
        }

        base.OnHit(sender, damage, damageInfo);
    }

    protected override float GetPhysicalResistance(DamageInfo damageInfo)
    {
        if (m_currentArmour != null)
        {
            // Returns the armour's heavy or light modifier depending on the attack; with no armour
            // it returns 1.
            return damageInfo.isHeavyAttack ? m_currentArmour.heavyPhysicalDamageModifier : m_currentArmour.lightPhysicalDamageModifier;
        }

        return 1f;
    }

    public PlayerWeaponType GetWeaponType()
    {
        // Requires an equipped weapon, since m_currentWeapon is read without a null check.
        return m_currentWeapon.Stats.weaponType;
    }

    #endregion

    #region Revive.

    private void StartResurrection()
    {
        StartCoroutine(Resurrection());
    }

    private IEnumerator Resurrection()
    {
        // Loops once per frame while knocked out. Revive time grows only while combat is at Peace,
        // so fighting pauses the countdown without resetting it. Once it exceeds m_reviveTimer,
        // the player heals ReviveHealth and the countdown restarts.
        while (IsKnockedOut())
        {
            if (DragonGlobalAccessor.DragonGame.CurrentCombatState == CombatState.Peace)
            {
                m_currentReviveTime += Time.deltaTime;
                if (m_currentReviveTime > m_reviveTimer)
                {
                    m_player.Heal(DragonGlobalAccessor.DragonGame.ReviveHealth);
                    m_currentReviveTime = 0f;
                }
            }
            yield return null;
        }
    }

    #endregion
}
}
