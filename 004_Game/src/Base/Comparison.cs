/*
 * Defines the comparison used by trigger conditions. A non-generic base offers a single Compare
 * entry point, and a generic class holds a reference value and an operator. Compare first requires
 * the argument's runtime type to equal the type argument exactly, then maps the operator to a
 * CompareTo test.
 */
using System;
using Match3;
using Match3.Mechanics.Common;
using Match3.Scripting;
using Rule = Match3.Domain;
using Match3.Domain;

namespace Base
{
    public abstract class Comparison : Info<Comparison>
    {
        public abstract bool Compare(IComparable value);
    }

    [Serializable]
    public abstract class Comparison<Type> : Comparison
        where Type: IComparable
    {
        /// <summary>
        /// The values act as bits: NotEquals 0, Equals 1, Less 2, and Greater 4 (Less shifted left
        /// once). So Less|Equals is 3 and Greater|Equals is 5, and any other combination falls to
        /// default and returns false.
        /// </summary>
        private enum Operator
        {
            NotEquals,
            Equals,
            Less,
            Greater = Less << 1
        }

        private Type reference;
        private Operator @operator = Operator.Equals;

        public override bool Compare(IComparable value)
        {
            // value must be non-null because GetType is called on it. A boxed int passed to a
            // Comparison<HeroClass> fails the type test and returns false without comparing.
            return value.GetType() == typeof(Type) && CompareWithValue(value);
        }

        protected bool CompareWithValue(IComparable value)
        {
            // Example: with operator Less|Equals and reference 5, value 5 gives CompareTo 0, so
            // the result is true, while value 6 gives a positive result and false.
            switch (@operator)
            {
                case Operator.NotEquals:
                    return value.CompareTo(reference) != 0;
                case Operator.Equals:
                    return value.CompareTo(reference) == 0;
                case Operator.Less:
                    return value.CompareTo(reference) < 0;
                case Operator.Greater:
                    return value.CompareTo(reference) > 0;
                case Operator.Less | Operator.Equals:
                    return value.CompareTo(reference) <= 0;
                case Operator.Greater | Operator.Equals:
                    return value.CompareTo(reference) >= 0;
                default:
                    return false;
            }
        }
    }
}
