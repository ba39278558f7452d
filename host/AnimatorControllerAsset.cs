// The host's part of an animator controller asset: states, the trigger that enters each state, the state that follows
// when a state's clip ends, and the clip's animation events, which Unity sends to the animator's object by name.
using System.Collections.Generic;
using UnityEngine;

namespace Dragon.Host
{
    public class AnimatorControllerAsset : StateMachineBehaviour
    {
        private sealed class StateData
        {
            public string Name;
            public int Hash;
            public string EnterTrigger;
            public string Condition;
            public bool ConditionValue;
            public string Next;
            public readonly List<KeyValuePair<float, string>> Events = new List<KeyValuePair<float, string>>();
        }

        private readonly List<StateData> m_states = new List<StateData>();
        private const string m_eventMethod = "HandleAnimationEvent";
        private Animator m_animator;
        private int m_currentHash;
        private readonly HashSet<int> m_firedEvents = new HashSet<int>();

        public static AnimatorControllerAsset Create(Animator animator)
        {
            AnimatorControllerAsset controller = CreateInstance<AnimatorControllerAsset>();
            animator.AddBehaviour(controller);
            controller.m_animator = animator;
            return controller;
        }

        // Declares a state on the animator and in this controller. The first state declared is the entry state.
        // enterTrigger enters the state from any state; condition names a bool that must equal conditionValue too.
        public AnimatorControllerAsset State(string name, float length, string enterTrigger = null, string next = null, string condition = null, bool conditionValue = true)
        {
            m_animator.AddState(name, length);
            if (enterTrigger != null)
            {
                m_animator.AddParameter(enterTrigger, AnimatorControllerParameterType.Trigger);
            }
            m_states.Add(new StateData { Name = name, Hash = Animator.StringToHash(name), EnterTrigger = enterTrigger, Next = next, Condition = condition, ConditionValue = conditionValue });
            return this;
        }

        // An animation event at a normalized time of the state's clip.
        public AnimatorControllerAsset Event(string state, float normalizedTime, string id)
        {
            Find(Animator.StringToHash(state)).Events.Add(new KeyValuePair<float, string>(normalizedTime, id));
            return this;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            StateData current = Find(stateInfo.shortNameHash);
            if (current == null)
            {
                return;
            }
            if (current.Hash != m_currentHash)
            {
                m_currentHash = current.Hash;
                m_firedEvents.Clear();
            }

            float time = stateInfo.normalizedTime;
            for (int i = 0; i < current.Events.Count; i++)
            {
                if (!m_firedEvents.Contains(i) && time >= current.Events[i].Key)
                {
                    m_firedEvents.Add(i);
                    animator.gameObject.SendMessage(m_eventMethod, current.Events[i].Value, SendMessageOptions.DontRequireReceiver);
                    if (Find(animator.GetCurrentAnimatorStateInfo(layerIndex).shortNameHash) != current)
                    {
                        return;
                    }
                }
            }

            // A set trigger takes the transition into its state (consuming the trigger); otherwise a finished clip
            // goes on to its next state.
            foreach (StateData state in m_states)
            {
                if (state.EnterTrigger != null && animator.GetBool(state.EnterTrigger) && (state.Condition == null || animator.GetBool(state.Condition) == state.ConditionValue))
                {
                    animator.ResetTrigger(state.EnterTrigger);
                    animator.Play(state.Hash, layerIndex, 0f);
                    return;
                }
            }
            if (current.Next != null && time >= 1f)
            {
                animator.Play(Animator.StringToHash(current.Next), layerIndex, 0f);
            }
        }

        private StateData Find(int hash)
        {
            foreach (StateData state in m_states)
            {
                if (state.Hash == hash)
                {
                    return state;
                }
            }
            return null;
        }
    }
}
