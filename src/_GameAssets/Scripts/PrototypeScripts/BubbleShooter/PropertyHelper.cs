/*
 * Reads a public property by name through reflection; an unknown name throws
 * NullReferenceException.
 */
namespace QuameVio.BubbleShooter
{
    public static class PropertyHelper
    {
        public static object GetPropertyValue(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName).GetValue(obj, null);
        }
    }
}
