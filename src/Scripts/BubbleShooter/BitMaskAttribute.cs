/*
 * Field attribute that records a Type in propType for whatever inspects the field.
 */
using System;

namespace QuameVio.BubbleShooter
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BitMaskAttribute : Attribute
    {
        public Type propType;

        public BitMaskAttribute(Type propType)
        {
            this.propType = propType;
        }
    }
}
