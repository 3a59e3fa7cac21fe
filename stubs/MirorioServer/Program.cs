// A stand-in for the game's server (see Server.cs): "MirorioServer PORT NAME:PASSWORD ..." listens on 127.0.0.1:PORT for
// the given accounts and reads operator commands from standard input, one a line.
using System;
using System.Linq;
using System.Threading;

namespace MirorioServer
{
    class Program
    {
        /// <summary>
        /// The units of the first universe, in the xml that CreateUnit takes.
        /// </summary>
        const string World =
            "<sun name=\"Sol\" radius=\"300\" gravity=\"2\"><corona radius=\"500\" energy=\"1\"/><corona radius=\"800\" energy=\"0.5\"/></sun>" +
            "<planet name=\"Terra\" x=\"1500\" radius=\"80\" gravity=\"0.6\" orbit=\"Sol\" period=\"7200\"/>" +
            "<wall name=\"Barrier\" y=\"-1500\" width=\"400\" height=\"20\"/>" +
            "<buoy name=\"Welcome\" x=\"-600\" y=\"300\" radius=\"10\" message=\"Welcome to the stand-in.\"/>" +
            "<missiontarget name=\"Flag\" x=\"600\" y=\"-600\" radius=\"20\" team=\"Red\" sequence=\"1\"/>";

        static void Main(string[] args)
        {
            Server server = new Server(args.Skip(1), World);

            server.Start(int.Parse(args[0]));
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);

            string line;

            while ((line = Console.ReadLine()) != null)
                try
                {
                    server.Command(line);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("command failed: " + exception.Message);
                }

            Thread.Sleep(Timeout.Infinite);
        }
    }
}
