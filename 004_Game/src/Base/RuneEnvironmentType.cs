/*
 * Four rune environment kinds with explicit codes 1 to 4; a default value of 0 matches none of
 * them.
 */
namespace Base
{
    public enum RuneEnvironmentType
    {
        Block = 1,
        Wall = 2,
        Trash = 3,
        DarkCrystal = 4
    }
}
