/// <summary>
/// Serializable avatar widget state: hidden, score table, or following mode.
/// </summary>
[System.Serializable]
public enum AvatarWidgetMode
{
    HIDDEN,
    SCORE_TABLE,
    FOLLOWING,
}
