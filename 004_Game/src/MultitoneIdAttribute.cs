/*
 * Marks the field whose value MultitonBehaviour uses as the registry key.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class MultitoneIdAttribute : Attribute
{
    public MultitoneIdAttribute()       
    {                   
    }

}
