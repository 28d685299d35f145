/*
 * Asks the converter for the short names of the files it supports, joins each name to the source
 * folder, converts them all in one call into the target folder with the chosen culture, then
 * prints each file's result, its warnings and any exception message. The exit code is 0 whenever
 * the conversion call returns, whatever the per-file results; it is 1 only for missing arguments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Zenledor.SCADA.ScadaCfgConverter;

namespace ScadaCfgConverterExample
{
    // Converts the 3.0 configuration files of one folder to 3.1 and prints each file's result.
    // Usage: ScadaCfgConverterExample.exe <3.0 folder> <3.1 folder> [SCADA culture, e.g. en-US or ru-RU]
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: ScadaCfgConverterExample.exe <3.0 folder> <3.1 folder> [culture]");
                return 1;
            }
            // The culture defaults to en-US, and an unknown culture name makes the constructor
            // throw.
            CultureInfo scadaCulture = new CultureInfo(args.Length > 2 ? args[2] : "en-US");
            // CreateDirectory does nothing if the target folder already exists.
            Directory.CreateDirectory(args[1]);

            ICfgConverter converter = new ConverterCfg_30_31();
            List<string> shortFileNames;
            converter.GetSupportedFiles(out shortFileNames);
            // Every supported name is joined to the source folder, whether or not that file exists
            // there.
            List<string> files = shortFileNames.ConvertAll(name => Path.Combine(args[0], name));

            Dictionary<string, IFileConversionInfo> results;
            converter.ConvertFiles(files, args[1], scadaCulture, out results);

            foreach (KeyValuePair<string, IFileConversionInfo> result in results)
            {
                Console.WriteLine("{0}: {1}", Path.GetFileName(result.Key), result.Value.FileConversionResult);
                foreach (string warning in result.Value.Warnings)
                {
                    Console.WriteLine("  warning: {0}", warning);
                }
                // The error line is printed only for files whose conversion recorded an exception.
                if (result.Value.Exception != null)
                {
                    Console.WriteLine("  error: {0}", result.Value.Exception.Message);
                }
            }
            return 0;
        }
    }
}
