/*
 * Battle player input: taps on cells and heroes, an input switch, ability state.
 */
namespace Game.Battle {
    internal interface IPlayer {
        void TapOnCell(Match3.Field.Cell cell);
        void TapOnHero(Hero hero);
        bool IsInputEnabled { get; set; }
        bool AbilitiesActivated { get; }
    }
}
