// Connects, logs in with the name and password given on the command line, registers a ship, scans and
// moves it over a few ticks, chats and prints the messages that came in.
using System;
using Mirorio;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            Connector connector = new Connector();

            connector.Login(args[0], args[1]);
            Console.WriteLine("Logged in as " + connector.Account.Name);

            Ship ship = new Ship("Explorer");

            connector.RegisterShip(ship);
            Console.WriteLine(ship.Name + " is in universe " + ship.Universe.Name);

            foreach (Unit unit in ship.Scan(0, 2000))
                Console.WriteLine("Scanned " + unit.GetType().Name + " " + unit.Name);

            ship.Move(Vector.FromXY(1f, 0f));

            for (int tick = 0; tick < 5; tick++)
                connector.Wait();

            connector.Account.Chat("Hello from " + ship.Name);
            connector.Wait();

            Message message;

            while (connector.NextMessage(out message))
                Console.WriteLine(message);

            connector.Disconnect();
        }
    }
}
