/*
 * Entry point runs the game loop, then disposes the game instance.
 */
namespace ClassExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (ClassExample game = new ClassExample())
            { 
                game.Run(); 
            }
        }
    }
}
