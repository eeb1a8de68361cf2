/*
 * Stores an int threshold and an optional label for an inspector drawer and enforces nothing
 * itself. Name stays null when the threshold-only constructor is used.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class GreaterThanIntAttribute : PropertyAttribute
{
    private GUIContent name;
    private int value;

    public GreaterThanIntAttribute(int value)
    {
        this.value = value;
    }

    public GreaterThanIntAttribute(string label, int value)
    {
        this.name = new GUIContent(label);
        this.value = value;
    }

    public GUIContent Name
    {
        get { return name; }
    }

    public int Value
    {
        get { return value; }
    }
}
