/*
 * Three currencies, aliased by a global using for every file.
 */
global using CurrencyTypeEnum = QuameVio.DataDefines.CurrencyTypeEnum;

namespace QuameVio.DataDefines
{
    public enum CurrencyTypeEnum
    {
        COINS,
        GEMS,
        HEARTS
    }
}
