/*
 * Reads a VD-Expert inspection file named by the first argument and writes its contents as text or
 * XML. Main first turns the switches into a format, a target and a type representation mode. The
 * target is either one file for all inspections or one file per inspection in a folder. Main then
 * derives the output path from the second argument or from the source file. It opens the source
 * with Astd3VDInspectionFile and passes that path to DumpTXT or DumpXLS. Each outcome becomes the
 * exit code, and the program waits for console input before it returns that code.
 */
using System;
using System.IO;
using Astd3DataFileLib;
using Zenledor.Astd3DataFiles;

/// <summary>
/// Output format chosen by /txt or /xml; it picks which dump method is called and, through ext, the
/// extension given to the output file.
/// </summary>
internal enum DUMP_KIND
{
    XML,
    TXT
};

namespace VDEIDump
{
    class Program
    {
        private const string ErrorMsgNoVDEDataFile = "Отсутствует файл обследований БД VD-Expert";

        /// <summary>
        /// Printed only when no arguments are given; that case ends with exit code 1 and no success
        /// or error line.
        /// </summary>
        private const string HelpMsg = @"Astd3InspDump.exe Astd3Insp.dat [Dump.XXX] [/(txt:xls:xml)] [/(r:s)] [/multi]

   где:
       [in]  Astd3Insp.dat - файл с обследованиями БД VD-Expert;
       [out] Dump.XXX - имя dump-файла, если указано /multi - 
             имя папки. Расширение, в случае с папкой, игнорируется;
       [in]  (/txt или /xls) - формат выводимых данных;
       [in]  (/r или /s) - способ представление экспортируемых типов
                           (i.e. 'SignalTypeUndefined' или '-1');
       [in]  /multi - 'одно обследование в один файл', если не указано -
                      'все обследования в один файл';
";

        private const string InfoMsg = @"*******************************************************************************
*      Программа для вывода содержимого обследований из объектной модели      *
*      БД VD-Expert в файл предложенного формата, (C)Zenledor                *
*******************************************************************************
";
        /// <summary>
        /// Exit codes are 0 for success, 1 for no arguments, 2 for a missing source file, 3 when
        /// the dump method returns false, and 4 for any exception, including the
        /// ApplicationExceptions raised for bad switch combinations. The defaults are TXT format,
        /// STRICT mode and all inspections in one file.
        /// </summary>
        static Int32 Main(string[] args)
        {
            // Gates the final success or error line; it stays false until switch parsing is done,
            // so the no-argument case and exceptions thrown before the output path is worked out
            // print no result line.
            Boolean openConsoleWindow = false;
            Astd3VDInspectionFile ifile = null;
            DUMP_KIND kind = DUMP_KIND.TXT;
            DUMP_TARGET target = DUMP_TARGET.ALL_INSP_TO_ONE_FILE;
            DUMP_MODE mode = DUMP_MODE.STRICT;
            string ext = "txt";
            string message = String.Empty;
            Int32 errCode = 0;
            try
            {
                // Console.Clear throws an IOException when output is redirected; the catch turns
                // that into code 4 with nothing printed.
                Console.Clear();
                Console.WriteLine(InfoMsg);
                if (args.Length == 0)
                {
                    Console.WriteLine(HelpMsg);
                    openConsoleWindow = false;
                    errCode = 1;
                }
                /* проверяет наличие файла-источника */
                else if (!File.Exists(args[0]))
                {
                    Console.WriteLine(Program.ErrorMsgNoVDEDataFile);
                    openConsoleWindow = true;
                    // With openConsoleWindow set, the finally also prints an error line, with an
                    // empty message since nothing has filled it.
                    errCode = 2;
                }
                else
                {
                    String param;
                    // Switches are read from positions 2 to 4, in any order, and from args[1] when
                    // it starts with "/" in place of the output name. A later switch overrides an
                    // earlier one, and unknown switches are ignored.
                    if (args.Length > 1 && args[1].StartsWith("/"))
                    {
                        param = args[1];
                        if (param.ToLower() == "/txt") { kind = DUMP_KIND.TXT; ext = "txt"; }
                        else if (param.ToLower() == "/xml") { kind = DUMP_KIND.XML; ext = "xml"; }
                        else if (param.ToLower() == "/s") mode = DUMP_MODE.STRICT;
                        else if (param.ToLower() == "/r") mode = DUMP_MODE.REGULAR;
                        else if (param.ToLower() == "/multi") target = DUMP_TARGET.ONE_INSP_TO_ONE_FILE;
                    }

                    if (args.Length > 2)
                    {
                        param = args[2];
                        // A leading backslash is turned into slashes, so \xml works like /xml, and
                        // the same holds at the next two positions. An empty argument throws on
                        // param[0] and ends with code 4.
                        if (param[0] == '\\') param = param.Replace('\\', '/');
                        if (param.ToLower() == "/txt") { kind = DUMP_KIND.TXT; ext = "txt"; }
                        else if (param.ToLower() == "/xml") { kind = DUMP_KIND.XML; ext = "xml"; }
                        else if (param.ToLower() == "/s") mode = DUMP_MODE.STRICT;
                        else if (param.ToLower() == "/r") mode = DUMP_MODE.REGULAR;
                        else if (param.ToLower() == "/multi") target = DUMP_TARGET.ONE_INSP_TO_ONE_FILE;
                    }

                    if (args.Length > 3)
                    {
                        param = args[3];
                        if (param[0] == '\\') param = param.Replace('\\', '/');
                        if (param.ToLower() == "/s") mode = DUMP_MODE.STRICT;
                        else if (param.ToLower() == "/r") mode = DUMP_MODE.REGULAR;
                        else if (param.ToLower() == "/txt") { kind = DUMP_KIND.TXT; ext = "txt"; }
                        else if (param.ToLower() == "/xml") { kind = DUMP_KIND.XML; ext = "xml"; }
                        else if (param.ToLower() == "/multi") target = DUMP_TARGET.ONE_INSP_TO_ONE_FILE;
                    }

                    if (args.Length > 4)
                    {
                        param = args[4];
                        if (param[0] == '\\') param = param.Replace('\\', '/');
                        if (param.ToLower() == "/s") mode = DUMP_MODE.STRICT;
                        else if (param.ToLower() == "/r") mode = DUMP_MODE.REGULAR;
                        else if (param.ToLower() == "/txt") { kind = DUMP_KIND.TXT; ext = "txt"; }
                        else if (param.ToLower() == "/xml") { kind = DUMP_KIND.XML; ext = "xml"; }
                        else if (param.ToLower() == "/multi") target = DUMP_TARGET.ONE_INSP_TO_ONE_FILE;
                    }

                    // From here on the finally prints a success or error line.
                    openConsoleWindow = true;

                    /* создаём указатели на файлы назначения */
                    String dumpFile;
                    if (target == DUMP_TARGET.ONE_INSP_TO_ONE_FILE)
                    {
                        // TXT is the default, so /multi works only together with /xml; otherwise
                        // this exception gives code 4.
                        if (kind == DUMP_KIND.TXT) throw new ApplicationException(
                            String.Format("Содержимое - '{0}', может выводиться только в файл.", ext));

                        if (args.Length > 1)
                        {
                            /* если указан путь - он полный */
                            if (args[1].Substring(0, 1) != Path.AltDirectorySeparatorChar.ToString() &&
                                args[1].Substring(0, 1) != Path.DirectorySeparatorChar.ToString())
                            {
                                /* если указан действительно файл - убираем расширение */
                                if (Path.HasExtension(args[1]))
                                {
                                    // args[1] names a folder here, so its extension is stripped:
                                    // out\dump.xml becomes out\dump, and that folder must already
                                    // exist.
                                    dumpFile = Path.Combine(
                                    Path.GetDirectoryName(args[1]),
                                    Path.GetFileNameWithoutExtension(args[1])
                                    );
                                }
                                else
                                {
                                    /* иначе - берем имя целиком */
                                    dumpFile = args[1];
                                }
                            }
                            else
                            {
                                // A second argument starting with a separator, including a switch
                                // such as /xml in that position, sends the files to the source
                                // file's folder.
                                dumpFile = Path.GetDirectoryName(args[0]);
                            }
                        }
                        else
                        {
                            dumpFile = Path.GetDirectoryName(args[0]);
                        }
                        // The folder is only checked, never created, so a missing one ends with
                        // code 4.
                        if (!Directory.Exists(dumpFile))
                            throw new ApplicationException(String.Format("Отсутствует папка для приема файлов\r\n         '{0}'", dumpFile));
                    }
                    else
                    {
                        // With no output name, or a switch in its place, the source path is the
                        // base, so its .dat extension gets replaced below. A name without an
                        // extension gains one, so out\ becomes out.txt.
                        dumpFile = args.Length > 1 && args[1].Substring(0, 1) != "/" ? args[1] : args[0];
                        /* если указан действительно файл */
                        if (Path.HasExtension(dumpFile))
                        {
                            /* проверяем расширение */
                            String type = Path.GetExtension(dumpFile);
                            // Removes the leading dot so the extension can be compared with ext.
                            // With /xml, Astd3Insp.dat becomes Astd3Insp.xml, out.csv becomes
                            // out.csv.xml and dump.xml stays as it is; the comparisons are
                            // case-sensitive.
                            type = type.Remove(0, 1);
                            /* если расширение отличается от выбранного формата */
                            if (type.CompareTo(ext) != 0)
                            {
                                /* если dat меняем, если - иное/не совпадающее - добавляем */
                                if (type.CompareTo("dat") == 0) dumpFile = Path.ChangeExtension(dumpFile, ext);
                                else dumpFile = String.Format("{0}.{1}", dumpFile, ext);
                            }
                        }
                        else
                        {
                            /* если в конце стоит разделитель - удаляем его */
                            if (dumpFile.Substring(dumpFile.Length - 1, 1) == Path.DirectorySeparatorChar.ToString() ||
                                dumpFile.Substring(dumpFile.Length - 1, 1) == Path.AltDirectorySeparatorChar.ToString()
                                ) dumpFile = dumpFile.Remove(dumpFile.Length - 1, 1);
                            /* и добавляем расширение в зависимости от типа */
                            dumpFile = Path.ChangeExtension(dumpFile, ext);
                        }

                        // An existing read-only dump file is made writable so the dump can
                        // overwrite it; setting Normal also clears its other attributes, such as
                        // hidden.
                        if (File.Exists(dumpFile) && (File.GetAttributes(dumpFile) & FileAttributes.ReadOnly) ==
                            FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(dumpFile, FileAttributes.Normal);
                        }
                    }
                    Console.WriteLine();
                    Console.WriteLine("   Файл обследований:\r\n      '{0}'", args[0]);
                    Console.WriteLine("   Разместить содержимое в:\r\n      '{0}'\r\n", dumpFile);
                    Console.WriteLine("   Сохранить содержимое как: '{0}'",ext);
                    Console.WriteLine("   Представление типов:      '{0}'", mode == DUMP_MODE.REGULAR ? "обычное" : "строгое");
                    Console.WriteLine();
                    Console.Write("   Работаем:     ");
                    // The cursor stays hidden until the key wait at the end has returned.
                    Console.CursorVisible = false;
                    ifile = new Astd3VDInspectionFile();
                    // The file is opened for reading. If Open throws, ifile is already assigned,
                    // so the finally still calls Close on it. DumpTXT takes no target because TXT
                    // is allowed only for a single file. A false return from either dump sets code
                    // 3, and its message is shown in the finally.
                    ifile.Open(args[0], E_ASTD3_FILE_OPEN_MODE.OPEN_READ);
                    /* перенаправляем вывод */
                    if (kind == DUMP_KIND.TXT)
                    { if (!ifile.DumpTXT(dumpFile, mode, out message)) { errCode = 3; } }
                    else if (kind == DUMP_KIND.XML)
                    { if (!ifile.DumpXLS(dumpFile, target, mode, out message)) { errCode = 3; } }
                }
            }
            catch (Exception e)
            {
                // Every exception is reported only through its message text, under the single code
                // 4.
                message = e.Message;
                errCode = 4;
            }
            finally
            {
                // The source is closed before the result line is printed, on success and on
                // failure alike.
                if (ifile != null) { ifile.Close(); }
                if (openConsoleWindow)
                {
                    if (errCode != 0) Console.WriteLine(String.Format(" Ошибка! {0}", message));
                    else
                        Console.WriteLine(" Успешно!");
                }
            }
            // Runs after every outcome, the help case included, and blocks until console input is
            // available so the window stays open.
            Console.WriteLine("Нажмите любую клавишу для выхода...");
            Console.Read();
            Console.CursorVisible = true;
            // The error code becomes the process exit code.
            return errCode;
        }
    }
}
