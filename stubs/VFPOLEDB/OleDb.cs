// ZASTĘPSTWO (stub) dostawcy VFPOLEDB dla pracy poza Windows (Mono na Linuksie).
// VFPOLEDB działa tylko w Windows, a System.Data.OleDb w Mono nie jest zaimplementowany.
// Te klasy zastępują System.Data.OleDb w programie (dołączane w CV_MONITOR.csproj tylko poza Windows)
// i przekazują pracę do Mono.Data.Sqlite: plik .DBC wskazany w "Data Source" jest bazą SQLite
// z tabelami tego kontenera VFP (dane przykładowe: stubs/dane, skrypt stubs/dane.sh).
// Tylko składowe, których używa program.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection baza;

        // "Provider=VFPOLEDB.1;Data Source=c:\...\XXX.DBC" - ścieżka z "\" zamienionym na "/"
        public OleDbConnection(string polaczenie)
        {
            string plik = polaczenie.Substring(polaczenie.IndexOf("Data Source=") + 12).Replace('\\', '/');
            baza = new SqliteConnection("Data Source=" + plik + ";FailIfMissing=True");
        }

        public ConnectionState State { get { return baza.State; } }
        public void Open() { baza.Open(); }
        public void Close() { baza.Close(); }
    }

    public class OleDbParameterCollection
    {
        // parametry "?" wiązane w kolejności dodania, nazwy bez znaczenia
        internal readonly List<object> wartosci = new List<object>();
        public void AddWithValue(string nazwa, object wartosc) { wartosci.Add(wartosc ?? DBNull.Value); }
    }

    public class OleDbCommand
    {
        private readonly string sql;
        private readonly OleDbConnection polaczenie;
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbCommand(string sql, OleDbConnection polaczenie)
        {
            this.sql = sql;
            this.polaczenie = polaczenie;
        }

        // data VFP {^2026/11/05} (separator "/", "." lub "-") -> data SQLite '2026-11-05'
        internal SqliteCommand Polecenie()
        {
            string s = Regex.Replace(sql, @"\{\^(\d{4})[/.-](\d{2})[/.-](\d{2})\}", "'$1-$2-$3'");
            SqliteCommand cmd = new SqliteCommand(s, polaczenie.baza);
            foreach (object w in Parameters.wartosci)
            {
                cmd.Parameters.Add(new SqliteParameter { Value = w });
            }
            return cmd;
        }

        public object ExecuteScalar() { using (SqliteCommand cmd = Polecenie()) { return cmd.ExecuteScalar(); } }
        public int ExecuteNonQuery() { using (SqliteCommand cmd = Polecenie()) { return cmd.ExecuteNonQuery(); } }
    }

    public class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        public OleDbDataAdapter() { }
        public OleDbDataAdapter(string sql, OleDbConnection polaczenie) { SelectCommand = new OleDbCommand(sql, polaczenie); }

        // jak adaptery ADO.NET: zamknięte połączenie otwiera i po odczycie zamyka
        public int Fill(DataTable tabela)
        {
            using (SqliteCommand cmd = SelectCommand.Polecenie())
            using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
            {
                return da.Fill(tabela);
            }
        }
    }
}
