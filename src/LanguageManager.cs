using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace com.game.manager;

// The words the screens show, read once from the key=word lines of StreamingAssets/Language.txt.
public static class LanguageManager
{
    private static Dictionary<string, string> words;

    public static string GetWord(string key)
    {
        if (words == null)
        {
            words = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Language.txt")))
            {
                string[] pair = line.Split('=', 2);
                words[pair[0]] = pair[1];
            }
        }
        return words[key];
    }
}
