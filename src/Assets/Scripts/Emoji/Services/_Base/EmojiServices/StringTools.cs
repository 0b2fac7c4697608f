/// <summary>
/// Zero-pads an integer to at least the given number of digits without cutting longer values: 7
/// with 3 gives "007", and 1234 with 3 gives "1234".
/// </summary>
public static class StringTools
{
    public static string IntToPaddedString(int value, int digits)
    {
        return value.ToString("D" + digits);
    }
}
