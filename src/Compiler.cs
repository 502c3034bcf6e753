/*
 * Turns a folder of C# sources into a runnable console program in two steps: a project file
 * listing source names is written or loaded, and then built. LoadProjectFile fills SourceFiles,
 * which BeginBuildProcess reads, so a load must come before a build. The build compiles in memory
 * and writes the program and its runtime config only if it succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace RapidLang
{
    public class Compiler
    {
        /// <summary>
        /// Full paths of the source files named by the last loaded project file.
        /// </summary>
        List<string> SourceFiles = new List<string>();
        public void WriteProjectFile(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            // Names are stored without their folder so the list stays relative to the project
            // file; for C:\p\app.rdp the line is Main.cs, not C:\p\Main.cs.
            File.WriteAllLines(path, Directory.GetFiles(folder, "*.cs").Select(Path.GetFileName));
        }
        public void LoadProjectFile(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            // Each line is resolved against the project file's folder, so Main.cs listed in
            // C:\p\app.rdp becomes C:\p\Main.cs.
            SourceFiles = File.ReadAllLines(path).Select(line => Path.Combine(folder, line)).ToList();
        }
        public void BeginBuildProcess(string output)
        {
            // Passing the path makes each diagnostic name its file, as in Broken.cs(1,...).
            var trees = SourceFiles.Select(file => CSharpSyntaxTree.ParseText(File.ReadAllText(file), path: file));
            var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
                .Select(file => MetadataReference.CreateFromFile(file));
            var compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(output), trees, references,
                new CSharpCompilationOptions(OutputKind.ConsoleApplication));
            using (var stream = new MemoryStream())
            {
                // Emitting to memory first means a failed build leaves no output file, and the
                // throw below also skips the runtime config.
                var result = compilation.Emit(stream);
                if (!result.Success)
                {
                    throw new Exception(string.Join(Environment.NewLine,
                        result.Diagnostics.Where(diagnostic => diagnostic.Severity == DiagnosticSeverity.Error)));
                }
                File.WriteAllBytes(output, stream.ToArray());
            }
            // dotnet needs this file beside the program to know which runtime runs it.
            File.WriteAllText(Path.ChangeExtension(output, ".runtimeconfig.json"),
                "{ \"runtimeOptions\": { \"framework\": { \"name\": \"Microsoft.NETCore.App\", \"version\": \"" + Environment.Version + "\" } } }");
        }
    }
}
