// Stand-in for the control board: starts the board simulator (see BoardSimulator.cs).
// usage: IXVOTRA.BoardSimulator.exe PORT [gas|liquid]
namespace IXVOTRA.BoardSimulator
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: IXVOTRA.BoardSimulator.exe PORT [gas|liquid]");
                return 2;
            }
            bool isLiquid = args.Length > 1 && args[1].Equals("liquid", StringComparison.OrdinalIgnoreCase);
            var board = new BoardSimulator(isLiquid);
            using var server = new BoardServer(board, port);
            Console.WriteLine($"Board simulator ({board.Category}) on tcp://127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
