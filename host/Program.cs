namespace SBJB2TE.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ConsoleGame.Run(System.Console.In);
            return 0;
        }
    }
}
