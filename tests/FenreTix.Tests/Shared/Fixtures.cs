/*
 * Provides shared fixtures. One is an application core bound to the test assembly that gives
 * plugins no data source. The other is a resources assembly with an Italian satellite, compiled at
 * run time into a fresh temporary folder, for tests of localized strings, images and enum
 * descriptions.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Plugins;
using FenreTix.Classes.SystemCore;

namespace FenreTix.Tests.Shared
{
    /// <summary>
    /// An application core of the tests' own: the product decides the plugins' data source.
    /// </summary>
    public class TestCore : MITEBEX_SystemCoreBase
    {
        /// <summary>
        /// The test assembly itself is handed to the core as its assembly.
        /// </summary>
        public TestCore() : base(typeof(TestCore).Assembly) { }

        public override MITEBEX_IDAL GetPluginDataSource(MITEBEX_IPlugin plugin)
        {
            // Every plugin gets a null data source.
            return null;
        }
    }

    /// <summary>
    /// Builds, once, a resources assembly "Res10" (strings, an image and an enum described in its
    /// resources) with an Italian satellite assembly.
    /// </summary>
    public static class ResourcesAssembly
    {
        /// <summary>
        /// Lazy runs Build on the first read of Path and caches the folder path from then on. Its
        /// default mode lets only one thread run the build.
        /// </summary>
        private static readonly Lazy<string> _path = new Lazy<string>(Build);

        public static string Path { get { return _path.Value; } }

        public static Assembly Load() { return Assembly.LoadFrom(Path); }

        private static string Build()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "i10res" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(System.IO.Path.Combine(dir, "it"));
            // The neutral resources hold a string, a 3 by 2 bitmap and a string keyed after an
            // enum member. The Italian file overrides only Title.
            string res = System.IO.Path.Combine(dir, "Res10.Resources.resources");
            using (var w = new ResourceWriter(res))
            {
                w.AddResource("Title", "Hello");
                w.AddResource("Logo", new Bitmap(3, 2));
                w.AddResource("Color10_Green", "Verde");
            }
            string resIt = System.IO.Path.Combine(dir, "Res10.Resources.it.resources");
            using (var w = new ResourceWriter(resIt))
                w.AddResource("Title", "Ciao");

            Compile(System.IO.Path.Combine(dir, "Res10.dll"), res,
                "namespace Res10 { public enum Color10 { [System.ComponentModel.Description(\"Rosso\")] Red, Green } }");
            // The satellite goes in the it subfolder, with the .resources.dll suffix and an it
            // culture attribute, which is the layout .NET resource lookup expects.
            Compile(System.IO.Path.Combine(dir, "it", "Res10.resources.dll"), resIt,
                "[assembly: System.Reflection.AssemblyCulture(\"it\")]");
            return System.IO.Path.Combine(dir, "Res10.dll");
        }

        private static void Compile(string output, string resources, string source)
        {
            var cp = new CompilerParameters { OutputAssembly = output };
            cp.ReferencedAssemblies.Add("System.dll");
            cp.EmbeddedResources.Add(resources);
            // Only System.dll is referenced, which is where the Description attribute used by the
            // enum lives.
            CompilerResults r = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(cp, source);
            // Only the first compiler error is carried into the exception message.
            if (r.Errors.HasErrors)
                throw new InvalidOperationException(r.Errors[0].ToString());
        }
    }
}
