namespace BattleWorms
{
    //Game States
    public enum GameState
    {
        Started, //When the game is just started
        MenuScreen, //When the game is on the main menu
        SetupBoard, //When the user can setup their board
        Player1Turn, //When it is player 1's turn
        Player2Turn, //When it is player 2's turn
        GameOver //When the game is over
    }
}
