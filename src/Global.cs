/*
 * Keeps a lazily created shared instance, a fixed language value returned by GetLanguage, and a
 * logging shortcut to Unity's console.
 */
using UnityEngine;

public class Global
{
	static Global instance = null;
	static string language = "china";

	public static Global GetInstance()
	{
		if (instance == null) {
			instance = new Global ();
		}
		return instance;
	}

    public static string GetLanguage()
    {
        return language;
    }

	public static void Log(string s)
    {
        UnityEngine.Debug.Log(s);
    }

}
