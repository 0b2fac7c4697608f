// Stand-in for Unity's UnityEngine.Animator: no playback, keeps parameters and the current state in game time (headless engine, see DESIGN.md).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // The player's description of the controller. A state is entered when one of its `when` conditions holds:
        // a trigger or a true bool "Name", a false bool "!Name", an int "Name=2". After playing once (length s) it goes
        // on to `next` if set. The first state is the default one, entered on the first frame.
        [Serializable]
        public class State
        {
            public string name;
            public float length = 1f;
            public string next;
            public List<string> when = new List<string>();
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        public List<State> states = new List<State>();

        private readonly Dictionary<string, int> m_params = new Dictionary<string, int>();
        private State m_state;
        private float m_enteredAt;

        public State AddState(string name, params string[] when)
        {
            var state = new State { name = name };
            state.when.AddRange(when);
            states.Add(state);
            return state;
        }

        public void SetTrigger(string name)
        {
            State target = Find(s => s.when.Contains(name));
            // A trigger that the description does not mention plays a state of its own name once.
            Enter(target ?? new State { name = name, next = DefaultState });
        }

        // Triggers are used up at once here, so there is nothing left to reset.
        public void ResetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
            m_params[name] = value ? 1 : 0;
            EnterMatching();
        }

        public bool GetBool(string name)
        {
            return GetInteger(name) != 0;
        }

        public void SetInteger(string name, int value)
        {
            m_params[name] = value;
            EnterMatching();
        }

        public int GetInteger(string name)
        {
            m_params.TryGetValue(name, out int value);
            return value;
        }

        public void SetTime(double time)
        {
            m_enteredAt = Time.time - (float)time;
        }

        public void Play(string stateName)
        {
            Enter(Find(s => s.name == stateName) ?? new State { name = stateName });
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Update();
            return new AnimatorStateInfo(m_state.name, m_state.length, (Time.time - m_enteredAt) / m_state.length);
        }

        // Each frame (and when read): the default state first, then exit-time transitions that are due.
        private void Update()
        {
            if (m_state == null)
            {
                Play(DefaultState);
            }
            while (m_state.next != null && m_state.length > 0f && Time.time - m_enteredAt >= m_state.length)
            {
                float at = m_enteredAt + m_state.length;
                Play(m_state.next);
                m_enteredAt = at;
            }
        }

        private string DefaultState
        {
            get { return states.Count > 0 ? states[0].name : "Idle"; }
        }

        private void EnterMatching()
        {
            State target = Find(s => s != m_state && s.when.Exists(Holds));
            if (target != null)
            {
                Enter(target);
            }
        }

        private bool Holds(string condition)
        {
            int eq = condition.IndexOf('=');
            if (eq > 0)
            {
                return m_params.TryGetValue(condition.Substring(0, eq), out int v) && v.ToString() == condition.Substring(eq + 1);
            }
            if (condition.StartsWith("!"))
            {
                return m_params.TryGetValue(condition.Substring(1), out int b) && b == 0;
            }
            return m_params.TryGetValue(condition, out int t) && t != 0;
        }

        private State Find(Predicate<State> match)
        {
            return states.Find(match);
        }

        private void Enter(State state)
        {
            m_state = state;
            m_enteredAt = Time.time;
            var info = new AnimatorStateInfo(state.name, state.length, 0f);
            foreach (StateMachineBehaviour b in state.behaviours)
            {
                b.OnStateEnter(this, info, 0);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_name;

        public readonly float length;
        public readonly float normalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            m_name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public int fullPathHash
        {
            get { return ("Base Layer." + m_name).GetHashCode(); }
        }

        public bool IsName(string name)
        {
            return name == m_name || name == "Base Layer." + m_name;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
