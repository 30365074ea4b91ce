/*
 * Counts the files in a directory that match a filter and were last written today, then reports
 * OK, WARNING, CRITICAL or UNKNOWN with exit code 0, 1, 2 or 3. Main reads path, filter and two
 * thresholds into static fields and then calls MainFiles. MainFiles queries the files and asks
 * Check to classify the count against those thresholds.
 */
using System;
using System.Linq;
using System.IO;

namespace check_files_new
{
    class Program
    {
        /// <summary>
        /// Set once by Main, then read by MainFiles and Check.
        /// </summary>
        static string path;
        static string filter;
        static int warn, crit;

        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                ShowHelp();
                // Environment.Exit ends the process, so the parsing below never runs without a
                // path.
                Environment.Exit(3);
            }

            try
            {
                path = args[0];
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine("=========");
                ShowHelp();
                Environment.Exit(3);
            }

            try
            {
                // With only one argument, args[1] throws and the process exits with 3.
                filter = args[1];
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine("=========");
                ShowHelp();
                Environment.Exit(3);
            }

            try
            {
                // A missing or non-numeric third argument falls back to a warning threshold of 3.
                warn = Convert.ToInt32(args[2]);
            }
            catch (Exception)
            {
                warn = 3;
            }

            try
            {
                // Likewise the critical threshold defaults to 4.
                crit = Convert.ToInt32(args[3]);
            }
            catch (Exception)
            {
                crit = 4;
            }

            MainFiles();

        }

        static void MainFiles()
        {
            DateTime to_date = DateTime.Now;
            int exitCode = 3;
            // These defaults remain when anything below throws: the exception message prints
            // first, then this UNKNOWN line, with exit code 3.
            string result = "UNKNOWN: exception in application";

            try
            {
                var directory = new DirectoryInfo(path);
                // Each Count and ElementAt call re-runs this query and rescans the directory.
                // ElementAt(0) is the most recently accessed of today's files.
                var files = from file in directory.GetFiles(filter)
                            where file.LastWriteTime.Date == to_date.Date
                            orderby file.LastAccessTime descending
                            select file;

                switch (Check(files.Count()))
                {
                    case "OK":
                        result = string.Format("OK: {0} files ({1}: {2})", files.Count(), files.ElementAt(0).Name, files.ElementAt(0).LastAccessTime);
                        exitCode = 0;
                        break;
                    case "UNKNOWN":
                        result = "UNKNOWN: No files found";
                        exitCode = 3;
                        break;
                    case "WARNING":
                        result = string.Format("WARNING: {0} files ({1}: {2})", files.Count(), files.ElementAt(0).Name, files.ElementAt(0).LastAccessTime);
                        exitCode = 1;
                        break;
                    case "CRITICAL":
                        result = string.Format("CRITICAL: {0} files ({1}: {2})", files.Count(), files.ElementAt(0).Name, files.ElementAt(0).LastAccessTime);
                        exitCode = 2;
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            Console.WriteLine(result);
            Environment.Exit(exitCode);

        }

        static void ShowHelp()
        {
            Console.WriteLine("need aargument, format: path filter warn crit");
            Console.WriteLine("exp: C:/runpos/log runpos*.log 3 4");
        }

        /// <summary>
        /// With warn 3 and crit 4, a count of 0 gives UNKNOWN, 2 gives OK, 3 gives WARNING and 5
        /// gives CRITICAL. When crit is not above warn, every nonzero count from warn upward is
        /// CRITICAL.
        /// </summary>
        static string Check(int cntFiles)
        {
            string result = "OK";

            if (cntFiles == 0)
            {
                result = "UNKNOWN";
            }
            else if (cntFiles > 0 && cntFiles < warn)
            {
                result = "OK";
            }
            else if (cntFiles >= warn && cntFiles < crit)
            {
                result = "WARNING";
            }
            else
            {
                result = "CRITICAL";
            }

            return result;
        }
    }
}
