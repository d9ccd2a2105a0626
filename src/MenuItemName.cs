namespace BattleWorms
{
    /// <summary>
    /// The name identifies a menu item's action no matter where it sits in the list.
    /// </summary>
    public enum MenuItemName
    {
        // enum data type to store what menu item has been selected
        StartGame,
        QuitGame,
    }
}
