/*
 * Caches loaded data in static tables: tab-separated text tables by name, level rows as
 * JSONObjects, and asset bundles by normalised image name. Constructing the singleton loads the
 * error table from Resources. LoadAllLevelData turns an already loaded "levelData" table into
 * level objects, which the index-based getters then read. Clear empties every cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataManager
{
    public string[] levelNameData;
    private static DataManager instance = null;
    public static DataManager GetInstance()
    {
        if (instance == null)
        {
            instance = new DataManager();
        }
        return instance;
    }

    /// <summary>
    /// Empties every static cache, unloading the bundles (their loaded assets stay), then forces a
    /// collection so the dropped objects can be reclaimed. The error table is loaded again if the
    /// singleton had loaded it.
    /// </summary>
    public static void Clear()
    {
        foreach (AssetBundle ab in imageAsset.Values)
        {
            ab.Unload(false);
        }
        imageAsset.Clear();
        LevelJoList.Clear();
        CurrentLevelJoList.Clear();
        mapJoList.Clear();
        all.Clear();
        if (instance != null)
        {
            instance = new DataManager();
        }
        System.GC.Collect();
    }

    private static List<JSONObject> levelJoList = new List<JSONObject>();
    private static List<JSONObject> currentLevelJoList = new List<JSONObject>();
    private static List<JSONObject> mapJoList = new List<JSONObject>();
    private static Dictionary<string, AssetBundle> imageAsset = new Dictionary<string, AssetBundle>();
    public static Dictionary<string, List<List<string>>> all = new Dictionary<string, List<List<string>>>();

    public static List<JSONObject> LevelJoList
    {
        get
        {
            return levelJoList;
        }

        set
        {
            levelJoList = value;
        }
    }

    public static List<JSONObject> CurrentLevelJoList
    {
        get
        {
            return currentLevelJoList;
        }

        set
        {
            currentLevelJoList = value;
        }
    }

    public DataManager()
    {
        // Needs a TextAsset at Resources path Data/errorData; it is parsed into all under the name
        // errorData.
        LoadString(Resources.Load<TextAsset>("Data/errorData").text, "errorData");
    }

    public static void SetImageAsset(string name, AssetBundle ab)
    {
        // Names are normalised by dropping "image/" and every hyphen, e.g. "image/bg-01" becomes
        // "bg01"; GetImageAsset applies the same rule, and a later bundle under the same key
        // replaces the entry.
        name = name.Replace("image/", "").Replace("-", "");
        if (!imageAsset.ContainsKey(name))
        {
            imageAsset.Add(name, ab);
        }
        else
        {
            imageAsset.Remove(name);
            imageAsset.Add(name, ab);
        }
    }
    public static bool GetImageAsset(string name, out AssetBundle ab)
    {
        name = name.Replace("image/", "").Replace("-", "");
        return imageAsset.TryGetValue(name, out ab);
    }

    /// <summary>
    /// Splits a tab-separated text into rows and columns and stores it under the given name
    /// </summary>
    /// <param name="str"></param>
    /// <param name="fileName"></param>
    public static void LoadString(string str, string fileName)
    {
        // Loading the same name again replaces the earlier table.
        if (all.ContainsKey(fileName))
        {
            all.Remove(fileName);
        }

        List<List<string>> myList = new List<List<string>>();

        string[] rows = str.Split('\n');
        for (int a = 0; a < rows.Length; a++)
        {
            if (rows[a].Length > 0)
            {
                // The last character of each non-empty row is removed, so rows are expected to end
                // with one terminator such as the carriage return of CRLF text; an empty row
                // becomes one empty column.
                rows[a] = rows[a].Substring(0, rows[a].Length - 1);
            }
            string[] fils = rows[a].Split('\t');

            List<string> collums = new List<string>();
            for (int j = 0; j < fils.Length; j++)
            {
                collums.Add(fils[j]);
            }

            myList.Add(collums);
        }

        all.Add(fileName, myList);
    }

    public static void LoadAllLevelData()
    {
        CurrentLevelJoList.Clear();
        List<List<string>> levelList;
        all.TryGetValue("levelData", out levelList);
        // Row 0 is the header; reading stops at the first row whose column count differs from it.
        // A "levelData" table must already be loaded.
        for (int i = 1; i < levelList.Count; i++)
        {
            if (i > 0 && levelList[i].Count != levelList[0].Count)
            {
                break;
            }

            // Columns are read as id, name, res_name, res_path and suction, in that order.
            JSONObject jo = new JSONObject();
            jo.AddField("id", int.Parse(levelList[i][0]));
            jo.AddField("name", levelList[i][1]);
            jo.AddField("res_name", levelList[i][2]);
            jo.AddField("res_path", levelList[i][3]);
            jo.AddField("suction", int.Parse(levelList[i][4]));
            jo.AddField("weigh", "");
            CurrentLevelJoList.Add(jo);
            // CurrentLevelJoList is cleared first but LevelJoList is not, so repeated calls append
            // the levels to it again.
            LevelJoList.Add(jo);
        }
    }

    public static bool GetList(string key, out List<List<string>> outlist)
    {
        // The key is suffixed with the current language, so tables must be stored under name plus
        // language.
        return all.TryGetValue(key + Global.GetLanguage(), out outlist);
    }
    public static string GetErrorData(string code)
    {
        int index = 0;
        List<List<string>> list;
        if (!DataManager.all.TryGetValue("errorData", out list))
        {
            return null;
        }
        // Codes are matched against column 0 and the message is taken from column 2; the header
        // row is skipped.
        for (int i = 1; i < list.Count; i++)
        {
            if (i > 0 && list[i].Count != list[0].Count)
            {
                break;
            }

            var _code = list[i][0];

            if (code == _code)
            {
                index = i;
                break;
            }
        }
        // An unknown code leaves index at 0 and gives null.
        return index == 0 ? null : list[index][2];
    }

    public static int GetLevelNumRemainder()
    {
        // Levels after the current index, e.g. 10 levels at index 7 leave 2.
        return LevelJoList.Count - GameMain.GetInstance().LevelDataIndex - 1;
    }

    public static bool IsLoadLevellistLevel()
    {
        // True once that remainder is at or below Load_advance_level.
        if (GetLevelNumRemainder() <= GameMain.Load_advance_level)
        {
            return true;
        }
        return false;
    }

    public static string GetABName(int index)
    {
        return LevelJoList[index]["res_path"].str;
    }

    public static string GetModelName(int index)
    {
        return LevelJoList[index]["res_name"].str;
    }

    public static int GetLevelServerID(int index)
    {
        return int.Parse(LevelJoList[index]["id"].ToString());
    }

    public static int GetLevelID(int index)
    {
        // Parses res_name from its sixth character on, so five letters followed by digits give
        // those digits as the ID.
        return int.Parse(LevelJoList[index]["res_name"].str.Substring(5));
    }

    public static string GetLevelName(int index)
    {
        return LevelJoList[index]["name"].str;
    }

    public static int GetLevelMax()
    {
        return LevelJoList.Count;
    }
}
