// Stand-in for PlayMaker's HutongGames.PlayMaker.Fsm (FSM host, see DESIGN.md).
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Unlike PlayMaker's Fsm, which takes its states from the PlayMaker editor, this one is built
    /// in code through AddState, AddTransition and AddGlobalTransition.
    /// </summary>
    public class Fsm
    {
        /// <summary>
        /// The loop limit is fixed at 1000; PlayMaker also defaults to 1000 but lets each FSM
        /// override it in its inspector.
        /// </summary>
        const int MaxLoops = 1000;

        FsmState m_next;
        bool m_busy;

        public Fsm(PlayMakerFSM owner)
        {
            Owner = owner;
        }

        public PlayMakerFSM Owner { get; }

        public GameObject GameObject
        {
            get { return Owner.gameObject; }
        }

        public string Name { get; set; } = "FSM";

        public List<FsmState> States { get; } = new List<FsmState>();

        // event name -> target state name, taken from any state
        public Dictionary<string, string> GlobalTransitions { get; } = new Dictionary<string, string>();

        public string StartState { get; set; }

        public FsmState ActiveState { get; private set; }

        public string ActiveStateName
        {
            get { return ActiveState == null ? "" : ActiveState.Name; }
        }

        // Adds a state running these actions; the first state added is the start state unless StartState is set.
        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            FsmState state = new FsmState(name);
            foreach (FsmStateAction action in actions)
            {
                action.Fsm = this;
                action.State = state;
                state.Actions.Add(action);
            }
            States.Add(state);
            if (StartState == null)
            {
                StartState = name;
            }
            return state;
        }

        public void AddTransition(string fromState, string eventName, string toState)
        {
            GetState(fromState).Transitions[eventName] = toState;
        }

        public void AddGlobalTransition(string eventName, string toState)
        {
            GlobalTransitions[eventName] = toState;
        }

        public FsmState GetState(string name)
        {
            return States.Find(s => s.Name == name);
        }

        public void Start()
        {
            if (States.Count > 0)
            {
                Goto(GetState(StartState));
            }
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
            {
                Event(fsmEvent.Name);
            }
        }

        public void Event(string eventName)
        {
            string target;
            if (ActiveState != null && (ActiveState.Transitions.TryGetValue(eventName, out target) || GlobalTransitions.TryGetValue(eventName, out target)))
            {
                Goto(GetState(target));
            }
        }

        public void Update()
        {
            FsmState state = ActiveState;
            if (state == null || m_busy)
            {
                return;
            }
            m_busy = true;
            try
            {
                bool ran = false;
                foreach (FsmStateAction action in state.Actions)
                {
                    if (!action.Finished)
                    {
                        ran = true;
                        action.OnUpdate();
                        if (m_next != null)
                        {
                            break;
                        }
                    }
                }
                if (ran && m_next == null)
                {
                    CheckFinished(state);
                }
            }
            finally
            {
                m_busy = false;
            }
            if (m_next != null)
            {
                Goto(m_next);
            }
        }

        public void LateUpdate()
        {
            if (ActiveState == null || m_busy)
            {
                return;
            }
            m_busy = true;
            try
            {
                foreach (FsmStateAction action in ActiveState.Actions)
                {
                    if (!action.Finished && m_next == null)
                    {
                        action.OnLateUpdate();
                    }
                }
            }
            finally
            {
                m_busy = false;
            }
            if (m_next != null)
            {
                Goto(m_next);
            }
        }

        // Switches state; an event raised while actions run is taken once they return, so transitions never nest.
        void Goto(FsmState state)
        {
            if (m_busy)
            {
                if (m_next == null)
                {
                    m_next = state;
                }
                return;
            }
            m_busy = true;
            try
            {
                m_next = state;
                for (int loops = 0; m_next != null; loops++)
                {
                    if (loops == MaxLoops)
                    {
                        Debug.LogError("PlayMaker FSM " + Name + ": loop count exceeded " + MaxLoops + " at state " + m_next.Name);
                        m_next = null;
                        break;
                    }
                    FsmState next = m_next;
                    if (ActiveState != null)
                    {
                        foreach (FsmStateAction action in ActiveState.Actions)
                        {
                            action.OnExit();
                        }
                    }
                    m_next = null;
                    ActiveState = next;
                    foreach (FsmStateAction action in next.Actions)
                    {
                        action.Finished = false;
                    }
                    foreach (FsmStateAction action in next.Actions)
                    {
                        action.OnEnter();
                        if (m_next != null)
                        {
                            break;
                        }
                    }
                    if (m_next == null)
                    {
                        CheckFinished(next);
                    }
                }
            }
            finally
            {
                m_busy = false;
            }
        }

        void CheckFinished(FsmState state)
        {
            if (state.Actions.TrueForAll(a => a.Finished))
            {
                Event("FINISHED");
            }
        }
    }
}
