using System;

namespace Lokalizator
{
    class Program
    {
        // Reads each port named on the command line in turn, until Enter.
        static void Main(string[] args)
        {
            reader r = new reader();
            r.dataReceived += Console.WriteLine;
            foreach (string port in args)
            {
                r.start(port);
                Console.ReadLine();
                r.stop();
            }
        }
    }
}
