/*
 * Copies the branch's customer list from the WIN_MGZ Visual FoxPro database into the shared
 * SSZ_ODBIORCY table, on the MySQL or SQL Server server chosen by serv_rodz. transfer_ODB reads
 * every odbiorcy row through OLE DB into a DataTable and shows it in grid_k. It then walks the
 * rows on one server connection, checks per row whether a record with the same digit-only NIP
 * exists, and issues the matching INSERT or UPDATE. It reads the form fields pth_mgz, odz, cs,
 * serv_rodz and rto. Progress goes to p_ao and pbo; the finish time, and the finish time plus rto
 * minutes, go to p_to1 and p_to2.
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
        private void transfer_ODB()
        {
            // odbiorcy oddziału (WIN_MGZ: odbiorcy) -> SSZ_ODBIORCY, wspólny rekord po NIP (nip_0),
            // a w nim kolumny tego oddziału: kod_N, saldo_N, zalega_N, data_upd_N, blokada_N
            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "ODB - START", 0); }

            // pg0 is hidden and lab_fun names the current step while the transfer runs; lab_fun is
            // hidden again at the end.
            pg0.Visible = false;
            lab_fun.Text = "Odbiorcy";
            lab_fun.Visible = true;

            // The WIN_MGZ database container is expected directly under pth_mgz; if it is missing,
            // the method stops before opening any connection and leaves p_to1 and p_to2 untouched.
            string pth = pth_mgz + "\\MGZ.DBC";
            if (!File.Exists(pth))
            {
                p_ao.Text = "w podanej lokalizacji nie znaleziono systemu WIN_MGZ...";
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_MGZ", 0); }
                return;
            }

            DataTable t = new DataTable();

            //połączenie z bazą VF
            OleDbConnection cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth);
            OleDbDataAdapter d = new OleDbDataAdapter();
            // If the connection is not Open after Open returns, the method returns without reading
            // or writing anything.
            cn.Open();
            if (cn.State != System.Data.ConnectionState.Open)
            {
                return;
            }

            string sql = "SELECT kod, nazwa, nip, nazwa_1, nazwa_2, nazwa_3, nazwa_4, saldo, zalega, blokada FROM odbiorcy";
            d.SelectCommand = new OleDbCommand(sql, cn);
            try
            {
                // A read failure is only logged; the method carries on with whatever t holds, so
                // an empty table gives a run with no server writes.
                d.Fill(t);
            }
            catch
            {
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu listy odbiorców z MGZ", 0); }
            }
            // The source connection is closed before the server work starts, since everything
            // needed is now in t.
            cn.Close();

            // The rows read are shown in grid_k and their count in lab_info before any server
            // write.
            grid_k.DataSource = t;
            lab_info.Text = t.Rows.Count.ToString();
            this.Refresh();

            //aktualizacja bazy danych
            p_ao.Text = "aktualizacja danych na serwerze...";
            p_ao.Refresh();
            pbo.Minimum = 0;
            // The bar spans 0 to the row count; inside the loop Value is set before i is
            // incremented, so it runs 0 to Count-1, and skipped rows still advance it.
            pbo.Maximum = t.Rows.Count;

            int i = 0;
            string nip = "";
            string nip_0 = "";
            int ile = 0;
            int ile_zap = 0;
            int ile_bl = 0;
            // Taken once, so every row written in this run gets the same data_rej, data_upd and
            // branch data_upd_ timestamp.
            DateTime teraz = DateTime.Now;

            // tylko kolumny tego oddziału, jak "stan_" + odz w transfer_MGZ
            string sql_ins = "INSERT INTO SSZ_ODBIORCY (nazwa, nip, nazwa_1, nazwa_2, nazwa_3, nazwa_4, nip_0, data_rej, data_upd, oddzial, " +
                "kod_" + odz + ", saldo_" + odz + ", zalega_" + odz + ", data_upd_" + odz + ", blokada_" + odz + ") VALUES (" +
                "@nazwa, @nip, @nazwa_1, @nazwa_2, @nazwa_3, @nazwa_4, @nip_0, @data, @data, @odz, @kod, @saldo, @zalega, @data, @blokada)";
            // Both statements name only this branch's columns, built from odz; with odz "3", for
            // example, they write kod_3, saldo_3, zalega_3, data_upd_3 and blokada_3. UPDATE keys
            // on nip_0 and leaves nazwa, nip and the other branches' columns as they are, while
            // INSERT also fills the shared name and NIP fields and oddzial.
            string sql_upd = "UPDATE SSZ_ODBIORCY SET kod_" + odz + "=@kod, saldo_" + odz + "=@saldo, zalega_" + odz + "=@zalega, " +
                "blokada_" + odz + "=@blokada, data_upd_" + odz + "=@data, data_upd=@data WHERE nip_0=@nip_0";

            //RODZAJ SERWERA: MYSQL
            if (serv_rodz == "MYSQL")
            {
                MySqlConnection cn_ms = new MySqlConnection(cs);
                cn_ms.Open();
                // If the server connection does not open, the loop is skipped, no counts are
                // logged, and the finish times are still set below.
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    for (int y = 0; y < t.Rows.Count; y++)
                    {
                        pbo.Value = i;
                        i++;
                        DataRow r = t.Rows[y];

                        nip = r["nip"].ToString().Trim();
                        // nip_0 keeps only the digits of the NIP, so "PL 123-456-78-90" becomes
                        // "1234567890"; rows whose NIP has no digits are skipped, and source rows
                        // with the same digits all land on one server record.
                        nip_0 = new string(nip.Where(char.IsDigit).ToArray());
                        if (nip_0.Length == 0) { continue; }

                        p_ao.Text = "Aktualizacja bazy zdalnej - odbiorca: " + r["kod"].ToString() + "  (" + (t.Rows.Count - i).ToString() + ")";
                        p_ao.Refresh();

                        sql = "SELECT COUNT(*) FROM SSZ_ODBIORCY WHERE nip_0=@nip_0";
                        MySqlCommand cmd_ms = new MySqlCommand(sql, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@nip_0", nip_0);
                        try
                        {
                            // A failing count is treated as zero, so the row goes down the INSERT
                            // path.
                            ile = Convert.ToInt32(cmd_ms.ExecuteScalar());
                        }
                        catch
                        {
                            ile = 0;
                        }

                        //INSERT lub UPDATE
                        cmd_ms = new MySqlCommand(ile == 0 ? sql_ins : sql_upd, cn_ms);
                        // Single quotes in the name fields are replaced by backticks before
                        // trimming.
                        cmd_ms.Parameters.AddWithValue("@nazwa", r["nazwa"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nip", nip);
                        cmd_ms.Parameters.AddWithValue("@nazwa_1", r["nazwa_1"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nazwa_2", r["nazwa_2"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nazwa_3", r["nazwa_3"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nazwa_4", r["nazwa_4"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nip_0", nip_0);
                        cmd_ms.Parameters.AddWithValue("@data", teraz);
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        // kod, saldo and zalega are converted outside any try, so a value that
                        // cannot be converted throws out of transfer_ODB instead of being counted
                        // in ile_bl.
                        cmd_ms.Parameters.AddWithValue("@kod", Convert.ToInt32(r["kod"]));
                        cmd_ms.Parameters.AddWithValue("@saldo", Convert.ToDecimal(r["saldo"]));
                        cmd_ms.Parameters.AddWithValue("@zalega", Convert.ToDecimal(r["zalega"]));
                        cmd_ms.Parameters.AddWithValue("@blokada", r["blokada"].ToString().Trim());
                        try
                        {
                            cmd_ms.ExecuteNonQuery();
                            // ile_zap counts only successful inserts, so updates are not counted;
                            // any failed statement adds to ile_bl.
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
                    for (int y = 0; y < t.Rows.Count; y++)
                    {
                        pbo.Value = i;
                        i++;
                        DataRow r = t.Rows[y];

                        nip = r["nip"].ToString().Trim();
                        nip_0 = new string(nip.Where(char.IsDigit).ToArray());
                        if (nip_0.Length == 0) { continue; }

                        p_ao.Text = "Aktualizacja bazy zdalnej - odbiorca: " + r["kod"].ToString() + "  (" + (t.Rows.Count - i).ToString() + ")";
                        p_ao.Refresh();

                        sql = "SELECT COUNT(*) FROM SSZ_ODBIORCY WHERE nip_0=@nip_0";
                        SqlCommand cmd_ms = new SqlCommand(sql, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@nip_0", nip_0);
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
                        cmd_ms.Parameters.AddWithValue("@nazwa", r["nazwa"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nip", nip);
                        cmd_ms.Parameters.AddWithValue("@nazwa_1", r["nazwa_1"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nazwa_2", r["nazwa_2"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nazwa_3", r["nazwa_3"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nazwa_4", r["nazwa_4"].ToString().Replace("'", "`").Trim());
                        cmd_ms.Parameters.AddWithValue("@nip_0", nip_0);
                        cmd_ms.Parameters.AddWithValue("@data", teraz);
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        cmd_ms.Parameters.AddWithValue("@kod", Convert.ToInt32(r["kod"]));
                        cmd_ms.Parameters.AddWithValue("@saldo", Convert.ToDecimal(r["saldo"]));
                        cmd_ms.Parameters.AddWithValue("@zalega", Convert.ToDecimal(r["zalega"]));
                        cmd_ms.Parameters.AddWithValue("@blokada", r["blokada"].ToString().Trim());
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

            if (ile_zap != 0 && log) { Moje_funkcje.zap_linia(log_pth, log_plk, "zapisano nowych rekordów: " + ile_zap.ToString() + ", Błędy: " + ile_bl.ToString(), 0); }

            // Resets the bar, and p_to1 gets the finish time.
            pbo.Value = 0;
            p_to1.Text = DateTime.Now.ToString();

            // p_to2 is set to now plus rto minutes only when rto is positive; otherwise it keeps
            // its earlier text.
            if (Convert.ToInt32(rto) > 0)
            {
                p_to2.Text = DateTime.Now.AddMinutes(Convert.ToInt32(rto)).ToString();
            }

            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "ODB - STOP", 0); }

            p_ao.Text = "zakończono...";
            lab_fun.Visible = false;
            this.Refresh();
        }
    }
}
