/*
 * Marker attribute for fields that carries no data.
 */
using System;

namespace Local
{
    [AttributeUsage(AttributeTargets.Field)]
    public class IgnoreAttribute : Attribute
    {
    }
}
