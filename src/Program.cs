/*
 * Runs the game's loop until it exits, then disposes the game.
 */
namespace Cave
{
    public static class Program
    {
        static void Main()
        {
            using (var game = new Cave())
                game.Run();
        }
    }
}
