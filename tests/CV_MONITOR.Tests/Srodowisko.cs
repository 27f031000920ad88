/*
 * Sets up one branch for a test and runs CV_MONITOR against it. The constructor finds the
 * repository by walking up from the build folder, runs stubs/dane.sh to put the sample local
 * databases into a fresh temp folder, copies the built program into folder/app and drops every SSZ
 * table from the MySQL database. It also presets settings so that no job runs. Changes to
 * ustawienia only take effect at the next Start, which writes them into the program's config
 * before launching it under Mono. Serwer and Ile query MySQL, Lokalnie queries the SQLite files
 * directly, and Dispose removes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mono.Data.Sqlite;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CV_MONITOR.Tests
{
    // Oddział pod testem: dane przykładowe (stubs/dane.sh) w folderze tymczasowym, pusta baza centralna
    // i CV_MONITOR.exe uruchamiany pod Mono (MONO_IOMAP=all) z własnym plikiem ustawień, jak w oddziale.
    public class Srodowisko : IDisposable
    {
        /// <summary>
        /// Used for both the cleanup in the constructor and every Serwer call, so a local MySQL
        /// server with this database and user must exist.
        /// </summary>
        public const string Polaczenie = "Server=localhost; Database=cv_monitor; Uid=cv_monitor; Pwd=cv_monitor;";
        public readonly string folder = Path.Combine(Path.GetTempPath(), "cv_test_" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> ustawienia = new Dictionary<string, string>();
        /// <summary>
        /// The test build folder, which holds CV_MONITOR.exe, its dlls and the
        /// CV_MONITOR.exe.config that Start uses as a template.
        /// </summary>
        private readonly string bin = AppDomain.CurrentDomain.BaseDirectory;

        public Srodowisko()
        {
            string repo = bin;
            // Trailing '/' is trimmed first because GetDirectoryName would otherwise only strip
            // the separator and return the same folder.
            while (!File.Exists(Path.Combine(repo, "stubs", "dane.sh"))) { repo = Path.GetDirectoryName(repo.TrimEnd('/')); }
            Directory.CreateDirectory(Path.Combine(folder, "app"));
            // Waits for the script so that the sample databases exist before the program is copied
            // and started.
            Proces("bash", "\"" + Path.Combine(repo, "stubs", "dane.sh") + "\" \"" + folder + "\"").WaitForExit();
            foreach (string f in Directory.GetFiles(bin, "*.dll").Concat(new[] { Path.Combine(bin, "CV_MONITOR.exe") }))
            {
                File.Copy(f, Path.Combine(folder, "app", Path.GetFileName(f)));
            }
            using (MySqlConnection cn = new MySqlConnection(Polaczenie))
            {
                cn.Open();
                // Leaves the central database with no SSZ tables, so each test starts empty and
                // the program has to create them at start.
                foreach (string t in Lista(cn, "SHOW TABLES LIKE 'SSZ%'")) { new MySqlCommand("DROP TABLE " + t, cn).ExecuteNonQuery(); }
            }
            // RepTime -1 keeps every job off; tests switch single jobs to 0 (run once, then close)
            // or 1 (timer).
            foreach (string k in new[] { "ODB", "MGZ", "SRV", "SPS", "KST" }) { ustawienia["RepTime" + k] = "-1"; }
            foreach (string k in new[] { "MGZ", "SRV", "SPS" }) { ustawienia["Path" + k] = Path.Combine(folder, "WIN_" + k); }
            ustawienia["Stop_23"] = "NIE";
        }

        // start programu; czas = np. "2026-12-10 23:00:30" uruchamia go przez faketime
        public Process Start(string czas = null)
        {
            // Loads the config from bin on every start, so it always begins from the original
            // values. Only keys that already have an add element are changed; other dictionary
            // entries are ignored.
            XDocument cfg = XDocument.Load(Path.Combine(bin, "CV_MONITOR.exe.config"));
            foreach (XElement e in cfg.Descendants("add").Where(e => ustawienia.ContainsKey((string)e.Attribute("key"))))
            {
                e.SetAttributeValue("value", ustawienia[(string)e.Attribute("key")]);
            }
            cfg.Save(Path.Combine(folder, "app", "CV_MONITOR.exe.config"));
            string exe = "\"" + Path.Combine(folder, "app", "CV_MONITOR.exe") + "\"";
            // faketime gives the mono process the given clock time while the test itself keeps the
            // real time.
            return czas == null ? Proces("mono", exe) : Proces("faketime", "\"" + czas + "\" mono " + exe);
        }

        // uruchomienie, w którym każda praca z RepTime 0 wykonuje się raz, po czym okno się zamyka
        public void Uruchom()
        {
            Process p = Start();
            // Waits 120000 ms, which is two minutes. A hung program is killed so that Dispose can
            // delete the folder and the next test is not blocked.
            bool koniec = p.WaitForExit(120000);
            if (!koniec) { p.Kill(); }
            Assert.True(koniec, "program nie zamknął okna");
        }

        private Process Proces(string plik, string argumenty)
        {
            ProcessStartInfo psi = new ProcessStartInfo(plik, argumenty) { WorkingDirectory = folder, UseShellExecute = false };
            // Makes Mono accept '\' as a separator and match file names regardless of case, which
            // the program's Windows paths need. With folder as the working directory, the log
            // lands under folder/c:.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        /// <summary>
        /// Returns an empty string until the program has written its log, so tests can poll with
        /// Contains from the start.
        /// </summary>
        public string Log { get { string f = Path.Combine(folder, "c:", "cv_log", "cv_log.txt"); return File.Exists(f) ? File.ReadAllText(f) : ""; } }

        public object Serwer(string sql)
        {
            using (MySqlConnection cn = new MySqlConnection(Polaczenie))
            {
                cn.Open();
                return new MySqlCommand(sql, cn).ExecuteScalar();
            }
        }

        /// <summary>
        /// COUNT results arrive boxed, so they are converted to long for comparison.
        /// </summary>
        public long Ile(string sql) { return Convert.ToInt64(Serwer(sql)); }

        // baza lokalna VFP (zastępstwo: SQLite), np. Lokalnie("WIN_SPS/SPS.DBC", "SELECT ...")
        public object Lokalnie(string dbc, string sql)
        {
            using (SqliteConnection cn = new SqliteConnection("Data Source=" + Path.Combine(folder, dbc)))
            {
                cn.Open();
                return new SqliteCommand(sql, cn).ExecuteScalar();
            }
        }

        private static List<string> Lista(MySqlConnection cn, string sql)
        {
            List<string> l = new List<string>();
            using (MySqlDataReader r = new MySqlCommand(sql, cn).ExecuteReader()) { while (r.Read()) { l.Add(r.GetString(0)); } }
            return l;
        }

        public void Dispose()
        {
            // Removes the sample data, the copied program and the log together.
            Directory.Delete(folder, true);
        }
    }
}
