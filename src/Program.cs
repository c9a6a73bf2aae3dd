namespace SOMA_Sample___XNA___Comm_Layer
{
    public static class Program
    {
        // Start the game and run it until it exits
        static void Main()
        {
            using (bouncingBall game = new bouncingBall())
            {
                game.Run();
            }
        }
    }
}
