/*
 * Holds a lazily created shared instance, a fixed language string, and a wrapper that forwards log
 * text to Unity's console.
 */
using UnityEngine;

public class Global
{
    private static Global instance = null;

    public static Global GetInstance()
    {
        if (instance == null) instance = new Global();
        return instance;
    }

    private static string language = "china";

    public static string GetLanguage() { return language; }

    public static void Log(string s)
    {
        Debug.Log(s);
    }
}
