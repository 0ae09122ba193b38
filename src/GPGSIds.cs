/// <summary>
/// Holds Google Play Games identifiers as constants, here one achievement id.
/// </summary>
public static class GPGSIds {
    public const string achievement_achievement = "YOUR_ACHIEVEMENT_ID";
}
