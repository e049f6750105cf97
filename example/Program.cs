/*
 * Reads each command-line port in turn, printing what the reader reports until Enter is pressed,
 * then stops it.
 */
using System;

namespace Lokalizator
{
    class Program
    {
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
