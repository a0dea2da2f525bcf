/*
 * Extension methods that pick one element at random via Unity's integer Random.Range, whose upper
 * bound is exclusive so every index is valid; null or empty input gives default(T).
 */
using System;
using System.Collections.Generic;

public static class RandomHelp
{
    public static T RandomItem<T>(this T[] values)
    {
        if (values != null && values.Length > 0)
        {
            var index = UnityEngine.Random.Range(0, values.Length);
            return values[index];
        }
        return default(T);
    }
    public static T RandomItem<T>(this List<T> values)
    {
        if(values != null && values.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, values.Count);
            return values[index];
        }
        return default(T);
    }
} 
