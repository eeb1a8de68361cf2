/*
 * Carries a label, a colour and a splitter flag for an inspector drawer and only stores them. The
 * colour stays white unless components are passed, and the splitter flag stays false unless given.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class NamedAttribute : PropertyAttribute
{
    private UnityEngine.GUIContent name;
    private bool splitter;
    /// <summary>
    /// When colour components are passed, alpha is always set to 1.
    /// </summary>
    private Color color = UnityEngine.Color.white;

    public NamedAttribute(string name)
    {
        this.name = new UnityEngine.GUIContent(name);
        // Every constructor sets the inherited PropertyAttribute.order to 100, which Unity uses to
        // order several property attributes on one field.
        this.order = 100;
    }

    public NamedAttribute(string name, bool splitter)
    {
        this.name = new UnityEngine.GUIContent(name);
        this.splitter = splitter;
        this.order = 100;
    }

    public NamedAttribute(string name, float red, float green, float blue)
    {
        this.name = new UnityEngine.GUIContent(name);
        this.color = new Color(red, green, blue, 1);
        this.order = 100;
    }

    public NamedAttribute(string name, float red, float green, float blue, bool splitter)
    {
        this.name = new UnityEngine.GUIContent(name);
        this.color = new Color(red, green, blue, 1);
        this.splitter = splitter;
        this.order = 100;
    }

    public GUIContent Name
    {
        get { return this.name; }
    }

    public Color Color
    {
        get { return this.color; }
    }

    public bool Splitter
    {
        get { return this.splitter; }
    }
}
