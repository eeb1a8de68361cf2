/*
 * Five bank item categories numbered 0 to 4 in listed order, so inserting a member shifts the
 * later values.
 */
namespace Base
{
    public enum BankItemType
    {
        Heroes,
        Items,
        CoinPacks,
        Boosters,
        Premiums
    }

}
