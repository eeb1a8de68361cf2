/*
 * Bit-flag earn sources. All is -1 with every bit set, so All contains each flag, and None is 0.
 */
namespace Base
{
    public enum EarnType
    {
        None = 0,
        SoftCurrency = 1 << 0,
        HardCurrency = 1 << 1,
        Instance = 1 << 2,
        Chest = 1 << 3,
        All = -1
    }

}
