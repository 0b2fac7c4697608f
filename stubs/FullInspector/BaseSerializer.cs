// Stand-in for Full Inspector's FullInspector.BaseSerializer (see DESIGN.md).
using System;

namespace FullInspector
{
    public abstract class BaseSerializer
    {
        public abstract string Serialize(Type storageType, object value);

        public abstract object Deserialize(Type storageType, string content);
    }
}
