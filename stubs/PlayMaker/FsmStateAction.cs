// Stand-in for PlayMaker's HutongGames.PlayMaker.FsmStateAction (FSM host, see DESIGN.md).
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }

        public FsmState State { get; internal set; }

        public GameObject Owner
        {
            get { return Fsm.GameObject; }
        }

        public bool Finished { get; internal set; }

        public virtual void Reset()
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnLateUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        public void Finish()
        {
            Finished = true;
        }
    }
}
