/*
 * Field attribute carrying a name string, set once by the constructor and read back through
 * FieldName.
 */
using System;

namespace Local
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FieldNameAttribute : Attribute
    {
        public FieldNameAttribute(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; private set; }
    }
}
