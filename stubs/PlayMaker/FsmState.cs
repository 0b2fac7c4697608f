// Stand-in for PlayMaker's HutongGames.PlayMaker.FsmState (FSM host, see DESIGN.md).
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmState
    {
        public FsmState(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<FsmStateAction> Actions { get; } = new List<FsmStateAction>();

        // event name -> target state name
        public Dictionary<string, string> Transitions { get; } = new Dictionary<string, string>();
    }
}
