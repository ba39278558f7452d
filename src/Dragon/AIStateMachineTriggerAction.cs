/*
 * Maps each AIBodyAction value to one call on the given AIStateMachineBody, or for boss room
 * triggers on the BossRoomInteractions singleton. An action arrives inside a serializable
 * AIBodyActionContainer that also carries a Weight, and the static dispatcher reads only the
 * action. Actions that fit only some body types compare the exact runtime type and log an error
 * naming the body when it does not match, so the call is skipped rather than thrown. The special
 * VFX actions are the exception: they cast straight to AIStateMachineBodyEnemy. No state is kept
 * between calls, so pairing Start and End actions is up to the caller and the body.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Used only through its static members; it declares no instance fields or instance methods of
    /// its own.
    /// </summary>
    public class AIStateMachineTriggerAction : BaseObject
    {
        /// <summary>
        /// Unity serializes enum fields by their underlying integer, and these members take
        /// implicit values from their position (SetIdleState is 0, SetPatrolState 1 and so on).
        /// Inserting or reordering a member therefore shifts the meaning of every stored value
        /// after it, while appending at the end leaves saved data as it was.
        /// </summary>
        public enum AIBodyAction
        {
            SetIdleState,
            SetPatrolState,
            SetCombatState,
            /// <summary>
            /// Dispatches to the same Combat call as SetCombatState, with true passed instead of
            /// false.
            /// </summary>
            SetCombatBrodcastState,
            SetFleeState,
            SetFollowState,
            SetPuzzleState,
            ResetPuzzleState,
            /// <summary>
            /// Switches the body into its dialog state through Dialog(). The SetCinematic emote
            /// members that follow play a single emote through TriggerEmote instead.
            /// </summary>
            SetCinematicState,
            SetCinematicAngry,
            SetCinematicGoodBye,
            SetCinematicHappy,
            SetCinematicListening,
            SetCinematicPuzzled,
            SetCinematicSad,
            SetCinematicShocked,
            SetCinematicTalk,
            SetCinematicThinking,
            SetCinematicGreeting,
            /// <summary>
            /// Calls TriggerEmoteFinished and passes no emote value.
            /// </summary>
            EndCinematicEmote,
            SetCinematic2,
            SetCinematic3,
            SetCinematic4,
            SetCinematic5,
            SetRegionTraversalState,
            SetSwitchingPlayerState,
            SetKnockedOutState,
            SetAirstrikeState,
            EndAirstrikeState,
            Revive,
            /// <summary>
            /// The StartDodge and Dodge members turn their direction into an index: Forward 0,
            /// Backward 1, Left 2, Right 3.
            /// </summary>
            StartDodgeForward,
            StartDodgeBackward,
            StartDodgeLeft,
            StartDodgeRight,
            DodgeForward,
            DodgeBackward,
            DodgeLeft,
            DodgeRight,
            EndDodge,
            StartBlock,
            EndBlock,
            /// <summary>
            /// The trailing digit is passed unchanged as the combo index, so ComboAttack0 sends 0
            /// and ComboAttack3 sends 3.
            /// </summary>
            ComboAttack0,
            ComboAttack1,
            ComboAttack2,
            ComboAttack3,
            StartCharge,
            Charged,
            /// <summary>
            /// Its start step, StartRushAttack, is declared much later after DoNothing, so the two
            /// integer values are not adjacent.
            /// </summary>
            RushAttack,            
            EndRushAttack,
            EndAttack,
            ChangeTargetToLastAttackedBy,
            ChangeTargetToClosestEnemy,
            ChangeTargetToEvenOutTargeting,
            MoveToTarget,
            StandStillStart,
            StandStillEnd,
            AimAtEnemyStart,
            AimAtEnemyEnd,
            /// <summary>
            /// The trap members are accepted only by certain body subclasses, and the switch
            /// decides which, case by case.
            /// </summary>
            StartSpawnTrap,
            SpawnTrap,
            ThrowTrap,
            ThrowTrapWithHoming,
            SpawnBossTrap,
            ThrowBossTrap,
            ThrowBossTrapWithHoming, 
            SetVisable,
            SetInvisable,
            /// <summary>
            /// The exhaust members step exhaustion by a fixed 1.0 or reset it. The combat level
            /// members move the current combat pattern up or down by one.
            /// </summary>
            IncreaseExhaustLevel,
            DecreaseExhaustLevel,
            ResetExhaustLevel,
            IncreaseCombatLevel,
            DecreaseCombatLevel,
            /// <summary>
            /// Trigger1 through Trigger10 pass a zero-based index to BossRoomInteractions, so
            /// Trigger1 sends 0 and Trigger10 sends 9. Trigger7 to Trigger10 are declared further
            /// down but follow the same mapping.
            /// </summary>
            BossRoomInteractionTrigger1,
            BossRoomInteractionTrigger2,
            BossRoomInteractionTrigger3,
            BossRoomInteractionTrigger4,
            BossRoomInteractionTrigger5,
            BossRoomInteractionTrigger6,
            /// <summary>
            /// The vial number is turned into a zero-based index, so Vial1 is 0 and Vial3 is 2.
            /// </summary>
            SetVialUnDamageable1,
            SetVialUnDamageable2,
            SetVialUnDamageable3,
            SetVialDamageable1,
            SetVialDamageable2,
            SetVialDamageable3,
            /// <summary>
            /// Has no case in the switch and falls to default, so choosing it runs nothing and logs
            /// nothing.
            /// </summary>
            DoNothing,
            StartRushAttack,
            EndSpawnTrap,
            EnableSpecialVFX1,
            EnableSpecialVFX2,
            EnableSpecialVFX3,            
            DisableSpecialVFX1,
            DisableSpecialVFX2,
            DisableSpecialVFX3,
			DestroyVial1,
            DestroyVial2,
            DestroyVial3,
            /// <summary>
            /// The digit is passed as the literal pattern number, 0 through 5. The relative
            /// Increase and Decrease members above can reach values outside that range.
            /// </summary>
            SetCombatPattern0,
            SetCombatPattern1,
            SetCombatPattern2,
            SetCombatPattern3,
            SetCombatPattern4,
            SetCombatPattern5,
			/// <summary>
			/// The swap members are dispatched by type like the trap actions: the plain swaps
			/// accept four body types, and the boss swaps accept only the boss trapper.
			/// </summary>
			SwapNextTrap,
			SwapRandomTrap,
			SwapNextBossTrap,
			SwapRandomBossTrap,
            BossRoomInteractionTrigger7,
            BossRoomInteractionTrigger8,
            BossRoomInteractionTrigger9,
            BossRoomInteractionTrigger10,
            /// <summary>
            /// Accepted only by AIstateMachineBodyTrapper, where it calls SpawnPatchTrap.
            /// </summary>
            TrapPatch, 
            FreezeCharacter,
            UnFreezeCharacter
        }
        /// <summary>
        /// Marked Serializable so Unity can store it in inspector fields and lists.
        /// TriggerAIBodyAction receives it by value, so nothing done there changes the caller's
        /// copy.
        /// </summary>
        [System.Serializable]
        public struct AIBodyActionContainer
        {
            public AIBodyAction action;
            /// <summary>
            /// Not read by TriggerAIBodyAction, so changing it does not affect which branch runs.
            /// </summary>
            public int Weight;
        }
        /// <summary>
        /// Runs one action against body through a single switch and returns nothing. There is no
        /// success flag, so a rejected action shows up only in the Debug.LogError output. Most
        /// cases dereference body, so body must not be null there; the boss room trigger cases use
        /// only BossRoomInteractions.Instance and never touch body.
        /// </summary>
        public static void TriggerAIBodyAction(AIStateMachineBody body, AIBodyActionContainer action)
        {
            // Branches on the enum alone. Weight plays no part in choosing the case.
            switch (action.action)
            {
                case AIBodyAction.SetIdleState:
                    body.Idle();
                    break;
       
                case AIBodyAction.SetPatrolState:
                    body.Patrol();
                    break;

                case AIBodyAction.SetCombatState:
                    body.Combat(false);
                    break;

                // Identical to SetCombatState except that Combat receives true here and false
                // there.
                case AIBodyAction.SetCombatBrodcastState:
                    body.Combat(true);
                    break;

                case AIBodyAction.SetFleeState:
                    body.Flee();
                    break;

                case AIBodyAction.SetFollowState:
                    // GetType() compares the exact runtime type, so a class derived from
                    // AIStateMachineBodyCompanion fails this test and goes to the error branch. A
                    // null body throws NullReferenceException at GetType() before anything can be
                    // logged.
                    if (body.GetType() == typeof(AIStateMachineBodyCompanion))
                    {
                        ((AIStateMachineBodyCompanion)body).Follow(false);
                    }
                    else
                    {
                        // Debug.LogError only writes to the Unity console. Execution continues to
                        // the break and the body is left unchanged.
                        Debug.LogError("Only Companion AI can follow " + body.name);
                    }
                    break;
                case AIBodyAction.SetPuzzleState:
                    // Sets the companion's puzzle trigger by passing true, using the same
                    // exact-type companion check as Follow.
                    if (body.GetType() == typeof(AIStateMachineBodyCompanion))
                    {
                        ((AIStateMachineBodyCompanion)body).SetPuzzleTrigger(true);
                    }
                    else
                    {
                        Debug.LogError("Only Companion AI can puzzle " + body.name);
                    }
                    break;
                // Mirrors SetPuzzleState with the same companion check, but clears the trigger by
                // passing false.
                case AIBodyAction.ResetPuzzleState:
                    if (body.GetType() == typeof(AIStateMachineBodyCompanion))
                    {
                        ((AIStateMachineBodyCompanion)body).SetPuzzleTrigger(false);
                    }
                    else
                    {
                        Debug.LogError("Only Companion AI can puzzle " + body.name);
                    }
                    break;
                // Enters the dialog state. The individual emote cases below do not call Dialog()
                // first, so ordering the two is up to the caller.
                case AIBodyAction.SetCinematicState:
                    body.Dialog();
                    break;

                case AIBodyAction.SetCinematicAngry:
                    // Each emote case passes its own DialogEmotes value and null for both
                    // remaining arguments.
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Angry, null, null);
                    break;
                case AIBodyAction.SetCinematicGoodBye:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.GoodBye, null, null);
                    break;

                case AIBodyAction.SetCinematicHappy:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Happy, null, null);
                    break;

                case AIBodyAction.SetCinematicListening:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Listening, null, null);
                    break;

                case AIBodyAction.SetCinematicPuzzled:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Puzzled, null, null);
                    break;

                case AIBodyAction.SetCinematicSad:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Sad, null, null);
                    break;

                case AIBodyAction.SetCinematicShocked:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Shocked, null, null);
                    break;

                case AIBodyAction.SetCinematicTalk:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Talk, null, null);
                    break;

                case AIBodyAction.SetCinematicThinking:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Thinking, null, null);
                    break;

                case AIBodyAction.SetCinematicGreeting:
                    body.TriggerEmote(AIStateMachineBody.DialogEmotes.Greeting, null, null);
                    break;

                // Ends the current emote through TriggerEmoteFinished and needs no emote value.
                case AIBodyAction.EndCinematicEmote:
                    body.TriggerEmoteFinished();
                    break;

                case AIBodyAction.SetCinematic2:
                    break;

                case AIBodyAction.SetCinematic3:
                    break;

                case AIBodyAction.SetCinematic4:
                    break;

                case AIBodyAction.SetCinematic5:
                    break;

                // Only an exact AIStateMachineBodyCompanion is accepted; any other type, derived
                // ones included, logs and does nothing.
                case AIBodyAction.SetRegionTraversalState:
                    if (body.GetType() == typeof(AIStateMachineBodyCompanion))
                    {
                        ((AIStateMachineBodyCompanion)body).RegionTraversal();
                    }
                    else
                    {
                        Debug.LogError("Only Companion AI can RegionTraversal " + body.name);
                    }
                    break;
                case AIBodyAction.SetSwitchingPlayerState:
                    // Accepts no body type at all: this case always logs an error and leaves the
                    // body unchanged.
                    Debug.LogError("SetSwitchingPlayerState Only done by Morgan! " + body.name);
                    break;

                // Calls Knockout with no extra condition; Revive further down is a separate
                // action.
                case AIBodyAction.SetKnockedOutState:
                    body.Knockout();
                    break;
                // Airstrike and EndAirstrike are independent actions, and this switch does not
                // check that an end follows a start.
                case AIBodyAction.SetAirstrikeState:
                    body.Airstrike();
                    break;

                case AIBodyAction.EndAirstrikeState:
                    body.EndAirstrike();
                    break;

                case AIBodyAction.Revive:
                    body.Revive();
                    break;

                // Direction indexes for StartDodge: 0 forward, 1 backward, 2 left, 3 right.
                // StartDodgeLeft therefore calls StartDodge(2).
                case AIBodyAction.StartDodgeForward:
                    body.StartDodge(0);
                    break;

                case AIBodyAction.StartDodgeBackward:
                    body.StartDodge(1);
                    break;

                case AIBodyAction.StartDodgeLeft:
                    body.StartDodge(2);
                    break;

                case AIBodyAction.StartDodgeRight:
                    body.StartDodge(3);
                    break;

                // Dodge takes the same direction indexes as StartDodge above, 0 forward through 3
                // right.
                case AIBodyAction.DodgeForward:

                    body.Dodge(0);
                    break;

                case AIBodyAction.DodgeBackward:

                    body.Dodge(1);
                    break;

                case AIBodyAction.DodgeLeft:

                    body.Dodge(2);
                    break;

                case AIBodyAction.DodgeRight:

                    body.Dodge(3);
                    break;
                // Ends the dodge without a direction, so one EndDodge serves all four directions.
                case AIBodyAction.EndDodge:

                    body.EndDodge();
                    break;

                // StartBlock and EndBlock are separate actions, and nothing here tracks whether
                // blocking is active.
                case AIBodyAction.StartBlock:
                    body.StartBlocking();
                    break;

                case AIBodyAction.EndBlock:
                    body.EndBlocking();
                    break;

                // Passes the combo index 0 to 3 straight through from the enum member's digit.
                case AIBodyAction.ComboAttack0:
                    body.ComboAttack(0);
                    break;

                case AIBodyAction.ComboAttack1:
                    body.ComboAttack(1);
                    break;

                case AIBodyAction.ComboAttack2:
                    body.ComboAttack(2);
                    break;

                case AIBodyAction.ComboAttack3:
                    body.ComboAttack(3);
                    break;

                // StartCharge maps to ChargeAttack and Charged maps to AttackCharged, so the enum
                // names differ from the body method names when tracing calls.
                case AIBodyAction.StartCharge:
                    body.ChargeAttack();
                    break;

                case AIBodyAction.Charged:
                    body.AttackCharged();
                    break;

                // The rush attack uses three body calls, StartRushAttack, RushAttack and
                // EndRushAttack, each sent by its own action.
                case AIBodyAction.StartRushAttack:
                    body.StartRushAttack();
                    break;

                case AIBodyAction.RushAttack:
                    body.RushAttack();
                    break;

                case AIBodyAction.EndRushAttack:
                    body.EndRushAttack();
                    break;

                // Calls the body's general EndAttack, separate from the rush-specific end above.
                case AIBodyAction.EndAttack:
                    body.EndAttack();
                    break;

                // Three targeting actions map to differently named body methods: LastAttackedBy
                // goes to ChangeTargetToLastAttackedFrom, ClosestEnemy to ChangeTargetToClosest,
                // and EvenOutTargeting to ChangeTargetToLeastTargeted.
                case AIBodyAction.ChangeTargetToLastAttackedBy:
                    body.ChangeTargetToLastAttackedFrom();
                    break;

                case AIBodyAction.ChangeTargetToClosestEnemy:
                    body.ChangeTargetToClosest();
                    break;

                case AIBodyAction.ChangeTargetToEvenOutTargeting:
                    body.ChangeTargetToLeastTargeted();
                    break;

                // Calls CombatMoveToTarget with no argument, so the body moves toward whatever
                // target it currently holds.
                case AIBodyAction.MoveToTarget:
                    body.CombatMoveToTarget();
                    break;

                // StandStill and AimAtEnemy are each a start and end pair of actions; the
                // dispatcher keeps no flag to match them up.
                case AIBodyAction.StandStillStart:
                    body.StartStandStill();
                    break;

                case AIBodyAction.StandStillEnd:
                    body.EndStandStill();
                    break;

                case AIBodyAction.AimAtEnemyStart:
                    body.AimAtEnemy();
                    break;

                case AIBodyAction.AimAtEnemyEnd:
                    body.EndAimAtEnemy();
                    break;

                case AIBodyAction.StartSpawnTrap:
                    // Four body types are accepted, tested in a fixed order with exact type
                    // matches; each branch casts and calls the same-named method on that type. Any
                    // other type, including subclasses of these four, logs the error.
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).StartSpawnTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).StartSpawnTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).StartSpawnTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).StartSpawnTrap();
                    }
                    else
                    {
                        Debug.LogError("Only Trapper AI can SpawnTraps " + body.name);
                    }
                    break;

                // SpawnTrap, ThrowTrap and ThrowTrapWithHoming use the same four-type chain and
                // differ only in the two flags: (false, false), (true, false) and (true, true). No
                // action sends the second flag true with the first false.
                case AIBodyAction.SpawnTrap:
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).SpawnTrap(false, false);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).SpawnTrap(false, false);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SpawnTrap(false, false);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SpawnTrap(false, false);
                    }
                    else
                    {
                        Debug.LogError("Only Trapper AI can SpawnTraps " + body.name);
                    }
                    break;

                // Same chain as SpawnTrap with the first flag set to true.
                case AIBodyAction.ThrowTrap:
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).SpawnTrap(true, false);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).SpawnTrap(true, false);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SpawnTrap(true, false);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SpawnTrap(true, false);
                    }
                    else
                    {
                        Debug.LogError("Only Trapper AI can SpawnTraps " + body.name);
                    }
                    break;

                // Same chain with both flags true, the only trap action that sets the second flag.
                case AIBodyAction.ThrowTrapWithHoming:
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).SpawnTrap(true, true);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).SpawnTrap(true, true);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SpawnTrap(true, true);
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SpawnTrap(true, true);
                    }
                    else
                    {
                        Debug.LogError("Only Trapper AI can SpawnTraps " + body.name);
                    }
                    break;

                // Boss traps are accepted only by an exact AIStateMachineBodyBossTrapper. The
                // flags follow the regular trap pattern: Throw (true, false), ThrowWithHoming
                // (true, true), Spawn (false, false).
                case AIBodyAction.ThrowBossTrap:
                    if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SpawnBossTrap(true, false);
                    }
                    else
                    {
                        Debug.LogError("Only Boss Trapper AI can SpawnbossTraps " + body.name);
                    }
                    break;

                case AIBodyAction.ThrowBossTrapWithHoming:
                    if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SpawnBossTrap(true, true);
                    }
                    else
                    {
                        Debug.LogError("Only Boss Trapper AI can SpawnbossTraps " + body.name);
                    }
                    break;

                // Sends (false, false), the same flags as the regular SpawnTrap action.
                case AIBodyAction.SpawnBossTrap:
                    if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SpawnBossTrap(false, false);
                    }
                    else
                    {
                        Debug.LogError("Only Boss Trapper AI can SpawnbossTraps " + body.name);
                    }
                    break;

                // Accepts three types. Unlike StartSpawnTrap, this chain has no
                // AIStateMachineBodyEnemyDragon branch, so that type reaches the error log here.
                case AIBodyAction.EndSpawnTrap:
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).EndSpawnTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).EndSpawnTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).EndSpawnTrap();
                    }
                    else
                    {
                        Debug.LogError("Only AIstateMachineBodyTrapper, AIStateMachineBodyBossTrapper, AIStateMachineBodyBossDragon AI can SpawnbossTraps " + body.name);
                    }
                    break;

                // Visibility is set directly with no arguments, and the two actions are opposites.
                case AIBodyAction.SetVisable:
                    body.SetVisable();
                    break;

                case AIBodyAction.SetInvisable:
                    body.SetInvisable();
                    break;

                // Steps exhaustion by exactly 1.0 per action, so two IncreaseExhaustLevel actions
                // add 2.0 in total.
                case AIBodyAction.IncreaseExhaustLevel:
                    body.IncreaseExhaustion(1.0f);
                    break;

                case AIBodyAction.DecreaseExhaustLevel:
                    body.DecreaseExhaustion(1.0f);
                    break;
                // Resets through a dedicated body method instead of stepping by 1.0.
                case AIBodyAction.ResetExhaustLevel:
                    body.ResetExhaustLevel();
                    break;
                // Reads the current pattern and writes it back plus one, with no bound applied
                // here. From pattern 5 this passes 6, which is higher than the largest
                // SetCombatPatternN member.
                case AIBodyAction.IncreaseCombatLevel:
                    body.SetCombatPattern(body.GetCombatPattern() + 1);
                    break;

                // From pattern 0 this passes -1; this method applies no lower bound.
                case AIBodyAction.DecreaseCombatLevel:
                    body.SetCombatPattern(body.GetCombatPattern() - 1);
                    break;

                // Goes through the BossRoomInteractions singleton and never reads body, so a null
                // body is not dereferenced in these cases. Trigger1 sends index 0.
                case AIBodyAction.BossRoomInteractionTrigger1:
                    BossRoomInteractions.Instance.TriggerInteraction(0);
                    break;

                case AIBodyAction.BossRoomInteractionTrigger2:
                    BossRoomInteractions.Instance.TriggerInteraction(1);
                    break;

                case AIBodyAction.BossRoomInteractionTrigger3:
                    BossRoomInteractions.Instance.TriggerInteraction(2);
                    break;

                case AIBodyAction.BossRoomInteractionTrigger4:
                    BossRoomInteractions.Instance.TriggerInteraction(3);
                    break;

                case AIBodyAction.BossRoomInteractionTrigger5:
                    BossRoomInteractions.Instance.TriggerInteraction(4);
                    break;

                case AIBodyAction.BossRoomInteractionTrigger6:
                    BossRoomInteractions.Instance.TriggerInteraction(5);
                    break;
                // Continues the zero-based mapping even though these members are declared later in
                // the enum: Trigger7 sends 6 and Trigger10 sends 9.
                case AIBodyAction.BossRoomInteractionTrigger7:
                    BossRoomInteractions.Instance.TriggerInteraction(6);
                    break;

                case AIBodyAction.BossRoomInteractionTrigger8:
                    BossRoomInteractions.Instance.TriggerInteraction(7);
                    break;
                case AIBodyAction.BossRoomInteractionTrigger9:
                    BossRoomInteractions.Instance.TriggerInteraction(8);
                    break;
                case AIBodyAction.BossRoomInteractionTrigger10:
                    BossRoomInteractions.Instance.TriggerInteraction(9);
                    break;

                // Vial protection is accepted only by an exact AIStateMachineBodyEnemyDragon.
                // Vial1 to Vial3 send index 0 to 2.
                case AIBodyAction.SetVialUnDamageable1:
                    if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SetVialInvulnerable(0);
                    }
                    else
                    {
                        Debug.LogError("Only Dragon AI can SetVial " + body.name);
                    }
                    break;

                case AIBodyAction.SetVialUnDamageable2:
                    if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SetVialInvulnerable(1);
                    }
                    else
                    {
                        Debug.LogError("Only Dragon AI can SetVial " + body.name);
                    }
                    break;

                case AIBodyAction.SetVialUnDamageable3:
                    if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SetVialInvulnerable(2);
                    }
                    else
                    {
                        Debug.LogError("Only Dragon AI can SetVial " + body.name);
                    }
                    break;

                // The reverse of the UnDamageable cases, calling SetVialVulnerable with the same 0
                // to 2 indexes and the same type check.
                case AIBodyAction.SetVialDamageable1:
                    if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SetVialVulnerable(0);
                    }
                    else
                    {
                        Debug.LogError("Only Dragon AI can SetVial " + body.name);
                    }
                    break;

                case AIBodyAction.SetVialDamageable2:
                    if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SetVialVulnerable(1);
                    }
                    else
                    {
                        Debug.LogError("Only Dragon AI can SetVial " + body.name);
                    }
                    break;

                case AIBodyAction.SetVialDamageable3:
                    if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SetVialVulnerable(2);
                    }
                    else
                    {
                        Debug.LogError("Only Dragon AI can SetVial " + body.name);
                    }
                    break;

                // Requires body to be an AIStateMachineBodyEnemy or derived from it; any other
                // type makes the cast throw InvalidCastException instead of logging. Enable passes
                // true, and VFX1 to VFX3 send index 0 to 2.
                case AIBodyAction.EnableSpecialVFX1:
                    ((AIStateMachineBodyEnemy)body).EnableSpecialVFX(true,0);
                    break;
                case AIBodyAction.EnableSpecialVFX2:
                    ((AIStateMachineBodyEnemy)body).EnableSpecialVFX(true, 1);
                    break;
                case AIBodyAction.EnableSpecialVFX3:
                    ((AIStateMachineBodyEnemy)body).EnableSpecialVFX(true, 2);
                    break;
                // Same cast and index mapping as the enable cases, with false passed as the first
                // argument.
                case AIBodyAction.DisableSpecialVFX1:
                    ((AIStateMachineBodyEnemy)body).EnableSpecialVFX(false,0);
                    break;
                case AIBodyAction.DisableSpecialVFX2:
                    ((AIStateMachineBodyEnemy)body).EnableSpecialVFX(false, 1);
                    break;
                case AIBodyAction.DisableSpecialVFX3:
                    ((AIStateMachineBodyEnemy)body).EnableSpecialVFX(false, 2);
                    break;
				// Accepted only by an exact AIStateMachineBodyBossDragon, a different type from
				// the one the SetVial cases accept. DestroyVial1 to DestroyVial3 send index 0 to
				// 2.
				case AIBodyAction.DestroyVial1:
                    if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).destroyVial(0);
                    }
                    else
                    {
                        Debug.LogError("Only AIStateMachineBodyBossDragon AI can puzzle " + body.name);
                    }
                    break;
                case AIBodyAction.DestroyVial2:
                    if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).destroyVial(1);
                    }
                    else
                    {
                        Debug.LogError("Only AIStateMachineBodyBossDragon AI can puzzle " + body.name);
                    }
                    break;
                case AIBodyAction.DestroyVial3:
                    if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).destroyVial(2);
                    }
                    else
                    {
                        Debug.LogError("Only AIStateMachineBodyBossDragon AI can puzzle " + body.name);
                    }
                    break;
                // Sets an absolute pattern, unlike the relative Increase and Decrease actions
                // above.
                case AIBodyAction.SetCombatPattern0:
                    body.SetCombatPattern(0);
                    break;

                case AIBodyAction.SetCombatPattern1:
                    body.SetCombatPattern(1);
                    break;

                case AIBodyAction.SetCombatPattern2:
                    body.SetCombatPattern(2);
                    break;

                case AIBodyAction.SetCombatPattern3:
                    body.SetCombatPattern(3);
                    break;

                case AIBodyAction.SetCombatPattern4:
                    body.SetCombatPattern(4);
                    break;

                case AIBodyAction.SetCombatPattern5:
                    body.SetCombatPattern(5);
                    break;

                // Uses the same four-type exact-match chain as StartSpawnTrap, calling
                // SwapNextTrap on whichever type matches.
                case AIBodyAction.SwapNextTrap:
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).SwapNextTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).SwapNextTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SwapNextTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SwapNextTrap();
                    }
                    else
                    {
                        Debug.LogError("Only Trapper AI can SpawnTraps " + body.name);
                    }
                    break;
				
				// Same four-type chain, calling SwapRandomTrap.
				case AIBodyAction.SwapRandomTrap:
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).SwapRandomTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossDragon))
                    {
                        ((AIStateMachineBodyBossDragon)body).SwapRandomTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SwapRandomTrap();
                    }
                    else if (body.GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    {
                        ((AIStateMachineBodyEnemyDragon)body).SwapRandomTrap();
                    }
                    else
                    {
                        Debug.LogError("Only Trapper AI can SpawnTraps " + body.name);
                    }
                    break;
				
				// Boss trap swapping is accepted only by an exact AIStateMachineBodyBossTrapper.
				case AIBodyAction.SwapNextBossTrap:
                    if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SwapNextBossTrap();
                    }
                    else
                    {
                        Debug.LogError("Only Boss Trapper AI can SpawnbossTraps " + body.name);
                    }
                    break;

                case AIBodyAction.SwapRandomBossTrap:
                    if (body.GetType() == typeof(AIStateMachineBodyBossTrapper))
                    {
                        ((AIStateMachineBodyBossTrapper)body).SwapRandomBossTrap();
                    }
                    else
                    {
                        Debug.LogError("Only Boss Trapper AI can SpawnbossTraps " + body.name);
                    }
                    break;
				
				
				// Only an exact AIstateMachineBodyTrapper is accepted; the boss and dragon trap
				// types log the error.
				case AIBodyAction.TrapPatch:
                    if (body.GetType() == typeof(AIstateMachineBodyTrapper))
                    {
                        ((AIstateMachineBodyTrapper)body).SpawnPatchTrap();
                    }
                    else
                    {
                        Debug.LogError("Only Trapper AI can trap Patch " + body.name);
                    }
                    break;

                // Freeze and unfreeze share one body method and differ only in the flag passed.
                case AIBodyAction.FreezeCharacter:
                    body.FreezeCharacter(true);
                    break;

                case AIBodyAction.UnFreezeCharacter:
                    body.FreezeCharacter(false);
                    break;
                    

                // DoNothing, and any integer cast to AIBodyAction that matches no declared member,
                // end here with no effect and no log.
                default:
                    break;
            }
        }
    }
}
