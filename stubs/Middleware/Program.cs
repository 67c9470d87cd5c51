// Stand-in for the middleware that 001/002 call: the console start.
using System;
using System.IO;
using System.Linq;

namespace Middleware
{
    /// <summary>
    /// <c>dotnet run --project stubs/Middleware -- [--seed FILE] [--urls http://127.0.0.1:PORT]</c> serves
    /// the seed file's state (middleware-seed.json beside the program by default);
    /// <c>-- hash PASSWORD SALT</c> prints the stored hash for a seed entry.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "hash")
            {
                Console.WriteLine(PasswordProof.StoredHash(args[1], args[2]));
                return;
            }
            var seedAt = Array.IndexOf(args, "--seed");
            var seed = seedAt >= 0 && seedAt + 1 < args.Length ? args[seedAt + 1] : Path.Combine(AppContext.BaseDirectory, "middleware-seed.json");
            var rest = seedAt >= 0 ? args.Where((_, i) => i != seedAt && i != seedAt + 1).ToArray() : args;
            MiddlewareServer.Build(rest, MiddlewareState.Load(seed)).Run();
        }
    }
}
