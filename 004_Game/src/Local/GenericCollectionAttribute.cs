/*
 * Field attribute carrying a Type, set once by the constructor and read back through ElementType.
 */
using System;

namespace Local
{
    [AttributeUsage(AttributeTargets.Field)]
    public class GenericCollectionAttribute : Attribute
    {
        public GenericCollectionAttribute(Type elementType)
        {
            ElementType = elementType;
        }

        public Type ElementType { get; private set; }
    }
}
