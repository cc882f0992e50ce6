/// <summary>
/// Serializable choice of hidden, shown, or shown-and-rotated animal display.
/// </summary>
[System.Serializable]
public enum AnimalDisplayMode
{
    Hidden,
    Shown,
    ShownRotated
}
