using UnityEngine;

public static class UserInfo
{
    /// <summary>
    /// Ник игрока
    /// </summary>
    public static string UserName = "Player";
    public static int SkinID;
    public static int EnemySkinID;
    public static float PrematchCountdown = 5.0f;

    /// <summary>
    /// Загружает нужные для игрока данные из PlayerPrefs
    /// (Скин и имя)
    /// </summary>
    public static void LoadAllDataFromPlayerPrefs()
    {
        // A missing key falls back to "Player" and skin 0, so a first launch gets these defaults.
        UserName = PlayerPrefs.GetString("UserName", "Player");
        SkinID = PlayerPrefs.GetInt("SkinID",0);
    }

    /// <summary>
    /// Выводит имя игрока в лог и загружает скин из PlayerPrefs
    /// </summary>
    public static void LoadFromSteam()
    {
        Debug.Log(UserName);
        // Only the skin comes from PlayerPrefs here; UserName is logged as it already stands.
        SkinID =  PlayerPrefs.GetInt("SkinID", 0);
    }

    /// <summary>
    /// Сохраняет нужные для игрока данные в PlayerPrefs
    /// (Имя и скин)
    /// </summary>
    public static void SaveDataInPlayerPrefs()
    {
        PlayerPrefs.SetString("UserName", UserName);
        PlayerPrefs.SetInt("SkinID", SkinID);
        // Nothing here calls PlayerPrefs.Save, so the values are written whenever Unity next
        // flushes them.
        Debug.Log("SkinID: " + SkinID);
    }
}
