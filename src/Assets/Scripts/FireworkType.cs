public enum FireworkType
{
    Normal,
    Coin,
    Bomb,

    // Pattern fireworks: SpawnFireWorkPattern turns one in five into a Coin, the rest score as Normal.
    Basic = Normal
}
