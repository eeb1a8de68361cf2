/*
 * Stores a float limit and an optional label for an inspector drawer and enforces nothing itself.
 * Name stays null when the limit-only constructor is used.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class LessThanFloatAttribute : PropertyAttribute
{
    private GUIContent name;
    private float value;

    public LessThanFloatAttribute(float value)
    {
        this.value = value;
    }

    public LessThanFloatAttribute(string label, float value)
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
