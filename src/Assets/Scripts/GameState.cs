/// <summary>
/// Game phases; Show prints GameManager's currentState as one of these names.
/// </summary>
public enum GameState
{
    Menu,
    Tutorial,
    Playing,
    Paused,
    Animating
}
