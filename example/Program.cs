using System;
using System.IO;
using sldtoolboxdata;

namespace example
{
    /// <summary>
    /// Creates a toolbox library on a folder of parts and shows what it holds.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "toolbox-example");
            Directory.CreateDirectory(folder);

            ToolboxLibrary library = new ToolboxLibrary();
            ErrorEnums result = library.Initialize(folder);
            Console.WriteLine("Initialize " + folder + ": " + result);
            return result == ErrorEnums.eOk ? 0 : 1;
        }
    }
}
