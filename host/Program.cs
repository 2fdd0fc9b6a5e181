/*
 * Runs the console game on standard input, turning event mode on when any argument equals "event".
 */
namespace SBJB2TE.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Game.EventModeEnabled = System.Array.IndexOf(args, "event") >= 0;
            ConsoleGame.Run(System.Console.In);
            return 0;
        }
    }
}
