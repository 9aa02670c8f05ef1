// The console phone that stands in for the Android device: boots LIMS on the stand-in phone (Phone), prints the
// first screen, then reads commands from standard input (a terminal or a file) until "quit" or the end of input,
// printing the screen after each.
//   dotnet run --project stubs/Device [-- --data <dir>]
// The data folder (the phone's home; the app's files go to its Documents folder) defaults to stubs/Device/data.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace LIMS.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = null;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        dataDir = args[++i];
                        break;
                    case "-h":
                    case "--help":
                        Console.WriteLine("usage: Device [--data <dir>]   then commands on standard input");
                        Console.WriteLine(Phone.Help);
                        return 0;
                    default:
                        Console.Error.WriteLine($"unknown argument '{args[i]}' (usage: Device [--data <dir>])");
                        return 2;
                }
            }
            dataDir = dataDir ?? Path.Combine(ProjectDir(), "data");
            Console.OutputEncoding = new UTF8Encoding(false);
            var echo = Console.IsInputRedirected;

            var phone = new Phone();
            phone.AppError += ex => Console.Error.WriteLine("App error (stack): " + ex);
            try
            {
                phone.Start(dataDir);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The phone did not start: " + ex);
                return 1;
            }
            using (phone)
            {
                Console.WriteLine(phone.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var command = line.Trim();
                    if (command.Length == 0 || command.StartsWith("#", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    if (echo)
                    {
                        Console.WriteLine();
                        Console.WriteLine("> " + command);
                    }
                    else
                    {
                        Console.WriteLine();
                    }
                    if (command == "quit" || command == "exit")
                    {
                        break;
                    }
                    try
                    {
                        Console.WriteLine(phone.Do(command));
                    }
                    catch (Exception ex)
                    {
                        // A failure of the phone itself (not the app's: those are printed as "App error" lines).
                        Console.WriteLine("? the phone failed: " + ex.GetType().Name + ": " + ex.Message);
                        Console.Error.WriteLine(ex);
                    }
                }
            }
            return 0;
        }

        // This project's folder (from the compiler), or else the repository layout under the current folder.
        private static string ProjectDir([CallerFilePath] string path = null)
        {
            var dir = Path.GetDirectoryName(path);
            if (dir != null && File.Exists(Path.Combine(dir, "Device.csproj")))
            {
                return dir;
            }
            var fromCwd = Path.Combine(Environment.CurrentDirectory, "stubs", "Device");
            return Directory.Exists(fromCwd) ? fromCwd : Environment.CurrentDirectory;
        }
    }
}
