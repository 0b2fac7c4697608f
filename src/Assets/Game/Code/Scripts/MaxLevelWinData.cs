using System;


/// <summary>
/// Two instances count as equal when their levels match. quantity is ignored.
/// </summary>
[Serializable]
public class MaxLevelWinData
{
    public int level;
    public int quantity;

    public MaxLevelWinData()
    {
        this.level = 0;
        this.quantity = 0;
    }

    public MaxLevelWinData(int lvl, int count)
    {
        this.level = lvl;
        this.quantity = count;
    }

    //--This function let us compare between MaxLevelWinData----------
    public bool Equals(MaxLevelWinData p)
    {
        // Check for null values and compare run-time types.
        if (ReferenceEquals(p, null))
        {
            return false;
        }

        // Optimization for a common success case.
        if (ReferenceEquals(this, p))
        {
            return true;
        }

        // Check whether the products' properties are equal. just check the level
        if (level == p.level)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both null is equal and one null is unequal; otherwise the comparison is by level through
    /// Equals.
    /// </summary>
    public static bool operator ==(MaxLevelWinData lhs, MaxLevelWinData rhs)
    {
        if (ReferenceEquals(lhs, null))
        {
            if (ReferenceEquals(rhs, null))
            {
                // null == null = true.
                return true;
            }

            // Only the left side is null.
            return false;
        }

        // Equals handles case of null on right side.
        return lhs.Equals(rhs);
    }

    public static bool operator !=(MaxLevelWinData lhs, MaxLevelWinData rhs)
    {
        return !(lhs == rhs);
    }
    //-----------------------------------------------------------------
}
