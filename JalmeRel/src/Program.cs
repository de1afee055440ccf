namespace JalmeRel
{
    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
			// using disposes the game and its graphics resources when Run returns after the window
			// closes.
			using(Igra1 game = new Igra1()) {
                game.Run();
            }
        }
    }
}
