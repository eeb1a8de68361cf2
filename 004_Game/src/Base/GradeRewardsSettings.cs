/*
 * Singleton holding a texture name, which defaults to "coinpack", and a table of gold amounts
 * indexed by grade.
 */
namespace Base
{
    using Match3.Mechanics.Common;

    public sealed class GradeRewardsSettings : SingletonBehaviour<GradeRewardsSettings>
    {
        private string texture = "coinpack";
        private int[] gold;

        public string Texture { get { return texture; } }
        public int[] Gold { get { return gold; } }

        public int GetGold(int grade)
        {
            // Grades count from 1 and are clamped into the table. With gold {10, 20, 30}, grade 0
            // gives 10, grade 2 gives 20 and grade 7 gives 30. A null or empty table gives 0.
            return gold != null && gold.Length >= 1 ? gold[Match3.Mathf.Clamp(grade - 1, 0, gold.Length - 1)] : 0;
        }
    }
}
