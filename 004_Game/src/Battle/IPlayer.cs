/*
 * Declares IPlayer, a single input interface shared by the different input sources. It offers taps
 * on cells and heroes, an input-enabled flag that can be read and set, and a read-only abilities
 * flag. It has no access modifier, so it is internal to its assembly.
 */
using Match3.Mechanics.Field;

namespace Battle
{
    /// <summary>
    /// Адаптер для реализации работы с разными источниками входного
    /// управления для различных состояний приложения.
    /// </summary>
    interface IPlayer
    {
        // Эти два метода надо было выносить в IFakePlayer, но почему-то они висят здесь. Но нужны в фак плеере ТОЛЬКО.
        void TapOnCell(Cell cell);
        void TapOnHero(Hero hero);

        bool IsInputEnabled { get; set; }

        bool AbilitiesActivated { get; }
    }
}
