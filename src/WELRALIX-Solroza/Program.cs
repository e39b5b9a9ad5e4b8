/*
 * Downloads one .udp file for a given year and week into a Udp folder under the working directory.
 * Main checks the three arguments and creates the folder. LoadUdpFromServer then downloads from
 * base URL plus year/week/file, but only when a connectivity probe succeeds. Environment variables
 * can override both the base and probe URLs.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;

namespace WV_Solroza
{
    public class Program
    {
        static void Main(string[] args)
        {
            // Any other argument count ends the program without output.
            if (args.Count() == 3)
            {
                string sFileName = args[0];
                string sYear = args[1];
                string sWeek = args[2];

                if (IsDigitsOnly(sYear) && IsDigitsOnly(sWeek) && sFileName.EndsWith(".udp"))
                {
                    string sLocalUploadFolder = System.IO.Directory.GetCurrentDirectory() + "\\Udp\\";
                    if (!Directory.Exists(sLocalUploadFolder))
                    {
                        Directory.CreateDirectory(sLocalUploadFolder);
                    }

                    LoadUdpFromServer(sFileName, sYear, sWeek, sLocalUploadFolder);
                }
            }
        }

        public static void LoadUdpFromServer(string sFileName, string sYear, string sWeek, string sLocalSavePath)
        {
            string sBaseUrl = Environment.GetEnvironmentVariable("SOLROZA_BASE_URL") ?? "https://downloads.example/nl/";
            string sDownloadUrl = null;

            string sLocalSaveUdpFile = Path.Combine(sLocalSavePath, sFileName);

            try
            {
                // With year "19", week "5" and file "a.udp", the download URL becomes the base
                // followed by "19/5/a.udp".
                sBaseUrl += sYear + "/" + sWeek + "/";

                using (WebClient webClient = new WebClient())
                {
                    // When the probe fails nothing is downloaded and no error is raised.
                    if (CheckForInternetConnection())
                    {
                        sDownloadUrl = sBaseUrl + sFileName;
                        webClient.DownloadFile(sDownloadUrl, sLocalSaveUdpFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Download exceptions reach Main, which has no handler, so they end the program.
                throw (ex);
            }
        }

        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    // Opening the stream counts as online; any exception makes the result false.
                    using (client.OpenRead(Environment.GetEnvironmentVariable("SOLROZA_CHECK_URL") ?? "http://clients3.google.com/generate_204"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        private static bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                // Only ASCII digits pass, and an empty string returns true because the loop never
                // runs.
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
