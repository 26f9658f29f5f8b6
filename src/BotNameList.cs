/*
 * Asset holding bot names, handing out a random one or "Bot" when the list is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "BotNameList", menuName = "System/BotNameList", order = 1)]
public class BotNameList : ScriptableObject
{
    public List<string> Names;

    public string GetRandomName()
    {
        string name = "Bot";

        if (Names != null && Names.Count > 0)
        {
            // With 3 names, the integer range is 0..28, and dividing by 10 gives indices 0, 1 or
            // 2. Index 2 covers nine values (20..28), while 0 and 1 cover ten each.
            name = Names[UnityEngine.Random.Range(0, Names.Count * 10 - 1) / 10];    
        }
        return name;
    }
}
