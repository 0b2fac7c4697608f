// Stand-in for PlayMaker's HutongGames.PlayMaker.ActionCategoryAttribute (FSM host, see DESIGN.md).
using System;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }
}
