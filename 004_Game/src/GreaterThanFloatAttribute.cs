/*
 * Stores a float threshold and an optional label for an inspector drawer and enforces nothing
 * itself. Name stays null when the threshold-only constructor is used.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class GreaterThanFloatAttribute : PropertyAttribute
{
    private GUIContent name;
    private float value;

    public GreaterThanFloatAttribute(float value)
    {
        this.value = value;
    }

    public GreaterThanFloatAttribute(string label, float value)
    {
        this.name = new GUIContent(label);
        this.value = value;
    }

    public GUIContent Name
    {
        get { return name; }
    }

    public float Value
    {
        get { return value; }
    }
}
