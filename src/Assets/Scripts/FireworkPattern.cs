/// <summary>
/// Spawn patterns that a CustomizedFireworkPattern names; the shown levels use None with a single
/// firework.
/// </summary>
public enum FireworkPattern
{
    None,
    Shape_A,
    Shape_V,
    Fan,
    DiagonalLeft,
    DiagonalRight,
    Horizontal,
    Burst,
    Shape_S,
    Shape_Reverse_S,
    Shape_Z,
    Shape_Wave,
    Shape_O,
    Shape_Triangle,
    Three_Straight
}
