/*
 * The start: builds the host and reads commands from standard input, one a line:
 *   <service id> [args]      runs a service and prints what it returns
 *   drive <parameter> [value] reads or sets a register of the drive stand-in
 *   get <path> / set <path> <value>  reads or changes a model or environment attribute; get adds
 *                            " (read-only)" when the attribute is read-only
 *   dialog <id>              opens a dialog of the function module and prints its answer
 * The optional program argument is the user's slave address (the drive answers at 1).
 * A dialog that a service opens is printed with its texts and buttons; the next line names the
 * button to click, and any other line closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DD.FM.Architecture;

namespace ATV212Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Host host = new Host(args.Length > 0 ? byte.Parse(args[0]) : Host.SLAVE_ADDRESS);
            Console.WriteLine("services: " + string.Join(" ", host.Services.Keys.Where(id => id.Length > 0).OrderBy(id => id)));
            FunctionsManagerBrick.DialogShown += (sender, e) => Answer((Form)sender);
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

        /// <summary>
        /// Prints the open dialog, then clicks the button that the next line names.
        /// </summary>
        private static void Answer(Form dialog)
        {
            List<Control> controls = Controls(dialog).Where(c => c.Visible && c.Text.Length > 0).ToList();
            Console.WriteLine("dialog {0}: {1}", dialog.GetType().Name, string.Join(" | ", controls.Where(c => !(c is Button)).Select(c => c.Text)));
            Console.WriteLine("buttons: " + string.Join(", ", controls.OfType<Button>().Select(b => b.Text)));
            new Thread(() =>
            {
                string line = Console.ReadLine() ?? string.Empty;
                Button button = controls.OfType<Button>().FirstOrDefault(b => b.Text.Equals(line.Trim(), StringComparison.OrdinalIgnoreCase));
                dialog.BeginInvoke((Action)(() => { if (button != null) button.PerformClick(); else dialog.Close(); }));
            }) { IsBackground = true }.Start();
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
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
                case "dialog":
                    return host.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(Host.FUNCTIONS_BRICK_PATH).DisplayComplexDialogBox(words[1])[0].ToString();
                case "get":
                    return host.Attribute(words[1]).AsString() + (host.Attribute(words[1]).GetProperty("ReadOnly").AsBoolean() ? " (read-only)" : "");
                case "set":
                    return host.Attribute(words[1]).ChangeFromString(host, string.Join(" ", words.Skip(2))).ToString();
                default:
                    object[] result = host.Run(words[0], words.Skip(1).ToArray());
                    return (result == null) ? "(no result)" : string.Join(" ", result);
            }
        }
    }
}
