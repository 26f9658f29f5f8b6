/// <summary>
/// Holds one global debug switch for the UI, off by default.
/// </summary>
public static class UiDebug
{
    public static bool IS_DEBUG = false;
}
