/*
 * Converts the trend file named by the first argument into a text or CSV dump. Main checks the
 * arguments and scans every argument for the dump mode, tag list and time bounds. It then places
 * the output path beside the input and passes everything to Trend3Dumper.DumpFile. Any exception
 * is printed in red, and every exit path, including the early error returns, ends by waiting for
 * console input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Zenledor.Astd3DataFiles;

namespace Astd3Tnd64Dump
{
    class Program
    {
        #region Константы
        /// <summary>
        /// Повторяющаяся информация в консоли
        /// </summary>
        private const string InfoMsg =
@"*******************************************************************************
*      Программа для вывода содержимого файлов трендов в текстовый файл       *
*                                                        ©Zenledor           *
*******************************************************************************
";

        /// <summary>
        /// Сообщение о том, что не удалось получить доступ к файлу данных
        /// </summary>
        private const string ErrorMsgNoTrendFile = "Отсутствует файл трендов";
        #endregion

        static int Main(string[] args)
        {
            try
            {
                Console.WriteLine(InfoMsg);

                // With no arguments the usage text is printed and exit code 1 is returned; the
                // finally block still runs, so the key prompt appears as well.
                if (args.Length == 0)
                {
                    ShowError();
                    return 1;
                }

                // Если файла трендов не существует - выходим.
                if (!File.Exists(args[0]))
                {
                    Console.WriteLine(ErrorMsgNoTrendFile);
                    // Exit code 2 tells a missing input file apart from missing arguments.
                    return 2;
                }

                // Defaults are a metadata-only dump, an empty tag list, and a MinValue–MaxValue
                // range, so no time filter applies unless /from or /to is given.
                DumpType DmpType = DumpType.MetaOnly;
                List<string> Tags = new List<string>();
                DateTime DateFrom = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Local);
                DateTime DateTo = DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Local);

                // The path in args[0] is scanned too but matches no switch. Mode switches compare
                // case-insensitively, and a later one overrides an earlier one. The /tags:, /from:
                // and /to: prefixes are case-sensitive.
                foreach (var arg in args)
                {
                    if (string.Compare(arg, "/meta", true) == 0)
                        DmpType = DumpType.MetaOnly;
                    else if (string.Compare(arg, "/full", true) == 0)
                        DmpType = DumpType.FullDump;
                    else if (string.Compare(arg, "/csv", true) == 0)
                        DmpType = DumpType.CSVDump;
                    else if (arg.StartsWith("/tags:"))
                    {
                        string txt = arg.Remove(0, "/tags:".Length);
                        // For "/tags:V1H2, T2,V1H2" the pieces are trimmed and deduplicated into
                        // [V1H2, T2], and empty pieces from stray commas are dropped. Repeated
                        // /tags: switches add to the same list.
                        var tgs = txt.Split(new char[] { ',' });
                        foreach (var s in tgs)
                        {
                            string tag = s.Trim();
                            if (!Tags.Contains(tag) && !string.IsNullOrEmpty(tag))
                                Tags.Add(tag);
                        }
                    }
                    else 
                    {
                        if (arg.StartsWith("/from:"))
                        {
                            var strDate = arg.Remove(0, "/from:".Length);
                            // Parsing uses the current culture; a value it cannot parse throws,
                            // and the catch block below reports it.
                            DateFrom = Convert.ToDateTime(strDate);
                            // The typed time is local, like the times in the trend file.
                            DateFrom = DateTime.SpecifyKind(DateFrom, DateTimeKind.Local);
                        }
                        if (arg.StartsWith("/to:"))
                        {
                            var strDate = arg.Remove(0, "/to:".Length);
                            DateTo = Convert.ToDateTime(strDate);
                            DateTo = DateTime.SpecifyKind(DateTo, DateTimeKind.Local);
                        }
                    }
                }

                string inFilePath = args[0];
                // For data.tnd the output is data.csv in CSV mode and data.txt otherwise, written
                // in the same folder as the input.
                string outFilePath = Path.ChangeExtension(inFilePath, (DmpType == DumpType.CSVDump)? ".csv" : ".txt");
                Console.WriteLine(string.Format("Создание дампа файла трендов в файле '{0}'. Подождите...", outFilePath));
                {                                                                 
                    Trend3Dumper d = new Trend3Dumper();
                    d.DumpFile(inFilePath, outFilePath, DmpType, Tags.ToArray(), DateFrom, DateTo);
                    Console.WriteLine("Дамп создан успешно.");
                }
            }
            catch (Exception ex)
            {
                // The message, stack trace and prompt are shown before the finally block.
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Ошибка:");
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                Console.ForegroundColor = ConsoleColor.White;
            }
            finally
            {
                Console.WriteLine("Нажмите любую клавишу для выхода...");
                // Blocks until input arrives, so the console window stays open after success, an
                // error return or an exception.
                Console.Read();
            }

            return 0;
        }

        /// <summary>
        /// Prints the usage text that is shown when no arguments are given.
        /// </summary>
        private static void ShowError()
        {
            Console.WriteLine(@"Astd3Tnd64Dump.exe InputFile [/meta|/full|/csv] [/tags:V1H2, T2] ""/from:time"" ""/to:time"" 

   где:
       InputFile - имя файла с с трендами;
       [/meta|full|csv] - тип выполняемого дампа,  по умолчанию meta;
       /tags:V1H2, T2 - записывать информацию только о указанных трендах (V1H2, T2 - для примера)
                 Если указать V1H, то будут сохранены тренды горизонтального канала первой виброточки
       /from: - нижняя граница фильтра времени (2011.12.19 16:00:00 - для примера)
       /to: - верхняя граница фильтра времени  (2011.12.19 16:00:00 - для примера)
");
        }
    }
}
