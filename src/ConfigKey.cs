/*
 * Attribute naming the JSON field whose value becomes a config dictionary's key.
 */
using System;

[AttributeUsage(AttributeTargets.Property,AllowMultiple = false)]
public class ConfigKey : Attribute
{
    public string Key;
}
