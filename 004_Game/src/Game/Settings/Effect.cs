/*
 * Base for all effect settings: type string, formatting and image name, all empty by default, plus
 * an overridable ModifyValue that returns its input unchanged and a ValueFormula each subclass
 * must supply.
 */
namespace Game.Settings
{
	public abstract class Effect : Info<Effect>
	{
		public string EffectType => type;
		public string Formatting => formatting;
		public string ImageFileName => imageFileName;

		public virtual int ModifyValue(int value)
		{
			return value;
		}

		public abstract FormulaSettings ValueFormula { get; }

		private string type = string.Empty;
		private string formatting = string.Empty;
		private string imageFileName = string.Empty;
	}
}
