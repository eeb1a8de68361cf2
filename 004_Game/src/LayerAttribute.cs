/*
 * Data-free marker; only its presence on a field matters to drawers.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class LayerAttribute : PropertyAttribute
{
    public LayerAttribute()
    {
    }
}
