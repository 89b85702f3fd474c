/*
 * Entry point: builds the game Controller, runs its loop, and disposes it on exit.
 */
namespace Danger
{
    public static class Program
    {
        static void Main()
        {
            using (Controller game = new Controller())
            {
                game.Run();
            }
        }
    }
}
