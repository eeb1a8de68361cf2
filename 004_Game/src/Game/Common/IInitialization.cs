/*
 * Contract for types that do their setup in a parameterless Initialize call.
 */
namespace Game.Common {
    public interface IInitialization {
        void Initialize();
    }
}
