/*
 * Stores an int min and max and an optional label for an inspector drawer and enforces nothing
 * itself. Nothing checks that min is at most max, and Name stays null with the two-argument
 * constructor.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class RangeIntAttribute : PropertyAttribute
{
    private GUIContent name;
    private int min;
    private int max;

    public RangeIntAttribute(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    public RangeIntAttribute(string label, int min, int max)
    {
        this.name = new GUIContent(label);
        this.min = min;
        this.max = max;
    }

    public GUIContent Name
    {
        get { return name; }
    }

    public int Min
    {
        get { return min; }
    }

    public int Max
    {
        get { return max; }
    }
}
