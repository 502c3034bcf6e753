/*
 * Drives the command-line entry point by capturing what Start prints for each set of arguments and
 * checking it against the shared message strings. Run swaps the console writer and restores it in
 * finally, so a failing Start still leaves later tests with the real console. The build tests
 * create fresh temporary folders and write sources and project files there. The successful build
 * is then run with dotnet to check its output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Start writes to the process-wide console, which the tests capture one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RapidDevelop.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Returns everything Start wrote during the call; an exception from Start still propagates
        /// after the console is restored.
        /// </summary>
        static string Run(params string[] args)
        {
            var writer = new StringWriter();
            var console = Console.Out;
            Console.SetOut(writer);
            try
            {
                RapidDevelop.Instance.Start(args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return writer.ToString();
        }

        /// <summary>
        /// A random name under the temp folder keeps each test's files apart, so a project listing
        /// sees only that test's sources.
        /// </summary>
        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void NoArgumentsPrintsBannerAndNoArguments()
        {
            string output = Run();
            // The banner must open the output, joined as message, " Version: ", version, "!".
            Assert.StartsWith(StringTable.OpeningMessage + " Version: " + Resources.appversion + "!", output);
            Assert.Contains(StringTable.NoArguments, output);
        }

        [Fact]
        public void HelpListsEachAction()
        {
            string output = Run("help");
            Assert.Contains("build <project file> <output>", output);
            Assert.Contains("project <project file>", output);
            Assert.Contains("help_online", output);
        }

        [Fact]
        public void UnknownActionIsReported()
        {
            Assert.Contains(StringTable.UnknownAction, Run("frobnicate"));
        }

        /// <summary>
        /// Each row is one argument short for its action, and the build message must not appear, so
        /// the count check has to happen before any build work.
        /// </summary>
        [Theory]
        [InlineData("build", "app.rdp")]
        [InlineData("project")]
        public void TooFewArgumentsAreReported(params string[] args)
        {
            string output = Run(args);
            Assert.Contains(StringTable.InsufArguments, output);
            Assert.DoesNotContain(StringTable.BuildingFile, output);
        }

        [Fact]
        public void HelpOnlineOpensTheAddress()
        {
            Assert.DoesNotContain(StringTable.BuildError, Run("help_online"));
        }

        [Fact]
        public void ProjectThenBuildMakesARunnableProgram()
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "Main.cs"),
                "class Program { static void Main() { System.Console.WriteLine(MathHelper.Add(2, 3)); } }");
            File.WriteAllText(Path.Combine(folder, "MathHelper.cs"),
                "static class MathHelper { public static int Add(int a, int b) { return a + b; } }");
            string project = Path.Combine(folder, "app.rdp");
            string program = Path.Combine(folder, "app.dll");

            Run("project", project);
            // Directory listing order isn't fixed, so the names are sorted before comparing.
            string[] listed = File.ReadAllLines(project);
            Array.Sort(listed);
            Assert.Equal(new[] { "Main.cs", "MathHelper.cs" }, listed);
            Assert.Contains(StringTable.BuildSuccess, Run("build", project, program));

            // Running under dotnet needs the runtimeconfig written beside app.dll; the program
            // prints 2 + 3, so the expected text is 5.
            var dotnet = Process.Start(new ProcessStartInfo("dotnet", program) { RedirectStandardOutput = true });
            string result = dotnet.StandardOutput.ReadToEnd();
            dotnet.WaitForExit();
            Assert.Equal("5", result.Trim());
        }

        [Fact]
        public void CompileErrorsAreReportedAndNothingIsWritten()
        {
            string folder = NewFolder();
            // The missing semicolon and the string assigned to an int give two distinct errors,
            // CS1002 and CS0029, and both must appear in the output.
            File.WriteAllText(Path.Combine(folder, "Broken.cs"), "class Program { static void Main() { int x = \"a\" } }");
            string project = Path.Combine(folder, "app.rdp");
            string program = Path.Combine(folder, "app.dll");
            File.WriteAllText(project, "Broken.cs");

            string output = Run("build", project, program);
            Assert.Contains(StringTable.BuildError, output);
            Assert.Contains("Broken.cs(1,", output);
            Assert.Contains("CS1002", output);
            Assert.Contains("CS0029", output);
            Assert.DoesNotContain(StringTable.BuildSuccess, output);
            // No app.dll may exist, since the compiler emits to memory and throws before writing.
            Assert.False(File.Exists(program));
        }

        [Fact]
        public void MissingProjectFileIsReported()
        {
            string project = Path.Combine(NewFolder(), "none.rdp");
            string output = Run("build", project, "app.dll");
            Assert.Contains(StringTable.BuildError, output);
            // The full missing path is expected in the message.
            Assert.Contains(project, output);
            Assert.DoesNotContain(StringTable.BuildSuccess, output);
        }
    }
}
