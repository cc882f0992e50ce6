/// <summary>
/// Serializable display choice among none, crowns, or a side score number.
/// </summary>
[System.Serializable]
public enum DisplayMode
{
    None,
    Crowns,
    ScoreNumberSide,
}
