/*
 * The start: builds the host and reads commands from standard input, one a line:
 *   <service id> [args]      runs a service and prints what it returns
 *   drive <parameter> [value] reads or sets a register of the drive stand-in
 *   get <path> / set <path> <value>  reads or changes a model or environment attribute
 * The optional program argument is the user's slave address (the drive answers at 1).
 */
using System;
using System.Globalization;
using System.Linq;

namespace ATV212Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Host host = new Host(args.Length > 0 ? byte.Parse(args[0]) : Host.SLAVE_ADDRESS);
            Console.WriteLine("services: " + string.Join(" ", host.Services.Keys.Where(id => id.Length > 0).OrderBy(id => id)));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    Console.WriteLine(Execute(host, words));
                }
                catch (Exception e)
                {
                    Console.WriteLine("failed: " + e.Message);
                }
            }
        }

        private static string Execute(Host host, string[] words)
        {
            switch (words[0])
            {
                case "drive":
                    if (words.Length > 2)
                    {
                        host[words[1]] = words[2].StartsWith("0x") ? ushort.Parse(words[2].Substring(2), NumberStyles.HexNumber) : ushort.Parse(words[2]);
                    }
                    return string.Format("{0} = 0x{1:X4} ({1})", words[1], host[words[1]]);
                case "get":
                    return host.Attribute(words[1]).AsString();
                case "set":
                    return host.Attribute(words[1]).ChangeFromString(host, string.Join(" ", words.Skip(2))).ToString();
                default:
                    object[] result = host.Run(words[0], words.Skip(1).ToArray());
                    return (result == null) ? "(no result)" : string.Join(" ", result);
            }
        }
    }
}
