using Game.Common;
using UnityEngine;

namespace Game.Settings
{
    /// <summary>
    /// Game formula hitDamage/manaCount.
    /// Holds the formula type and its coefficients.
    /// </summary>
    public sealed class FormulaSettings : Info<FormulaSettings>
    {
        private string type = string.Empty;
        public string Type { get { return this.type; } }

        private object[] coefs = new object[0];
        public object[] Coefs { get { return this.coefs; } }
    }
}
