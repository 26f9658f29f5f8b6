/*
 * One shared static pause flag; the exit menu sets it while it is open.
 */
using UnityEngine;

public class GamePause
{
    public static bool Pause;
}
