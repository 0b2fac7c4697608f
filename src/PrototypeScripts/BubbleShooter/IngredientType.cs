/*
 * Ingredient kinds; the enum has no members.
 */
namespace QuameVio.BubbleShooter.BoardTypes
{
    public enum IngredientType
    {
    }
}
