namespace Danger
{
    /// <summary>
    /// Values shared across the game.
    /// </summary>
    public static class Global
    {
        // Updates per second; frame counts in the game assume 60.
        public const int FPS = 60;
    }
}
