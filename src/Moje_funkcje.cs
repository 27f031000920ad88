/*
 * Appends timestamped text lines to a log file named by a folder and file name, optionally
 * recreating the file first or echoing its whole contents to the console afterwards.
 */
using System;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;

using System.IO; 
using System.Security.Principal; 
using System.Security.Cryptography; 

using System.Windows.Forms; 

namespace CV_MONITOR
{
    class Moje_funkcje
    {

        /// <summary>
        /// tp_open picks the mode: 1 truncates and starts the file anew, -1 writes the entry and
        /// then prints the file line by line, and any other value appends (creating the file if
        /// absent).
        /// </summary>
        public static void zap_linia(string pth, string plt, string tx, int tp_open = 0)
        {
            string nm_tx = "", in_tx = "";
            string r_tx = "\r\n";
            // Curly braces become angle brackets, so "{x}" is written as "<x>".
            tx = tx.Replace("{", "<").Replace("}", ">");
            nm_tx = pth + "\\" + plt;

            byte[] bfb;

            if (File.Exists(nm_tx) == false || tp_open == 1)
            {
                // plig nie istnieje - tworzymy go i piszemy pierwszą linię
                using (FileStream fs4 = File.Create(nm_tx))
                {
                    tx = DateTime.Now.ToString() + " - " + tx + r_tx;
                    bfb = new UTF8Encoding(true).GetBytes(tx);
                    fs4.Write(bfb, 0, bfb.Length);
                    fs4.Close();
                }
            }
            else
            {
                // plik istnieje - wpisujemy następną linię
                tx = "\n" + DateTime.Now + " - " + tx + r_tx;
                // Appended entries start with "\n" after the previous entry's "\r\n", so the file
                // holds "\r\n\n" between entries.
                StreamWriter sw2 = File.AppendText(nm_tx);
                sw2.Write(tx, 0, tx.Length);
                sw2.Close();
            }
            // odczyt pliku linia po linii
            if (File.Exists(nm_tx) && tp_open == -1)
            {
                // This runs after the write, so the printed contents include the entry just added.
                Console.WriteLine("Zawartość TRACE_INFO:");
                StreamReader srt2 = File.OpenText(nm_tx);
                while ((in_tx = srt2.ReadLine()) != null)
                {
                    Console.WriteLine(in_tx);
                }
                srt2.Close();
            }
            else if (tp_open == -1)
            {
                Console.WriteLine("Niestety nie było pliku: " + pth + " który możnaby odczytać");
            }
        }

    }
}
