using System;

namespace Danger
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (Controller game = new Controller())
            {
                game.Run();
            }
        }
    }
}
