/*
 * Keeps loaded data in static collections: tab-separated text tables parsed into `all` by name,
 * the level list built from the levelData table, and asset bundles keyed by a normalized image
 * name. The first GetInstance call runs the constructor, which parses the errorData resource that
 * GetErrorData reads. Level getters index LevelJoList, so LoadAllLevelData has to run after
 * levelData is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataManager
{
    public static DataManager GetInstance()
    {
        if (instance == null)
        {
            instance = new DataManager();
        }

        return instance;
    }
    
    /// <summary>
    /// Keeps the instance, so GetInstance after Clear does not reload errorData.
    /// </summary>
    public static void Clear()
    {
        imageAsset.Clear();
        LevelJoList.Clear();
        CurrentLevelJoList.Clear();
        mapJoList.Clear();
        all.Clear();
        GC.Collect();
    }

    public string[] levelNameData;
    private static DataManager instance = null;
    private static List<JSONObject> levelJoList = new List<JSONObject>();
    private static List<JSONObject> currentLevelJoList = new List<JSONObject>();
    static List<JSONObject> mapJoList = new List<JSONObject>();
    static Dictionary<string, AssetBundle> imageAsset = new Dictionary<string, AssetBundle>();

    public static List<JSONObject> LevelJoList
    {
        get => levelJoList;
        set => levelJoList = value;
    }

    public static List<JSONObject> CurrentLevelJoList
    {
        get => currentLevelJoList;
        set => currentLevelJoList = value;
    }

    public DataManager()
    {
        LoadString(Resources.Load<TextAsset>("Data/errorData").text, "errorData");
    }

    public static void SetImageAsset(string name, AssetBundle ab)
    {
        // Set and get normalize names the same way, so image/a-b and ab share a key; a second
        // bundle replaces the first.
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
    
    public static Dictionary<string, List<List<string>>> all = new Dictionary<string, List<List<string>>>();

    /// <summary>
    /// Each line becomes a row and each tab-separated piece a cell, so id\tname then 1\tA gives
    /// [[id,name],[1,A]]; a trailing newline adds a final one-cell empty row. Loading a name again
    /// replaces its table.
    /// </summary>
    public static void LoadString(string str, string fileName)
    {
        if (all.TryGetValue(fileName, out _))
        {
            all.Remove(fileName);
        }

        List<List<string>> list = new List<List<string>>();
        string[] lines = str.Split(new char[] {'\n'}); //把字符串以行为单位分开
        for (int i = 0; i < lines.Length; i++)
        {
            // Drops the "\r" of a "\r\n" ending; "\n"-only lines and empty lines stay as they are.
            lines[i] = lines[i].TrimEnd('\r');
            string[] contents = lines[i].Split(new char[] {'\t'});
            List<string> contentList = new List<string>();
            for (int j = 0; j < contents.Length; j++)
            {
                contentList.Add(contents[j]);
            }

            list.Add(contentList);
        }

        all.Add(fileName, list);
    }



    public static void LoadAllLevelData()
    {
        CurrentLevelJoList.Clear();
        all.TryGetValue("levelData", out var levelListData);
        // Row 0 is the header; reading stops at the first row whose cell count differs, such as a
        // trailing empty row. LevelJoList is not cleared here, so repeated calls append.
        for (int i = 1; i < levelListData.Count; i++)
        {
            if (i > 0 && levelListData[i].Count != levelListData[0].Count)
            {
                break;
            }
            JSONObject jo = new JSONObject();
            jo.AddField("id", int.Parse(levelListData[i][0]));
            jo.AddField("name", levelListData[i][1]);
            jo.AddField("res_name", levelListData[i][2]);
            jo.AddField("res_path", levelListData[i][3]);
            jo.AddField("suction", int.Parse(levelListData[i][4]));
            jo.AddField("weigh", "");
            CurrentLevelJoList.Add(jo);
            LevelJoList.Add(jo);
        }
    }

    public static bool GetList(string key, out List<List<string>> outlist)
    {
        // Tables are looked up with the current language appended to the key.
        if (!all.TryGetValue(key + Global.GetLanguage(), out outlist))
        {
            return false;
        }
        return true;
    }

    public static string GetErrorData(string code)
    {
        int index = 0;
        if (!all.TryGetValue("errorData",out var rows))
        {
            return null;
        }
        
        // With no matching code, index stays 0 and the header row's third cell is returned.
        for (int i = 1; i < rows.Count; i++)
        {
            if (i > 0 && rows[i].Count != rows[0].Count)
            {
                break;
            }
            string key = rows[i][0];
            if (code == key)
            {
                index = i;
                break;
            }
        }

        return rows[index][2];
    }
    
    public static int GetLevelNumRemainder()
    {
        // Levels after the current one: with 10 levels and index 7 this is 2.
        return LevelJoList.Count - GameMain.GetInstance().LevelDataIndex - 1;
    }

    public static bool IsLoadLevellistLevel()
    {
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
       // Parses what follows the first five characters of res_name, so abcde12 gives 12.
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
