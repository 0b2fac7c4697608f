// Stand-in for PlayMaker's HutongGames.PlayMaker.FsmEvent (FSM host, see DESIGN.md).
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        static readonly Dictionary<string, FsmEvent> s_events = new Dictionary<string, FsmEvent>();

        public FsmEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static FsmEvent Finished
        {
            get { return GetFsmEvent("FINISHED"); }
        }

        public static FsmEvent GetFsmEvent(string name)
        {
            FsmEvent e;
            if (!s_events.TryGetValue(name, out e))
            {
                e = s_events[name] = new FsmEvent(name);
            }
            return e;
        }
    }
}
