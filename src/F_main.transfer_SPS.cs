/*
 * Copies the branch's recent vehicles and its vehicle journal from the WIN_SPS Visual FoxPro
 * database to the MySQL or SQL Server server chosen by serv_rodz. transfer_SPS first reads the
 * vehicles bought within the last msc months. On one server connection it then reads the newest
 * SSZ_EWID time_rej for this branch and upserts each vehicle into SSZ_AUTA by VIN. Next it reads
 * only the journal entries newer than that time from the still-open source connection and inserts
 * them all into SSZ_EWID, tagged with odz. Progress goes to p_aa and pba, and the finish times go
 * to p_ta1 and p_ta2.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using MySql.Data.MySqlClient;
using System.Data.OleDb;
using System.Data.SqlClient;

using System.IO;

namespace CV_MONITOR
{
    public partial class F_main : Form
    {
        private void transfer_SPS()
        {
            // pojazdy salonu (WIN_SPS: pojazdy) -> SSZ_AUTA, ewidencja jazd (WIN_SPS: ewidencja) -> SSZ_EWID
            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "SPS - START", 0); }

            // lab_fun keeps the vehicle caption for the whole run, including the journal phase,
            // and is hidden again at the end.
            pg0.Visible = false;
            lab_fun.Text = "Salon - pojazdy";
            lab_fun.Visible = true;

            // If SPS.DBC is missing under pth_sps, the method ends before any connection, and
            // neither vehicles nor journal entries are copied.
            string pth = pth_sps + "\\SPS.DBC";
            if (!File.Exists(pth))
            {
                p_aa.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SPS...";
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_SPS", 0); }
                return;
            }

            DataTable t = new DataTable();
            // t holds the vehicles and t2 the journal entries; each is shown in grid_k in turn.
            DataTable t2 = new DataTable();

            // Vehicle cut-off is now minus msc months as a short date string; msc 6, for example,
            // keeps vehicles whose data_zak falls after the date six months back. The string is
            // embedded in a FoxPro {^...} date literal below.
            string m1 = DateTime.Now.AddMonths(-Convert.ToInt16(msc)).ToShortDateString();

            //połączenie z bazą VF
            OleDbConnection cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth);
            OleDbDataAdapter d = new OleDbDataAdapter();
            cn.Open();
            // Returns with nothing done when the source connection is not Open.
            if (cn.State != System.Data.ConnectionState.Open)
            {
                return;
            }

            string sql = "SELECT pozycja, nr_podw, nr_komis, marka, model, wersja, status, data_zak, data_spr, klasa, inf_dod FROM pojazdy WHERE data_zak>{^" + m1 + "}";
            d.SelectCommand = new OleDbCommand(sql, cn);
            try
            {
                // A failed read is only logged; the run goes on, and the journal step below still
                // runs.
                d.Fill(t);
            }
            catch
            {
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu listy pojazdów z SPS", 0); }
            }

            grid_k.DataSource = t;
            lab_info.Text = t.Rows.Count.ToString();
            this.Refresh();

            //aktualizacja bazy danych
            p_aa.Text = "aktualizacja danych na serwerze...";
            p_aa.Refresh();
            pba.Minimum = 0;
            // Value is set before i is incremented, so it spans 0 to Count-1, and skipped rows
            // still move the bar; the journal phase reuses the bar the same way.
            pba.Maximum = t.Rows.Count;

            int i = 0;
            string vin = "";
            int ile = 0;
            int ile_zap = 0;
            int ile_bl = 0;
            // Lower bound for the journal. If the server has no entries for this branch, or the
            // query fails, it stays at 1 January 1900 and every journal entry in WIN_SPS is
            // copied.
            DateTime ost_rej = new DateTime(1900, 1, 1);

            // bez vin i odz_zak przy UPDATE; opis_N, stat_uN, stat_hN bez zmian
            string sql_ins = "INSERT INTO SSZ_AUTA (vin, oddzial, marka, model, wersja, status, data_zak, odz_zak, data_spr, odz_spr, klasa, nr_kom, inf_dod) VALUES (" +
                "@vin, @odz, @marka, @model, @wersja, @status, @data_zak, @odz, @data_spr, @odz_spr, @klasa, @nr_kom, @inf_dod)";
            // INSERT writes odz twice, as oddzial and as odz_zak, so odz_zak keeps the branch that
            // first sent the vehicle. UPDATE keys on vin and sets oddzial to the current branch.
            string sql_upd = "UPDATE SSZ_AUTA SET oddzial=@odz, marka=@marka, model=@model, wersja=@wersja, status=@status, data_zak=@data_zak, " +
                "data_spr=@data_spr, odz_spr=@odz_spr, klasa=@klasa, nr_kom=@nr_kom, inf_dod=@inf_dod WHERE vin=@vin";

            //RODZAJ SERWERA: MYSQL
            if (serv_rodz == "MYSQL")
            {
                MySqlConnection cn_ms = new MySqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    //ostatni wpis ewidencji oddziału
                    sql = "SELECT MAX(time_rej) FROM SSZ_EWID WHERE oddzial=@odz";
                    MySqlCommand cmd_ms = new MySqlCommand(sql, cn_ms);
                    cmd_ms.Parameters.AddWithValue("@odz", odz);
                    try
                    {
                        // MAX gives NULL when the branch has no entries; converting it throws, and
                        // the empty catch leaves ost_rej at its default. The value is read here
                        // because the journal query later depends on it.
                        ost_rej = Convert.ToDateTime(cmd_ms.ExecuteScalar());
                    }
                    catch
                    {
                    }

                    for (int y = 0; y < t.Rows.Count; y++)
                    {
                        pba.Value = i;
                        i++;
                        DataRow r = t.Rows[y];

                        vin = r["nr_podw"].ToString().Replace("'", "`").Trim();
                        // Only 17-character identifiers, after quote replacement and trim, are
                        // sent; shorter, longer or empty nr_podw values are skipped.
                        if (vin.Length != 17) { continue; }

                        p_aa.Text = "Aktualizacja bazy zdalnej - pojazd: " + vin + "  (" + (t.Rows.Count - i).ToString() + ")";
                        p_aa.Refresh();

                        sql = "SELECT COUNT(*) FROM SSZ_AUTA WHERE vin=@vin";
                        cmd_ms = new MySqlCommand(sql, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@vin", vin);
                        try
                        {
                            // A failed count is treated as zero, so the vehicle is sent with the
                            // INSERT statement.
                            ile = Convert.ToInt32(cmd_ms.ExecuteScalar());
                        }
                        catch
                        {
                            ile = 0;
                        }

                        //INSERT lub UPDATE
                        cmd_ms = new MySqlCommand(ile == 0 ? sql_ins : sql_upd, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@vin", vin);
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        cmd_ms.Parameters.AddWithValue("@marka", r["marka"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@model", r["model"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@wersja", r["wersja"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@status", r["status"].ToString().Trim());
                        // data_zak and data_spr are passed as the raw column values, without
                        // conversion.
                        cmd_ms.Parameters.AddWithValue("@data_zak", r["data_zak"]);
                        cmd_ms.Parameters.AddWithValue("@data_spr", r["data_spr"]);
                        // odz_spr gets the branch code only when data_spr came back as a DateTime;
                        // otherwise an empty string is stored.
                        cmd_ms.Parameters.AddWithValue("@odz_spr", r["data_spr"] is DateTime ? odz : "");
                        cmd_ms.Parameters.AddWithValue("@klasa", r["klasa"].ToString().Trim());
                        // nr_komis is converted outside any try, so a value that cannot become a
                        // long throws out of transfer_SPS.
                        cmd_ms.Parameters.AddWithValue("@nr_kom", Convert.ToInt64(r["nr_komis"]));
                        cmd_ms.Parameters.AddWithValue("@inf_dod", r["inf_dod"].ToString().Replace("'", "`").Trim());
                        try
                        {
                            cmd_ms.ExecuteNonQuery();
                            // ile_zap counts successful inserts only; failed statements add to
                            // ile_bl.
                            if (ile == 0) { ile_zap++; }
                        }
                        catch
                        {
                            ile_bl++;
                        }
                    }
                }
                cn_ms.Close();
            }
            //end RODZAJ SERWERA: MYSQL
            else
            {
                // Same steps as the MySQL branch, through SqlClient, for any serv_rodz other than
                // MYSQL.
                SqlConnection cn_ms = new SqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    //ostatni wpis ewidencji oddziału
                    sql = "SELECT MAX(time_rej) FROM SSZ_EWID WHERE oddzial=@odz";
                    SqlCommand cmd_ms = new SqlCommand(sql, cn_ms);
                    cmd_ms.Parameters.AddWithValue("@odz", odz);
                    try
                    {
                        ost_rej = Convert.ToDateTime(cmd_ms.ExecuteScalar());
                    }
                    catch
                    {
                    }

                    for (int y = 0; y < t.Rows.Count; y++)
                    {
                        pba.Value = i;
                        i++;
                        DataRow r = t.Rows[y];

                        vin = r["nr_podw"].ToString().Replace("'", "`").Trim();
                        if (vin.Length != 17) { continue; }

                        p_aa.Text = "Aktualizacja bazy zdalnej - pojazd: " + vin + "  (" + (t.Rows.Count - i).ToString() + ")";
                        p_aa.Refresh();

                        sql = "SELECT COUNT(*) FROM SSZ_AUTA WHERE vin=@vin";
                        cmd_ms = new SqlCommand(sql, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@vin", vin);
                        try
                        {
                            ile = Convert.ToInt32(cmd_ms.ExecuteScalar());
                        }
                        catch
                        {
                            ile = 0;
                        }

                        //INSERT lub UPDATE
                        cmd_ms = new SqlCommand(ile == 0 ? sql_ins : sql_upd, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@vin", vin);
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        cmd_ms.Parameters.AddWithValue("@marka", r["marka"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@model", r["model"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@wersja", r["wersja"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@status", r["status"].ToString().Trim());
                        cmd_ms.Parameters.AddWithValue("@data_zak", r["data_zak"]);
                        cmd_ms.Parameters.AddWithValue("@data_spr", r["data_spr"]);
                        cmd_ms.Parameters.AddWithValue("@odz_spr", r["data_spr"] is DateTime ? odz : "");
                        cmd_ms.Parameters.AddWithValue("@klasa", r["klasa"].ToString().Trim());
                        cmd_ms.Parameters.AddWithValue("@nr_kom", Convert.ToInt64(r["nr_komis"]));
                        cmd_ms.Parameters.AddWithValue("@inf_dod", r["inf_dod"].ToString().Replace("'", "`").Trim());
                        try
                        {
                            cmd_ms.ExecuteNonQuery();
                            if (ile == 0) { ile_zap++; }
                        }
                        catch
                        {
                            ile_bl++;
                        }
                    }
                }
                cn_ms.Close();
            }
            //end RODZAJ SERWERA: MS_SQL

            //ewidencja jazd: wpisy nowsze niż ostatni wpis oddziału na serwerze
            string pola = "time_rej, user_rej, prac_rej, pozycja, nr_rej, vin, data, data_po, cel_wyj, trasa_od, trasa_do, licznik, ilosc_km, " +
                "licznik_po, paliwo, paliwo_po, typ_kier, kod_kier, kier_opis, time_upd, user_upd, prac_upd, uwagi";
            // The source connection opened for vehicles is reused here and closed only afterwards,
            // so the journal is read with the ost_rej taken from the server. ORDER BY time_rej
            // sends the entries oldest first.
            sql = "SELECT " + pola + " FROM ewidencja WHERE time_rej>? ORDER BY time_rej";
            d.SelectCommand = new OleDbCommand(sql, cn);
            // OLE DB binds ? placeholders by position, so the parameter name does not matter;
            // exactly one value is supplied.
            d.SelectCommand.Parameters.AddWithValue("time_rej", ost_rej);
            try
            {
                d.Fill(t2);
            }
            catch
            {
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu ewidencji z SPS", 0); }
            }
            cn.Close();

            grid_k.DataSource = t2;
            lab_info.Text = t2.Rows.Count.ToString();
            this.Refresh();

            p_aa.Text = "ewidencja - aktualizacja danych na serwerze...";
            p_aa.Refresh();
            pba.Maximum = t2.Rows.Count;
            i = 0;
            // Placeholder names come from pola by putting @ before each name, so "time_rej,
            // user_rej" becomes "@time_rej, @user_rej". Because t2 was filled from the same column
            // list, each t2 column matches one placeholder, and @odz fills oddzial.
            sql = "INSERT INTO SSZ_EWID (" + pola + ", oddzial) VALUES (@" + pola.Replace(", ", ", @") + ", @odz)";

            //RODZAJ SERWERA: MYSQL
            if (serv_rodz == "MYSQL")
            {
                MySqlConnection cn_ms = new MySqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    for (int y = 0; y < t2.Rows.Count; y++)
                    {
                        pba.Value = i;
                        i++;
                        MySqlCommand cmd_ms = new MySqlCommand(sql, cn_ms);
                        foreach (DataColumn c in t2.Columns)
                        {
                            // Each t2 column value is passed exactly as it came from WIN_SPS.
                            cmd_ms.Parameters.AddWithValue("@" + c.ColumnName, t2.Rows[y][c]);
                        }
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        try
                        {
                            cmd_ms.ExecuteNonQuery();
                            // Each successful journal insert adds to ile_zap, which still holds
                            // the vehicle insert count, so the logged figures cover both phases.
                            ile_zap++;
                        }
                        catch
                        {
                            ile_bl++;
                        }
                    }
                }
                cn_ms.Close();
            }
            //end RODZAJ SERWERA: MYSQL
            else
            {
                SqlConnection cn_ms = new SqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    for (int y = 0; y < t2.Rows.Count; y++)
                    {
                        pba.Value = i;
                        i++;
                        SqlCommand cmd_ms = new SqlCommand(sql, cn_ms);
                        foreach (DataColumn c in t2.Columns)
                        {
                            cmd_ms.Parameters.AddWithValue("@" + c.ColumnName, t2.Rows[y][c]);
                        }
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        try
                        {
                            cmd_ms.ExecuteNonQuery();
                            ile_zap++;
                        }
                        catch
                        {
                            ile_bl++;
                        }
                    }
                }
                cn_ms.Close();
            }
            //end RODZAJ SERWERA: MS_SQL

            if (ile_zap != 0 && log) { Moje_funkcje.zap_linia(log_pth, log_plk, "zapisano nowych rekordów: " + ile_zap.ToString() + ", Błędy: " + ile_bl.ToString(), 0); }

            // Resets the bar, and p_ta1 records the finish time.
            pba.Value = 0;
            p_ta1.Text = DateTime.Now.ToString();

            // p_ta2 is set to now plus rta minutes only when rta is positive; otherwise it keeps
            // its earlier text.
            if (Convert.ToInt32(rta) > 0)
            {
                p_ta2.Text = DateTime.Now.AddMinutes(Convert.ToInt32(rta)).ToString();
            }

            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "SPS - STOP", 0); }

            p_aa.Text = "zakończono...";
            lab_fun.Visible = false;
            this.Refresh();
        }
    }
}
