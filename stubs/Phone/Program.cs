// Stands in for the phone's touch screen and keyboard: reads a person's commands, one a line, from standard
// input and prints what the phone printed and the screen after each.
using System;
using System.Text;

namespace Handset
{
    static class Program
    {
        static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            var stdout = Console.Out;
            using var phone = new Phone();
            stdout.Write(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "") continue;
                if (Console.IsInputRedirected) stdout.WriteLine("> " + line);
                if (line == "quit") break;
                stdout.Write(phone.Run(line));
                stdout.Flush();
            }
        }
    }
}
