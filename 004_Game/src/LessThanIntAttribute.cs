/*
 * Stores an int limit and an optional label for an inspector drawer and enforces nothing itself.
 * Name stays null when the limit-only constructor is used.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class LessThanIntAttribute : PropertyAttribute
{
    private GUIContent name;
    private int value;

    public LessThanIntAttribute(int value)
    {
        this.value = value;
    }

    public LessThanIntAttribute(string label, int value)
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
