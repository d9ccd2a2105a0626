using System;

namespace BattleWorms
{
    //Enum for all avaible game pad keys
    public enum GamePadKey
    {
        Start,
        Back,
        A,
        B,
        X,
        Y,
        Up,
        Down,
        Left,
        Right,
    }
}
