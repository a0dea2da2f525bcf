/*
 * Prefixes each message with a fixed tag and passes it, with its arguments, to Unity's formatted
 * Debug log at info, warning or error level.
 */
using UnityEngine;

using BUStartAPI = ByteDance.Union.ABUAdSDK;

public static class MobileLog
{
    private static string PREFIX = "<Unity Log> -";
    public static void Log(string str, params object[] args)
    {
        // str is used as a format string, so literal braces in it must be doubled.
        Debug.LogFormat(PREFIX + " " + str, args);
    }

    public static void Warn(string str, params object[] args)
    {
        Debug.LogWarningFormat(PREFIX + " " + str, args);
    }

    public static void Error(string str, params object[] args)
    {
        Debug.LogErrorFormat(PREFIX + " " + str, args);
    }
}
