/*
 * Holds a three-part version number with numeric ordering, and converts implicitly to and from
 * dotted strings. Code can therefore compare a string such as "1.10.0" against a Version and
 * correctly get 1.10 above 1.9.
 */
using System;

public struct Version : IComparable, IComparable<Version>
{
    public Version(uint magor, uint minor, uint build)
    {
        Magor = magor;
        Minor = minor;
        Build = build;
    }
    /// <summary>
    /// Missing or non-numeric parts stay 0, so "2" gives 2.0.0 and "1.x.3" gives 1.0.3. Anything
    /// past the third part is ignored.
    /// </summary>
    public Version(string version)
    {
        this.Magor = this.Minor = this.Build = 0;

        string[] components = version.Split('.');

        if (components.Length > 0)
        {
            uint value;

            if (uint.TryParse(components[0], out value)) this.Magor = value;
            if (components.Length > 1)
            {
                if (uint.TryParse(components[1], out value)) this.Minor = value;
                if (components.Length > 2 && uint.TryParse(components[2], out value)) this.Build = value;
            }
        }
    }
    public uint Magor { get; private set; }
    public uint Minor { get; private set; }
    public uint Build { get; private set; }
    /// <summary>
    /// Returns a new array on each call, so changing it does not affect this value.
    /// </summary>
    public uint[] Components
    {
        get
        {
            return new uint[] { Magor, Minor, Build };
        }
    }
    public override string ToString()
    {
        return Magor.ToString() + '.' + Minor + '.' + Build;
    }
    public static Version Max(Version a, Version b)
    {
        return a > b ? a : b;
    }
    public static Version Min(Version a, Version b)
    {
        return a < b ? a : b;
    }
    public static implicit operator string(Version version)
    {
        return version.ToString();
    }
    public static implicit operator Version(string version)
    {
        return new Version(version);
    }
    /// <summary>
    /// Compares Magor, then Minor, then Build, and stops at the first part that differs.
    /// </summary>
    public static bool operator > (Version a, Version b)
    {
        if (a.Magor != b.Magor) return a.Magor > b.Magor;
        if (a.Minor != b.Minor) return a.Minor > b.Minor;

        return a.Build > b.Build;
    }
    public static bool operator >= (Version a, Version b)
    {
        return !(a < b);
    }
    public static bool operator < (Version a, Version b)
    {
        if (a.Magor != b.Magor) return a.Magor < b.Magor;
        if (a.Minor != b.Minor) return a.Minor < b.Minor;

        return a.Build < b.Build;
    }
    public static bool operator <= (Version a, Version b)
    {
        return !(a > b);
    }
    public static bool operator == (Version a, Version b)
    {
        return a.Magor == b.Magor && a.Minor == b.Minor && a.Build == b.Build;
    }
    public static bool operator != (Version a, Version b)
    {
        return a.Magor != b.Magor || a.Minor != b.Minor || a.Build != b.Build;
    }

    /// <summary>
    /// An argument that is not a Version compares as equal.
    /// </summary>
    int IComparable.CompareTo(object obj)
    {
        if (obj is Version) return ((IComparable<Version>)this).CompareTo((Version)obj);

        return 0;
    }
    int IComparable<Version>.CompareTo(Version other)
    {
        return this < other ? -1 : (this == other ? 0 : 1);
    }
}
