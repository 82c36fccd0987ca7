/// <summary>
/// Names the game's scenes, from TITLE at zero through CONFIG.
/// </summary>
public enum SceneName
{
    TITLE,
    MENU,
    GAME,
    LOAD_GAME,
    CUSTOM_PLAYER,
    ENEMY_BOOK,
    CONFIG
}
