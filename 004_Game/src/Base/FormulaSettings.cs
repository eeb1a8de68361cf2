/*
 * Loaded record describing a formula as a type string plus untyped coefficients, both empty rather
 * than null by default.
 */
namespace Base
{
    public sealed class FormulaSettings : Info<FormulaSettings>
    {
        protected string type = string.Empty;
        protected object[] coefs = new object[0];
        
        public object[] Coefs
        {
            get { return coefs; }
        }

        public string Type
        {
            get { return type; }
        }
    }
}
