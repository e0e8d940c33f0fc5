/// <summary>
/// Two item kinds: Skyline (value 0) and Firework (value 1).
/// </summary>
public enum ItemType
{
    Skyline,
    Firework
}
