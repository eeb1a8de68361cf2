/*
 * Singleton behaviour holding per-grade gold and diamond rewards and their pack texture names;
 * GetGold and GetDiamond turn a grade into an array entry.
 */
using Game.Common;

namespace Game.Settings
{
    /// <summary>
    /// Settings for resource prizes after grades purched
    /// </summary>
    public sealed class GradeRewardsSettings : SingletonBehaviour<GradeRewardsSettings>
    {
        private string texture = "coinpack";
        public string Texture { get { return this.texture; } }

        private string textureDiamond = "diamondpack";
        public string TextureDiamond { get { return this.textureDiamond; } }

        private int[] gold;
        public int[] Gold { get { return this.gold; } }

        private int[] diamond;
        public int[] Diamonds { get { return this.diamond; } }

        private int[] diamonds;

        public int GetGold(int grade)
        {
            // Grade is 1-based and clamped into the array, so with gold {10, 20, 30} grade 0 gives
            // 10 and grade 5 gives 30; a null or empty array gives 0.
            return gold == null || gold.Length < 1? 0: this.gold[Mathf.Clamp(grade - 1, 0, this.gold.Length - 1)];
        }

        public int GetDiamond(int grade)
        {
            return diamond == null || diamond.Length < 1? 0: this.diamond[Mathf.Clamp(grade - 1, 0, this.diamond.Length - 1)];
        }
    }
}
