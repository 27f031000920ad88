/*
 * Recomputes stock for every priced product that has a product code and synchronises it in both
 * directions with a server table, SSZ_STANY. It reads the product list from the local Visual
 * FoxPro catalogue MGZ.DBC, then sums stock from each numbered warehouse database
 * mag_NN\MGZ_NN.DBC into the stan_akt column. Next it writes those totals into the server column
 * stan_<odz>, inserting missing product rows first, through MySQL or SQL Server depending on
 * serv_rodz. Finally it reads the whole server table back and copies columns stan_0 to stan_4 into
 * the local ODDZIALY table as odz_0_ks to odz_4_ks. Form controls are updated throughout, so the
 * method runs on the UI thread.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace CV_MONITOR
{
    public partial class F_main : Form
    {
        /// <summary>
        /// Runs in four stages, each of which depends on the one before it: build the local table,
        /// add warehouse stock, push to the server, pull back into ODDZIALY. When the catalogue is
        /// missing, the method returns before anything is touched on the server or in the local
        /// files.
        /// </summary>
        public void transfer_MGZ()
        {
            // Every log write in this method is guarded by the log flag and goes to the file given
            // by log_pth and log_plk.
            if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "MGZ - START");
            pg0.Visible = false;
            lab_fun.Text = "Stany magazynowe";
            lab_fun.Visible = true;

            // pth_dbc stays empty unless both the folder and MGZ.DBC exist, and both failure
            // branches return, so later code always gets a full path.
            string pth_dbc = "";
            if (Directory.Exists(pth_mgz))
            {
                pth_dbc = pth_mgz + "\\MGZ.DBC";
                if (File.Exists(pth_dbc) == false)
                {
                    p_am.Text = "w podanej lokalizacji nie znaleziono systemu WIN_MGZ...";
                    if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_MGZ");
                    return;
                }
            }
            else
            {
                p_am.Text = "w podanej lokalizacji nie znaleziono systemu WIN_MGZ...";
                if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_MGZ");
                return;
            }
            DataTable dt = new DataTable();

            string sql;
            // The Visual FoxPro OLE DB provider takes the .DBC database container as its data
            // source, which makes the container's tables (here cennik) queryable by name.
            OleDbConnection w_odc = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth_dbc);
            OleDbDataAdapter w_oda = new OleDbDataAdapter();
            w_odc.Open();
            if (w_odc.State != ConnectionState.Open)
            {
                return;
            }
            if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "odczyt katalogu lokalnego MGZ");
            // Only products with a non-empty kod_prod are loaded, because kod_prod is the key used
            // on the server later; indeks is the key that links these rows to the warehouse
            // databases.
            sql = "SELECT indeks, kod_prod, nazwa, jedn_miary, vat FROM cennik WHERE kod_prod<>'' ORDER BY indeks";
            w_oda = new OleDbDataAdapter(sql, w_odc);
            w_oda.Fill(dt);
            w_odc.Close();

            // Shows how many catalogue rows were read, before any stock figures are added.
            lab_info.Text = dt.Rows.Count.ToString();
            this.Refresh();

            // DODAWANIE KOLUMN
            dt.Columns.Add("stan_0", typeof(decimal));
            dt.Columns.Add("stat_0", typeof(string));
            dt.Columns.Add("stan_1", typeof(decimal));
            dt.Columns.Add("stat_1", typeof(string));
            dt.Columns.Add("stan_2", typeof(decimal));
            dt.Columns.Add("stat_2", typeof(string));
            dt.Columns.Add("stan_3", typeof(decimal));
            dt.Columns.Add("stat_3", typeof(string));
            dt.Columns.Add("stan_4", typeof(decimal));
            dt.Columns.Add("stat_4", typeof(string));
            dt.Columns.Add("cena", typeof(decimal));
            dt.Columns.Add("cena_dew", typeof(decimal));
            dt.Columns.Add("waluta", typeof(string));
            dt.Columns.Add("stan_akt", typeof(decimal));
            dt.Columns.Add("stat_akt", typeof(string));
            // The grid is bound before the widths are set, because grid_k.Columns is only
            // populated from the DataTable once DataSource is assigned.
            grid_k.DataSource = dt;

            grid_k.Columns["indeks"].Width = 50;
            grid_k.Columns["indeks"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid_k.Columns["jedn_miary"].Width = 50;
            grid_k.Columns["vat"].Width = 30;
            grid_k.Columns["vat"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // The status columns get narrow widths and the stock columns get right-aligned
            // 60-pixel cells.
            grid_k.Columns["stat_0"].Width = 15;
            grid_k.Columns["stat_1"].Width = 15;
            grid_k.Columns["stat_2"].Width = 15;
            grid_k.Columns["stat_3"].Width = 15;
            grid_k.Columns["stat_4"].Width = 15;

            grid_k.Columns["stan_0"].Width = 60;
            grid_k.Columns["stan_0"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid_k.Columns["stan_1"].Width = 60;
            grid_k.Columns["stan_1"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid_k.Columns["stan_2"].Width = 60;
            grid_k.Columns["stan_2"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid_k.Columns["stan_3"].Width = 60;
            grid_k.Columns["stan_3"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid_k.Columns["stan_4"].Width = 60;
            grid_k.Columns["stan_4"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            /// *************************************************************************************************************
            /// POBRANIE STANÓW Z WIN_MGZ
            /// *************************************************************************************************************
            p_am.Text = "przygotowanie bazy stanów... (lista magazynów: " + ((lsm.Length == 0) ? "wszystkie" : lsm) + ")";
            p_am.Refresh();
            if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "przygotowanie bazy stanów");

            // przygotowanie pustych rekordów
            int nr_rec = dt.Rows.Count;
            // Maximum equals the row count and the loop index stays below it, so pbm.Value remains
            // in range.
            pbm.Minimum = 0;
            pbm.Maximum = nr_rec;
            for (int i = 0; i < nr_rec; i++)
            {
                pbm.Value = i;
                // The added columns start as DBNull; zeroing them lets the Convert.ToDecimal on
                // stan_akt and the server upload read a number for every row, including products
                // with no stock anywhere.
                dt.Rows[i]["stan_0"] = 0;
                dt.Rows[i]["stan_1"] = 0;
                dt.Rows[i]["stan_2"] = 0;
                dt.Rows[i]["stan_3"] = 0;
                dt.Rows[i]["stan_4"] = 0;
                dt.Rows[i]["stan_akt"] = 0;
            }
            // Commits the zeroing so the rows carry no pending Added or Modified state into the
            // accumulation step.
            dt.AcceptChanges();

            // aktualizacja rekordów danymi z magazynów
            p_am.Text = "pobieranie danych z WIN_MGZ... (lista magazynów: "+((lsm.Length==0)?"wszystkie":lsm)+")";
            p_am.Refresh();
            if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "pobieranie danych z WIN_MGZ");
            DataTable dt_temp = null;
            OleDbConnection w_odc_m = null;
            OleDbDataAdapter w_oda_m = null;
            // Warehouse numbers 01 to 99 are probed by folder name; a missing folder or database
            // file simply skips that number.
            for (int i = 1; i < 100; i++)
            {
                // When lsm is non-empty it acts as a filter and is searched as a substring for the
                // two-digit code, e.g. i = 7 is looked up as "07"; an empty lsm means every
                // warehouse is read.
                if ((lsm.Length != 0 && lsm.Contains(i.ToString("00")) != true))
                {
                    continue;
                }

                // For i = 3 this builds pth_mgz\mag_03 and then pth_mgz\mag_03\MGZ_03.DBC.
                string pth_mag = pth_mgz + "\\mag_" + i.ToString("00");
                if (Directory.Exists(pth_mag))
                {
                    string pth_db = pth_mag + "\\MGZ_" + i.ToString("00") + ".DBC";
                    if (File.Exists(pth_db))
                    {
                        p_am.Text = "magazyn nr: " + i.ToString("00") + "   (lista magazynów: " + ((lsm.Length == 0) ? "wszystkie" : lsm) + ")";
                        p_am.Refresh();
                        if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "magazyn nr: " + i.ToString("00"));
                        dt_temp = new DataTable();
                        w_odc_m = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth_db);
                        w_oda_m = new OleDbDataAdapter();
                        w_odc_m.Open();
                        // A warehouse connection that fails to open ends the whole warehouse loop,
                        // not just this warehouse, so later warehouses are not summed either.
                        if (w_odc_m.State != ConnectionState.Open)
                        {
                            break;
                        }

                        // aktualizacja danych
                        sql = "SELECT indeks, stan, stan_dp FROM magazyn WHERE indeks<>0 AND stan>0 AND stan_dp>0";
                        w_oda_m = new OleDbDataAdapter(sql, w_odc_m);
                        w_oda_m.Fill(dt_temp);
                        w_odc_m.Close();

                        int nr_rec_r = dt_temp.Rows.Count;
                        pbm.Minimum = 0;
                        pbm.Maximum = nr_rec_r;
                        // The progress bar and status text are updated on every tenth row only,
                        // which limits the cost of the Refresh calls on large warehouses.
                        for (int i_r = 0; i_r < nr_rec_r; i_r++)
                        {
                            DataRow r_m = dt_temp.Rows[i_r];
                            int ind = Convert.ToInt32(r_m["indeks"]);
                            if (i_r % 10 == 0)
                            {
                                pbm.Value = i_r;
                                p_am.Text = "magazyn nr: " + i.ToString("00") + "  (indeks: " + ind + ", pozostało: " + (nr_rec_r - i_r) + ") (lista magazynów: " + ((lsm.Length == 0) ? "wszystkie" : lsm) + ")";
                                p_am.Refresh();
                            }

                            decimal stan = Convert.ToDecimal(r_m["stan"]);
                            decimal stan_dp = Convert.ToDecimal(r_m["stan_dp"]);
                            // The smaller of the two quantities is what gets counted, e.g. stan 10
                            // and stan_dp 4 add 4, while stan 3 and stan_dp 8 add 3.
                            decimal rezerwacje = Math.Min(stan, stan_dp);

                            // Linear search of the catalogue for each warehouse row; when several
                            // catalogue rows share an indeks, only the first one is credited.
                            DataRow r_wyn = dt.AsEnumerable()
                            .FirstOrDefault(row => Convert.ToInt32(row["indeks"]) == ind);
                            if (r_wyn == null) { continue; }   // indeksu nie ma w cenniku z kodem

                            // Totals accumulate across warehouses: with 4 in mag_01 and 2.5 in
                            // mag_02, stan_akt ends at 6.5, starting from the 0 written earlier.
                            decimal prev_stan = Convert.ToDecimal(r_wyn["stan_akt"]);
                            r_wyn["stan_akt"] = (prev_stan + rezerwacje);
                        }
                        // dt_temp is rebuilt for each warehouse, so only dt carries data from one
                        // warehouse to the next.
                        dt.AcceptChanges();
                        pbm.Value = 0;
                    }
                }
            }

            // Rebinding shows the accumulated stan_akt values before the server upload starts.
            grid_k.DataSource = dt;
            this.Refresh();

            /// *************************************************************************************************************
            /// RĘCZNE INSERT-UPDATE W SSZ_STANY (dla bezpieczeństwa dodanego)
            /// *************************************************************************************************************
            
            p_am.Text = "aktualizacja danych na serwerze i w bazie lokalnej...";
            p_am.Refresh();
            if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "aktualizacja danych na serwerze");
            // These working variables are shared by both server branches and by the ODDZIALY
            // stage; cnt is reused for every COUNT(*) result.
            int nr = 0;

            pbm.Minimum = 0;
            pbm.Maximum = dt.Rows.Count;

            float st = 0;
            decimal cnt = 0;
            string nm = "";
            string jm = "";
            float vat = 0;
            string kod_prod = "";
            int l_ins = 0;
            DataRow r = null;

            // ===============================================================================================
            if (serv_rodz == "MYSQL")
            {
                // Only when the connection opens does the sync run; otherwise the block is skipped
                // and the method moves on to reading the server table.
                MySqlConnection cn = new MySqlConnection(cs);
                cn.Open();
                if (cn.State == ConnectionState.Open)
                {
                    // Zeroes this branch's column for every server row first, so products that no
                    // longer have stock end at 0 rather than keeping an old value; e.g. if odz is
                    // "2", stan_2 is cleared.
                    sql = "UPDATE SSZ_STANY SET stan_" + odz + " = 0";
                    MySqlCommand cmd_my = new MySqlCommand(sql, cn);
                    cmd_my.ExecuteNonQuery();

                    // 1 - INSERT
                    string sql_my = "INSERT INTO SSZ_STANY (kod_prod, nazwa, jedn_miary, vat, stan_0, stan_1, stan_2, stan_3, stan_4, stat_0, stat_1, stat_2, stat_3, stat_4, cena, cena_dew, waluta) VALUES (@kod_prod, @nazwa, @jedn_miary, @vat, 0, 0, 0, 0, 0, '', '', '', '', '', 0, 0, '')";

                    // Pass 1 only makes sure a row exists for every product that has stock; new
                    // rows are inserted with all stock, status and price fields empty or zero, and
                    // pass 2 fills in the stock.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        nr = nr + 1;
                        if (i % 10 == 0) { pbm.Value = (i + 1); }

                        r = dt.Rows[i];
                        // kod_prod is normalised the same way here and in pass 2 (commas to dots,
                        // apostrophes to backticks, trimmed), so the UPDATE's WHERE finds the row
                        // this INSERT created.
                        kod_prod = r["kod_prod"].ToString().Replace(",", ".").Replace("'", "`").Trim();
                        nm = r["nazwa"].ToString().Replace(",", ".").Replace("'", "`").Trim();
                        jm = r["jedn_miary"].ToString().Trim();
                        vat = Convert.ToSingle(r["vat"]);
                        st = Convert.ToSingle(r["stan_akt"]);
                        if ((i % 50) == 0)
                        {
                            p_am.Text = ("1 - Aktualizacja bazy zdalnej: " + kod_prod);
                            p_am.Refresh();
                            this.Select();
                        }

                        // stan_akt is built only from positive amounts, so it is never negative
                        // and this test behaves like the st > 0 used in the other passes.
                        if (st != 0)
                        {
                            if (cn.State != ConnectionState.Open) { return; }
                            sql = "SELECT COUNT(*) FROM SSZ_STANY WHERE kod_prod = @kod_prod";
                            cmd_my = new MySqlCommand(sql, cn);
                            cmd_my.Parameters.AddWithValue("@kod_prod", kod_prod.Replace("'", "`"));
                            // An existence check is made before each insert, so products already
                            // on the server are not inserted twice.
                            cnt = Convert.ToInt32(cmd_my.ExecuteScalar());
                            if (cnt == 0)
                            {
                                MySqlCommand cmd_ins = new MySqlCommand(sql_my, cn);
                                cmd_ins.Parameters.AddWithValue("@kod_prod", kod_prod);
                                cmd_ins.Parameters.AddWithValue("@nazwa", nm);
                                cmd_ins.Parameters.AddWithValue("@jedn_miary", jm);
                                cmd_ins.Parameters.AddWithValue("@vat", vat);
                                cmd_ins.ExecuteNonQuery();
                                l_ins++;
                                // After 991 inserts the insert pass stops, but pass 2 still runs;
                                // products without a server row then match nothing in its UPDATE,
                                // and the next run inserts them.
                                if (l_ins > 990) { break; }
                            }
                        }
                    }
                    //2 - UPDATE
                    sql = "UPDATE SSZ_STANY SET stan_" + odz + " = @stan WHERE kod_prod = @kod_prod";
                    // Pass 2 writes the stock into the branch's own stan_<odz> column; rows with
                    // zero stock keep the 0 set by the initial UPDATE.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (i % 10 == 0) { pbm.Value = (i+1); }
                        r = dt.Rows[i];
                        kod_prod = r["kod_prod"].ToString().Replace(",", ".").Replace("'", "`").Trim();
                        st = Convert.ToSingle(r["stan_akt"]);
                        if ((i % 50) == 0)
                        {
                            p_am.Text = ("2 - Aktualizacja bazy zdalnej: " + kod_prod);
                            p_am.Refresh();
                            this.Select();
                        }
                        if (st > 0)
                        {
                            cmd_my = new MySqlCommand(sql, cn);
                            // st is a float, so it is converted to decimal and rounded to three
                            // places, e.g. 6.5 is written as 6.500.
                            cmd_my.Parameters.AddWithValue("@stan", Math.Round(Convert.ToDecimal(st), 3));
                            cmd_my.Parameters.AddWithValue("@kod_prod", kod_prod.Replace("'", "`"));
                            cmd_my.ExecuteNonQuery();
                        }
                    }
                }
                // In the MySQL branch command errors are not caught, so an exception ends the
                // method before this Close and before the later stages run.
                cn.Close();
            }
            // ===============================================================================================
            else
            {
                // The SQL Server branch repeats the MySQL steps. It differs in three ways:
                // jedn_miary is also normalised, progress is reported on every hundredth row, and
                // insert or update failures are logged and skipped.
                SqlConnection cn = new SqlConnection(cs);
                cn.Open();
                if (cn.State == ConnectionState.Open)
                {
                    // As in the MySQL branch, this clears the stan_<odz> column for all rows
                    // before the new totals are written.
                    sql = "UPDATE SSZ_STANY SET stan_" + odz + " = 0";
                    SqlCommand cmd = new SqlCommand(sql, cn);
                    cmd.ExecuteNonQuery();

                    // tablica INSERT
                    string sql_ins = "INSERT INTO SSZ_STANY (kod_prod, nazwa, jedn_miary, vat, stan_0, stan_1, stan_2, stan_3, stan_4, stat_0, stat_1, stat_2, stat_3, stat_4, cena, cena_dew, waluta) VALUES (@kod_prod, @nazwa, @jedn_miary, @vat, 0, 0, 0, 0, 0, '', '', '', '', '', 0, 0, '')";

                    // Progress is reported every 100 rows; i + 1 never exceeds dt.Rows.Count,
                    // which is the progress bar Maximum.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        nr = nr + 1;
                        r = dt.Rows[i];
                        kod_prod = r["kod_prod"].ToString().Replace(",", ".").Replace("'", "`").Trim();
                        nm = r["nazwa"].ToString().Replace(",", ".").Replace("'", "`").Trim();
                        jm = r["jedn_miary"].ToString().Replace(",", ".").Replace("'", "`").Trim();
                        vat = Convert.ToSingle(r["vat"]);
                        st = Convert.ToSingle(r["stan_akt"]);
                        if ((i % 100) == 0)
                        {
                            pbm.Value = (i+1);
                            p_am.Text = ("3 - Aktualizacja bazy zdalnej: [" + kod_prod + "][" + nm + "][" + jm + "]");
                            p_am.Refresh();
                        }
	
                        if (st > 0)
                        {
                            if (cn.State != ConnectionState.Open) { return; }
                            sql = "SELECT COUNT(*) FROM SSZ_STANY WHERE kod_prod=@kod_prod";
                            cmd = new SqlCommand(sql, cn);
                            cmd.Parameters.AddWithValue("@kod_prod", kod_prod);
                            cnt = Convert.ToInt32(cmd.ExecuteScalar());
                            if (cnt == 0)
                            {
                                SqlCommand cmd_ins = new SqlCommand(sql_ins, cn);
                                cmd_ins.Parameters.AddWithValue("@kod_prod", kod_prod);
                                cmd_ins.Parameters.AddWithValue("@nazwa", nm);
                                cmd_ins.Parameters.AddWithValue("@jedn_miary", jm);
                                cmd_ins.Parameters.AddWithValue("@vat", vat);
                                // A failed insert is logged with the product code and then counted
                                // in l_ins like a successful one, and the loop continues with the
                                // next product.
                                try
                                {
                                    cmd_ins.ExecuteNonQuery();
                                }
                                catch
                                {
                                    if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "3 - error: " + sql_ins + " [" + kod_prod + "]");
                                }
                                l_ins++;
                                // The insert cap applies here as well; pass 4 below still runs for
                                // all rows.
                                if (l_ins > 990) { break; }
                            }
                        }
                    }
                    // Pass 4 uses the same WHERE key as the inserts, so each positive stan_akt
                    // lands in the matching server row.
                    sql = "UPDATE SSZ_STANY SET stan_" + odz + "=@stan WHERE kod_prod=@kod_prod";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        r = dt.Rows[i];
                        kod_prod = r["kod_prod"].ToString().Replace(",", ".").Replace("'", "`").Trim();
                        st = Convert.ToSingle(r["stan_akt"]);

                        if ((i % 50) == 0)
                        {
                            pbm.Value = (i+1);
                            p_am.Text = ("4 - Aktualizacja bazy zdalnej: " + kod_prod);
                            p_am.Refresh();
                            this.Select();
                        }
                        if (st > 0)
                        {
                            cmd = new SqlCommand(sql, cn);
                            cmd.Parameters.AddWithValue("@stan", Math.Round(Convert.ToDecimal(st), 3));
                            cmd.Parameters.AddWithValue("@kod_prod", kod_prod.Replace("'", "`"));
                            // A failed update is logged and skipped, so a single bad row does not
                            // stop the remaining updates.
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "4 - error: " + sql + " [" + kod_prod + "]");
                            }
                        }
                    }
                }
                cn.Close();
            }
            // ===============================================================================================
            pbm.Value = 0;
            // l_ins counts insert attempts in the SQL Server branch, failed ones included, and
            // only successful inserts in the MySQL branch.
            if (l_ins != 0 && log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "zapisano nowych rekordów: " + l_ins);

            /// *************************************************************************************************************
            /// AKTUALIZACJA PLIKÓW WIN_MGZ
            /// *************************************************************************************************************
            p_am.Text = "pobieranie danych z serwera...";
            p_am.Refresh();
            if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "pobieranie danych z serwera");

            // pobraninie wszystkich rekordów
            DataTable dt_n = new DataTable();
            // Reads back every server row with a product code, including columns stan_0 to stan_4,
            // which the stage below copies locally.
            sql = "SELECT * FROM SSZ_STANY WHERE kod_prod <> ''";
            // A connection that fails to open here returns from the method, skipping the ODDZIALY
            // update and the timestamp update at the end.
            if (serv_rodz == "MYSQL")
            {
                MySqlConnection cn = new MySqlConnection(cs);
                MySqlDataAdapter da = new MySqlDataAdapter();
                cn.Open();
                if (cn.State != ConnectionState.Open) { return; }
                MySqlCommand cmd = new MySqlCommand(sql, cn);
                da.SelectCommand = cmd;
                da.Fill(dt_n);
                cn.Close();
            }
            else
            {
                SqlConnection cn = new SqlConnection(cs);
                SqlDataAdapter da = new SqlDataAdapter();
                cn.Open();
                if (cn.State != ConnectionState.Open) { return; }
                SqlCommand cmd = new SqlCommand(sql, cn);
                da.SelectCommand = cmd;
                da.Fill(dt_n);
                cn.Close();
            }

            // The grid now shows the server data in place of the locally computed table.
            grid_k.DataSource = dt_n;
            this.Refresh();

            // The ODDZIALY stage is optional; when ODDZIALY.DBF is absent, only the timestamps
            // below are updated.
            string pth_oddz = pth_mgz + "\\ODDZIALY.DBF";
            if (File.Exists(pth_oddz) == true)
            {
                pth_dbc = pth_mgz + "\\MGZ.DBC";
                dt = new DataTable();
                OleDbConnection odc = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth_dbc);
                OleDbCommand odq;
                odc.Open();
                if (odc.State == ConnectionState.Open)
                {
                    // czyszczenie rekordów
                    p_am.Text = "Aktualizacja bazy lokalnej - czyszczenie";
                    p_am.Refresh();
                    if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "Aktualizacja bazy lokalnej");
                    // Clears the five _ks columns for all local rows first, so products missing
                    // from the server or with all-zero stock end at zero.
                    sql = "UPDATE oddzialy SET odz_0_ks = 0, odz_1_ks = 0, odz_2_ks = 0, odz_3_ks = 0, odz_4_ks = 0";
                    odq = new OleDbCommand(sql, odc);
                    odq.ExecuteNonQuery();

                    // Progress uses i against Maximum = row count, so it stays in range.
                    nr_rec = dt_n.Rows.Count;
                    pbm.Minimum = 0;
                    pbm.Maximum = nr_rec;
                    for (int i = 0; i < nr_rec; i++)
                    {
                        pbm.Value = i;
                        DataRow r2 = dt_n.Rows[i];
                        kod_prod = r2["kod_prod"].ToString().Trim();

                        float o_0 = Convert.ToSingle(r2["stan_0"]);
                        float o_1 = Convert.ToSingle(r2["stan_1"]);
                        float o_2 = Convert.ToSingle(r2["stan_2"]);
                        float o_3 = Convert.ToSingle(r2["stan_3"]);
                        float o_4 = Convert.ToSingle(r2["stan_4"]);

                        // Rows with no stock in any of the five columns are skipped, since the
                        // earlier clearing already left them at zero.
                        if (o_0 != 0 || o_1 != 0 || o_2 != 0 || o_3 != 0 || o_4 != 0)
                        {
                            if ((i % 50) == 0)
                            {
                                p_am.Text = "Aktualizacja bazy lokalnej: " + kod_prod;
                                p_am.Refresh();
                                this.Select();
                            }
                            
                            // OLE DB parameters are positional: each ? is filled in the order
                            // parameters are added, and the "@kod_prod" name is ignored.
                            sql = "SELECT COUNT(*) FROM oddzialy WHERE kod_prod = ?";
                            odq = new OleDbCommand(sql, odc);
                            odq.Parameters.AddWithValue("@kod_prod", kod_prod.Replace("'", "`"));
                            cnt = Convert.ToInt32(odq.ExecuteScalar());
                            if (cnt == 0)
                            {
                                // The float values are written as SQL literals; ToString follows
                                // the current culture, so a decimal comma is turned into a dot,
                                // e.g. 12,5 becomes 12.5. New rows get indeks 0 and zero _dp
                                // columns.
                                sql = "INSERT INTO oddzialy (indeks, kod_prod, odz_0_ks, odz_1_ks, odz_2_ks, odz_3_ks, odz_4_ks, odz_0_dp, odz_1_dp, odz_2_dp, odz_3_dp, odz_4_dp) VALUES (0, ?, " + o_0.ToString().Replace(",", ".") + ", " + o_1.ToString().Replace(",", ".") + ", " + o_2.ToString().Replace(",", ".") + ", " + o_3.ToString().Replace(",", ".") + ", " + o_4.ToString().Replace(",", ".") + ", 0, 0, 0, 0, 0)";
                                odq = new OleDbCommand(sql, odc);
                                odq.Parameters.AddWithValue("@kod_prod", kod_prod.Replace("'", "`"));
                                odq.ExecuteNonQuery();
                            }
                            else
                            {
                                // Existing rows only have their five _ks columns overwritten;
                                // indeks and the _dp columns are left as they are.
                                sql = "UPDATE oddzialy SET odz_0_ks = " + o_0.ToString().Replace(",", ".") + ", odz_1_ks = " + o_1.ToString().Replace(",", ".") + ", odz_2_ks = " + o_2.ToString().Replace(",", ".") + ", odz_3_ks = " + o_3.ToString().Replace(",", ".") + ", odz_4_ks = " + o_4.ToString().Replace(",", ".") + " WHERE kod_prod = ?";
                                odq = new OleDbCommand(sql, odc);
                                odq.Parameters.AddWithValue("@kod_prod", kod_prod.Replace("'", "`"));
                                odq.ExecuteNonQuery();
                            }
                        }
                    }
                }
                odc.Close();
            }
            // The progress bar is reset here even when the ODDZIALY stage was skipped.
            pbm.Value = 0;

            // p_tm1 shows the finish time; when rtm is positive, p_tm2 shows that time plus rtm
            // minutes, e.g. rtm 30 at 10:00 gives 10:30.
            p_tm1.Text = System.DateTime.Now.ToString();
            if (Convert.ToInt32(rtm) > 0) { p_tm2.Text = System.DateTime.Now.AddMinutes(Convert.ToInt32(rtm)).ToString(); }
            if (log == true) Moje_funkcje.zap_linia(log_pth, log_plk, "MGZ - STOP");
            p_am.Text = "zakończono...";
            lab_fun.Visible = false;
            this.Refresh();
        }
    }
}
