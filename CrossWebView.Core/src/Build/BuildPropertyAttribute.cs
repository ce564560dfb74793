/*
 * Supplies an assembly-level attribute that records named build properties as name/value string
 * pairs.
 */
using System;

namespace CrossWebView.Core.Build;

/// <summary>
/// AllowMultiple lets one assembly carry several properties, one attribute per name/value pair.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
public class BuildPropertyAttribute : Attribute
{
    public string Name { get; }
    public string Value { get; }
    public BuildPropertyAttribute(string name, string value)
    {
        Name = name;
        Value = value;
    }
}
