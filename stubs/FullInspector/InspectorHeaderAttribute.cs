// Stand-in for Full Inspector's FullInspector.InspectorHeaderAttribute (see DESIGN.md).
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InspectorHeaderAttribute : Attribute
    {
        public InspectorHeaderAttribute(string header)
        {
            Header = header;
        }

        public string Header { get; }
    }
}
