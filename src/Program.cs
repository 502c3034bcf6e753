/*
 * Prints a version banner, then chooses an action from the first command-line argument: build,
 * write a project file, or show help. Work goes through one lazily created RapidDevelop instance
 * and its compiler, and any exception is caught and its message printed.
 */
using System;

namespace RapidDevelop
{
    class Program
    {
        static void Main(string[] args)
        {
            RapidDevelop.Instance.Start(args);
        }
    }
    public class RapidDevelop
    {
        private static RapidDevelop instance;
        /// <summary>
        /// Created on first access and reused afterwards; the private constructor stops other code
        /// from making more.
        /// </summary>
        public static RapidDevelop Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RapidDevelop();
                }
                return instance;
            }
        }
        RapidLang.Compiler MyCompiler = new RapidLang.Compiler();
        private RapidDevelop()
        {
        }
        public void Start(string[] args)
        {
            try
            {
                int len = args.Length;
                Console.Write(StringTable.OpeningMessage + " Version: ");
                Console.Write(Resources.appversion + "!");
                Console.WriteLine("");
                if (len <= 0)
                {
                    Console.WriteLine(StringTable.NoArguments);
                }
                else if (args[0] == "build")
                {
                    // Build needs two more arguments, so three in total: "build a b" has len 3 and
                    // passes, while "build a" has len 2 and is rejected.
                    if (len <= 2)
                    {
                        Console.WriteLine(StringTable.InsufArguments);
                    }
                    else
                    {
                        Console.WriteLine(StringTable.BuildingFile);
                        // The project loads from args[1] before the build runs with args[2]; if
                        // either step throws, BuildSuccess is skipped.
                        MyCompiler.LoadProjectFile(args[1]);
                        MyCompiler.BeginBuildProcess(args[2]);
                        Console.WriteLine(StringTable.BuildSuccess);
                    }
                }
                else if (args[0] == "project")
                {
                    // The project action needs one path, so len must be at least 2.
                    if (len <= 1)
                    {
                        Console.WriteLine(StringTable.InsufArguments);
                    }
                    else
                    {
                        Console.WriteLine(StringTable.BuildingProject);
                        MyCompiler.WriteProjectFile(args[1]);
                    }
                }
                else if (args[0] == "help_online")
                {
                    // UseShellExecute lets the operating system open the resource with its default
                    // handler.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Resources.help_online) { UseShellExecute = true });
                }
                else if (args[0] == "help")
                {
                    Console.WriteLine(StringTable.HelpAction);
                }
                else
                {
                    Console.WriteLine(StringTable.UnknownAction);
                }
            }
            catch (Exception ex)
            {
                // Failures from every action, not only build, are reported under this message.
                Console.WriteLine(StringTable.BuildError);
                Console.WriteLine("Description:");
                Console.WriteLine(ex.Message);
            }
        }
    }
}
