/*
 * Chooses a texture compression format for the running platform. iOS gets PVRTC, and Windows,
 * macOS and Linux players and editors get DXT. Android gets ETC2 only when its API level, read
 * from the OS string, is at least 18. Every other platform falls back to RGB16.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class GUIInfo
{
    public enum Support
    {
        RGB16,
        ATC,
        ETC2,
        PVRTC,
        DXT,
        ASTC,
    }

    private const int ETC2_MIN_API = 18;

    public Support getSupportType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return Support.PVRTC;
            case RuntimePlatform.Android:
                // If the Android OS string has no readable API number, the level is 0, so the
                // result is RGB16.
                return AndroidApiLevel(SystemInfo.operatingSystem) >= ETC2_MIN_API ? Support.ETC2 : Support.RGB16;
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.LinuxEditor:
                return Support.DXT;
            default:
                return Support.RGB16;
        }
    }

    private static int AndroidApiLevel(string os)
    {
        if (string.IsNullOrEmpty(os))
        {
            return 0;
        }
        Match match = Regex.Match(os, @"API-(\d+)");
        int level;
        // For example, an OS string containing "API-21" gives 21; a failed match or a failed parse
        // gives 0.
        return match.Success && int.TryParse(match.Groups[1].Value, out level) ? level : 0;
    }
}
