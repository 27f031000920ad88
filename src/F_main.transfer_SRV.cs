/*
 * Copies service order history in both directions between a local Visual FoxPro database (SRV.DBC,
 * opened through the VFPOLEDB provider) and a remote MySQL or SQL Server database, which one
 * depending on serv_rodz. In the push phase, orders from the local zlecenia table that fall inside
 * the last msc months are read. Each qualifying order goes into SSZ_HSTZ, and its operation,
 * extra-item and reservation lines go into SSZ_HSTP under the new remote row id. In the pull
 * phase, SSZ_HSTZ rows of other branches whose id is above the highest id already held locally are
 * copied into hist_zl, and their SSZ_HSTP lines into hist_zp. The local connection cn, the adapter
 * d, the tables t1 to t5 and most scalar locals are shared by both phases and reused order after
 * order, so each table is cleared before it is filled again. Progress goes to pbs, p_as, grid_k
 * and lab_info, and log lines go through Moje_funkcje.zap_linia while log is set.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using MySql.Data.MySqlClient;
using System.Data.OleDb;
using System.Data.SqlClient;

using Microsoft.Win32;
using System.IO;



namespace CV_MONITOR
{
    public partial class F_main : Form
    {
        /// <summary>
        /// Takes no arguments and returns nothing. It reads form fields (pth_srv, msc, serv_rodz,
        /// cs, odz, msa, miz, rts, log) and reports only through form controls and the log file.
        /// The remote connection is rebuilt from cs each time one is needed.
        /// </summary>
        private void transfer_SRV()
        {

            // The matching STOP line is written only at the end of the method, so the early
            // returns below leave a START entry with no STOP after it.
            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "SRV - START", 0); }

            // Hides pg0 and shows lab_fun as the label for this run; lab_fun is hidden again only
            // at the normal end.
            pg0.Visible = false;
            lab_fun.Text = "Historia serwisowa";
            lab_fun.Visible = true;

            string pth = "";
            // A missing folder and a folder without SRV.DBC give the same status text and log
            // line, and both return before any database connection is opened.
            if (Directory.Exists(pth_srv))
            {
                pth = pth_srv + "\\SRV.DBC";

                if (!System.IO.File.Exists(pth))
                {
                    p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SRV...";
                    if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_SRV", 0); }
                    return;
                }
            }
            else
            {
                p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SRV...";
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_SRV", 0); }
                return;
            }


            // t holds the local orders to push. t1, t2 and t3 hold the detail rows of one order at
            // a time and are refilled for each order. t5 collects the description lines built from
            // them. t1 is reused again in the pull phase for remote detail rows.
            DataTable t = new DataTable();
            DataTable t1 = new DataTable();
            DataTable t2 = new DataTable();
            DataTable t3 = new DataTable();
            DataTable t5 = new DataTable();

            // Cut-off date: today minus msc months, written with the current culture's short date
            // pattern and placed inside the FoxPro {^...} date literal below. A non-numeric msc
            // throws here, before any connection opens.
            string m1 = DateTime.Now.AddMonths(-Convert.ToInt16(msc)).ToShortDateString();




            //połączenie z bazą VF
            OleDbConnection cn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pth);

            // d and cn serve every FoxPro read of the push phase, the detail queries included. cn
            // therefore stays open until both remote branches have finished, and is then closed
            // and reopened for the pull phase.
            OleDbDataAdapter d = new OleDbDataAdapter();
            cn.Open();
            if (cn.State != System.Data.ConnectionState.Open)
            {
                return;
            }

            // One row per order position. Orders with status 'N' and orders dated on or before the
            // cut-off are left out, and m1 is inserted into the SQL text as a literal.
            string sql = "SELECT zlecenie, pozycja, data, status, typ_zlec, nr_nadwoz, licznik, uwagi, stan_opis, uste FROM zlecenia WHERE status<>'N' AND data>{^" + m1 + "}";
            OleDbCommand cmd = new OleDbCommand(sql, cn);
            d.SelectCommand = cmd;
            try
            {
                // A failed read is only logged. t then stays empty, the loops below run zero
                // times, and the method goes straight on to the pull phase.
                d.Fill(t);
            }
            catch
            {
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu listy zleceń z SRV", 0); }
            }

            // Shows the fetched local rows in the grid and their count in lab_info before any
            // remote work starts.
            grid_k.DataSource = t;
            lab_info.Text = t.Rows.Count.ToString();
            this.Refresh();


            //aktualizacja bazy danych MYSQL
            p_as.Text = "aktualizacja danych na serwerze...";
            p_as.Refresh();
            // The bar runs from 0 to the number of local rows. The loops set Value before
            // incrementing i, so Value goes no higher than Count - 1.
            pbs.Minimum = 0;
            pbs.Maximum = t.Rows.Count;

            // i counts rows for the progress bar and the remaining-count text, and it is reset to
            // 0 before the pull loop.
            int i = 0;
            string vin = "";
            string opis = "";
            // nr_hz is reused in turn: first as the branch's remote row count, then as the
            // order-number threshold for pushing, then as the local hist_zl count, and finally as
            // the highest local hstz_id.
            int nr_hz = 0;
            // nr_oh first holds the highest order number already on the server for this branch,
            // then the number of the order being processed.
            int nr_oh = 0;
            int oh_pos = 0;
            string uwagi = "";
            string usterki = "";
            string stan_vin = "";
            int licznik = 0;
            DateTime time_rej;
            string kod = "";
            string nazwa = "";
            string ident_sw = "";
            string odz_z = "";
            decimal ilosc = 0;
            string wpr_typ = "";
            int hstz_id = 0;
            // al_max is fixed at the local row count and is used only for the "remaining" figure
            // in the status text.
            int al_max = t.Rows.Count;
            bool updt = true;
            // ile_zap counts remote orders written, and ile_bl counts failed writes of orders and
            // detail lines. ile_bl is reset between the phases.
            int ile_zap = 0;
            int ile_bl = 0;
            int ile_hz = 0;


            // t4 receives the remote rows to pull. da_ms and da_sql are created once and get a new
            // SelectCommand before each Fill.
            DataTable t4 = new DataTable();
            MySqlDataAdapter da_ms = new MySqlDataAdapter();
            SqlDataAdapter da_sql = new SqlDataAdapter();

            // t5 has a single text column, opis. Its starting blank row is removed by t5.Clear
            // before the first order's lines are added.
            t5.Columns.Add("opis", typeof(string));
            t5.Rows.Add();
            DataRow r5 = t5.Rows[0];

            //RODZAJ SERWERA: MYSQL
            if (serv_rodz == "MYSQL")
            {


                // MySQL branch. Any serv_rodz other than "MYSQL" takes the SQL Server branch
                // below, which follows the same steps.
                MySqlConnection cn_ms = new MySqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    //stan bazy
                    nr_oh = 0;
                    // Counts the rows this branch (odz) already has on the server. If the query
                    // fails, nr_hz keeps its starting value of 0.
                    sql = "SELECT COUNT(*) FROM SSZ_HSTZ WHERE oddzial=@odz";
                    MySqlCommand cmd_ms = new MySqlCommand(sql, cn_ms);
                    cmd_ms.Parameters.AddWithValue("@odz", odz);
                    try
                    {
                        nr_hz = Convert.ToInt32(cmd_ms.ExecuteScalar());
                    }
                    catch
                    {
                    }




                    // While msa is not "TAK" and the branch has rows, nr_oh becomes its highest
                    // pushed order number. With msa equal to "TAK", nr_oh stays 0 and only miz
                    // sets the threshold.
                    if (msa != "TAK" && nr_hz > 0)
                    {
                        sql = "SELECT MAX(zlecenie) FROM SSZ_HSTZ WHERE oddzial=@odz";
                        cmd_ms = new MySqlCommand(sql, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        try
                        {
                            nr_oh = Convert.ToInt32(cmd_ms.ExecuteScalar());
                        }
                        catch
                        {
                        }
                    }
                    //end stan bazy

                    nr_hz = 0;
                    try
                    {
                        // miz is read as an integer floor; a value that is not an integer leaves
                        // 0.
                        nr_hz = Convert.ToInt32(miz);
                    }
                    catch
                    {
                    }
                    // Threshold = max(server maximum, miz). Example: the server max is 1500 and
                    // miz is "1200", so nr_hz = 1500 and only orders above 1500 are pushed. If
                    // both are 0, the threshold is 0 and the per-order existence check below
                    // applies instead.
                    nr_hz = Math.Max(nr_oh, nr_hz);


                    // One pass per local order position; the threshold nr_hz stays the same for
                    // the whole loop.
                    for (int y = 0; y < t.Rows.Count; y++)
                    {
                        // The bar is updated before i is incremented, so the first row shows 0.
                        pbs.Value = i;
                        i++;
                        DataRow r = t.Rows[y];


                        // Every text field is cleaned the same way: a single quote becomes a
                        // backtick, a backslash becomes a slash, and the result is trimmed.
                        vin = r["nr_nadwoz"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        stan_vin = r["stan_opis"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        uwagi = r["uwagi"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        usterki = r["uste"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        wpr_typ = r["typ_zlec"].ToString();
                        try
                        {
                            // A missing or non-integer counter value, such as an empty field or
                            // "12.5", is stored as 0.
                            licznik = Convert.ToInt32(r["licznik"].ToString());
                        }
                        catch
                        {
                            licznik = 0;
                        }
                        try
                        {
                            // A null or unreadable order date falls back to the current time.
                            time_rej = Convert.ToDateTime(r["data"]);
                        }
                        catch
                        {
                            time_rej = DateTime.Now;
                        }
                        // The order number and position are converted without a guard, so a
                        // non-numeric value here throws out of the method with the remote
                        // connection still open.
                        nr_oh = Convert.ToInt32(r["zlecenie"].ToString());
                        oh_pos = Convert.ToInt32(r["pozycja"].ToString());
                        // Line breaks are flattened so each text fits on one line: CR becomes ';'
                        // and LF becomes a space, so "a\r\nb" turns into "a; b".
                        uwagi = uwagi.Replace('\r', ';').Replace('\n', ' ');
                        stan_vin = stan_vin.Replace('\r', ';').Replace('\n', ' ');
                        usterki = usterki.Replace('\r', ';').Replace('\n', ' ');


                        // Remaining count: with 50 rows, the first order shows 49 and the last
                        // shows 0.
                        p_as.Text = "Aktualizacja bazy zdalnej - zlecenie: " + nr_oh.ToString() + "  (" + (al_max - i).ToString() + ")";
                        p_as.Refresh();
                        this.Select();

                        // With a threshold of 0, each order is checked on the server first and is
                        // inserted only if no row exists for that order number and branch. A
                        // failed check counts as "not present". With a threshold above 0 there is
                        // no lookup, and the number comparison below decides.
                        updt = true;
                        if (nr_hz == 0)
                        {
                            sql = "SELECT COUNT(*) FROM SSZ_HSTZ WHERE zlecenie = " + nr_oh.ToString() + " AND oddzial = @odz";
                            cmd_ms = new MySqlCommand(sql, cn_ms);
                            cmd_ms.Parameters.AddWithValue("@odz", odz);
                            try
                            {
                                ile_hz = Convert.ToInt32(cmd_ms.ExecuteScalar());
                            }
                            catch
                            {
                                ile_hz = 0;
                            }
                            updt = ile_hz == 0;

                        }

                        //INSERT
                        if (updt && nr_oh > nr_hz && vin.Trim().Length == 17)
                        {
                            // The order number and counter go into the SQL text as integers, while
                            // the text fields and the date are bound as parameters.
                            sql = "INSERT INTO SSZ_HSTZ (vin, time_rej, zlecenie, oddzial, typ_zlec, licznik, uwagi, stan, usterki) VALUES (" +
                                "@vin, @time_rej, " +
                                nr_oh.ToString() + ", @odz, @typ_zlec, " +
                                licznik.ToString() + ", @uwagi, @stan, @usterki)";

                            cmd_ms = new MySqlCommand(sql, cn_ms);
                            cmd_ms.Parameters.AddWithValue("@vin", vin.Replace("'", "`"));
                            cmd_ms.Parameters.AddWithValue("@time_rej", time_rej);
                            cmd_ms.Parameters.AddWithValue("@odz", odz);
                            cmd_ms.Parameters.AddWithValue("@typ_zlec", wpr_typ.Replace("'", "`"));
                            // Notes, condition and faults are each cut to their first 200
                            // characters.
                            cmd_ms.Parameters.AddWithValue("@uwagi", uwagi.Substring(0, Math.Min(200, uwagi.Length)));
                            cmd_ms.Parameters.AddWithValue("@stan", stan_vin.Substring(0, Math.Min(200, stan_vin.Length)));
                            cmd_ms.Parameters.AddWithValue("@usterki", usterki.Substring(0, Math.Min(200, usterki.Length)));
                            try
                            {
                                // If the order insert fails, the error is counted and continue
                                // skips this order's detail lines, because no parent id exists for
                                // them.
                                cmd_ms.ExecuteNonQuery();
                            }
                            catch
                            {
                                ile_bl++;
                                continue;
                            }
                            ile_zap++;

                            //wpisy po zleceniu
                            sql = "SELECT LAST_INSERT_ID()";
                            // LAST_INSERT_ID gives the id that this connection's last insert
                            // generated. That id becomes hstz_id for the detail rows, and if it
                            // cannot be read the details are written with 0.
                            cmd_ms = new MySqlCommand(sql, cn_ms);
                            try
                            {
                                hstz_id = Convert.ToInt32(cmd_ms.ExecuteScalar());
                            }
                            catch
                            {
                                hstz_id = 0;
                            }
                            // Fill appends rows, so the three detail tables are emptied before
                            // each order.
                            t1.Clear();
                            t2.Clear();
                            t3.Clear();
                            // Operations on this order position, joined to the operacje catalog
                            // for their two description fields; the position number comes from the
                            // current row.
                            sql = "SELECT zlec_op.kod, zlec_op.jednostki, zlec_op.wskaznik, zlec_op.jedn_miary, operacje.opis_1, operacje.opis_2 " +
                                "FROM zlec_op JOIN operacje ON operacje.kod=zlec_op.kod WHERE zlec_op.zlecenie=" + nr_oh.ToString() + " AND zlec_op.pozycja=" + oh_pos.ToString();

                            cmd = new OleDbCommand(sql, cn);
                            d.SelectCommand = cmd;
                            try
                            {
                                d.Fill(t1);
                            }
                            catch
                            {
                            }
                            // Extra items on the same order position.
                            sql = "SELECT opis_1, opis_2, jednostki, wskaznik, jedn_miary FROM zlec_dod WHERE zlecenie=" + nr_oh.ToString() + " AND pozycja=" + oh_pos.ToString();
                            cmd = new OleDbCommand(sql, cn);
                            d.SelectCommand = cmd;
                            try
                            {
                                d.Fill(t2);
                            }
                            catch
                            {
                            }
                            // Reserved parts on the same order position, with product code, name
                            // and quantity.
                            sql = "SELECT indeks, nazwa, kod_prod, ilosc FROM rezerw WHERE zlecenie=" + nr_oh.ToString() + " AND pozycja=" + oh_pos.ToString();
                            cmd = new OleDbCommand(sql, cn);
                            d.SelectCommand = cmd;
                            try
                            {
                                d.Fill(t3);
                            }
                            catch
                            {
                            }

                            //wpisy SSZ_HSTP
                            t5.Clear();
                            for (int j = 0; j < t1.Rows.Count; j++)
                            {
                                kod = t1.Rows[j]["kod"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                opis = t1.Rows[j]["opis_1"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                ident_sw = t1.Rows[j]["opis_2"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                r5 = t5.NewRow();
                                // Operation line format is "kod; opis_1 opis_2". Example: kod
                                // "A1", opis_1 "Oil change" and an empty opis_2 give "A1; Oil
                                // change ", and the trailing space is trimmed later.
                                r5["opis"] = (kod.Trim() + "; " + opis.Trim() + " " + ident_sw.Trim());
                                t5.Rows.Add(r5);
                            }

                            for (int j = 0; j < t2.Rows.Count; j++)
                            {
                                opis = t2.Rows[j]["opis_1"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                ident_sw = t2.Rows[j]["opis_2"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                r5 = t5.NewRow();
                                // Extra-item line is "opis_1 opis_2". When both are empty this is
                                // a single space, which the blank check below drops.
                                r5["opis"] = (opis.Trim() + " " + ident_sw.Trim());
                                t5.Rows.Add(r5);
                            }

                            for (int j = 0; j < t3.Rows.Count; j++)
                            {
                                kod = t3.Rows[j]["kod_prod"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                nazwa = t3.Rows[j]["nazwa"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                try
                                {
                                    // A null or non-numeric quantity is written as 0.
                                    ilosc = Convert.ToDecimal(t3.Rows[j]["ilosc"]);
                                }
                                catch
                                {
                                    ilosc = 0;
                                }
                                r5 = t5.NewRow();
                                // Part line format is "kod_prod; nazwa = ilosc", with the quantity
                                // printed by decimal.ToString in the current culture.
                                r5["opis"] = (kod.Trim() + "; " + nazwa.Trim() + " = " + ilosc.ToString());
                                t5.Rows.Add(r5);
                            }

                            //listing wpisów
                            if (cn_ms.State == System.Data.ConnectionState.Open)
                            {
                                // Each non-blank description becomes one SSZ_HSTP row under
                                // hstz_id.
                                for (int j = 0; j < t5.Rows.Count; j++)
                                {
                                    opis = t5.Rows[j]["opis"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                    // Blank lines are skipped; only extra items whose descriptions
                                    // are both empty can end up blank here.
                                    if (opis.Trim().Length == 0) { continue; }
                                    opis = opis.Replace("'", "`").Replace('\r', ';').Replace('\n', ' ');
                                    // Each detail line is cut to 120 characters, after the line
                                    // breaks have been flattened.
                                    opis = opis.Substring(0, Math.Min(120, opis.Length));
                                    sql = "INSERT INTO SSZ_HSTP (hstz_id, opis) VALUES (" +
                                        hstz_id.ToString() + ", @opis)";
                                    cmd_ms = new MySqlCommand(sql, cn_ms);
                                    cmd_ms.Parameters.AddWithValue("@opis", opis.Replace("'", "`"));
                                    try
                                    {
                                        // A failed detail insert is counted and the loop moves on;
                                        // the order row already written stays.
                                        cmd_ms.ExecuteNonQuery();
                                    }
                                    catch
                                    {
                                        ile_bl++;
                                    }
                                }
                            }

                        }
                        //end INSERT
                    }
                }
                // Only the remote connection closes here; cn is still needed until the push phase
                // ends in both branches.
                cn_ms.Close();
            }
            //end RODZAJ SERWERA: MYSQL
            else
            {
                // SQL Server branch, with the same thresholds, filters and detail handling as the
                // MySQL branch. It differs in how it reads the new id, in an extra form Refresh
                // per order, and in not repeating the quote replacement on @opis.
                SqlConnection cn_ms = new SqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    //stan bazy
                    nr_hz = 0;
                    // Branch row count, as in the MySQL branch; a failure leaves nr_hz at 0.
                    sql = "SELECT COUNT(*) FROM SSZ_HSTZ WHERE oddzial=@odz";
                    SqlCommand cmd_ms = new SqlCommand(sql, cn_ms);
                    cmd_ms.Parameters.AddWithValue("@odz", odz);
                    try
                    {
                        nr_hz = Convert.ToInt32(cmd_ms.ExecuteScalar());
                    }
                    catch
                    {
                    }
                    // Same rule: the server maximum counts only while msa is not "TAK".
                    if (msa != "TAK" && nr_hz > 0)
                    {
                        sql = "SELECT MAX(zlecenie) FROM SSZ_HSTZ WHERE oddzial=@odz";
                        cmd_ms = new SqlCommand(sql, cn_ms);
                        cmd_ms.Parameters.AddWithValue("@odz", odz);
                        try
                        {
                            nr_oh = Convert.ToInt32(cmd_ms.ExecuteScalar());
                        }
                        catch
                        {
                        }
                    }
                    //end stan bazy

                    nr_hz = 0;
                    try
                    {
                        nr_hz = Convert.ToInt32(miz);
                    }
                    catch
                    {
                    }
                    // Threshold = max(server maximum, miz), exactly as for MySQL.
                    nr_hz = Math.Max(nr_oh, nr_hz);


                    // Same per-order loop as the MySQL branch.
                    for (int y = 0; y < t.Rows.Count; y++)
                    {
                        pbs.Value = i;
                        i++;
                        DataRow r = t.Rows[y];


                        vin = r["nr_nadwoz"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        stan_vin = r["stan_opis"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        uwagi = r["uwagi"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        usterki = r["uste"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        wpr_typ = r["typ_zlec"].ToString();
                        try
                        {
                            licznik = Convert.ToInt32(r["licznik"].ToString());
                        }
                        catch
                        {
                            licznik = 0;
                        }
                        try
                        {
                            time_rej = Convert.ToDateTime(r["data"]);
                        }
                        catch
                        {
                            time_rej = DateTime.Now;
                        }
                        // The order number and position are converted without a guard, so
                        // non-numeric values throw.
                        nr_oh = Convert.ToInt32(r["zlecenie"].ToString());
                        oh_pos = Convert.ToInt32(r["pozycja"].ToString());
                        uwagi = uwagi.Replace('\r', ';').Replace('\n', ' ');
                        stan_vin = stan_vin.Replace('\r', ';').Replace('\n', ' ');
                        usterki = usterki.Replace('\r', ';').Replace('\n', ' ');


                        p_as.Text = "Aktualizacja bazy zdalnej - zlecenie: " + nr_oh.ToString() + "  (" + (al_max - i).ToString() + ")";
                        p_as.Refresh();
                        // Repaints the whole form as well as the status label for each order.
                        Refresh();
                        this.Select();

                        updt = true;
                        // The existence check is used only when the threshold is 0.
                        if (nr_hz == 0)
                        {
                            sql = "SELECT COUNT(*) FROM SSZ_HSTZ WHERE zlecenie = " + nr_oh.ToString() + " AND oddzial = @odz";
                            cmd_ms = new SqlCommand(sql, cn_ms);
                            cmd_ms.Parameters.AddWithValue("@odz", odz);
                            try
                            {
                                ile_hz = Convert.ToInt32(cmd_ms.ExecuteScalar());
                            }
                            catch
                            {
                                ile_hz = 0;
                            }
                            updt = ile_hz == 0;

                        }

                        //INSERT
                        if (updt && nr_oh > nr_hz && vin.Trim().Length == 17)
                        {
                            sql = "INSERT INTO SSZ_HSTZ (vin, time_rej, zlecenie, oddzial, typ_zlec, licznik, uwagi, stan, usterki) VALUES (" +
                                "@vin, @time_rej, " +
                                nr_oh.ToString() + ", @odz, @typ_zlec, " +
                                licznik.ToString() + ", @uwagi, @stan, @usterki)";

                            cmd_ms = new SqlCommand(sql, cn_ms);
                            cmd_ms.Parameters.AddWithValue("@vin", vin.Replace("'", "`"));
                            cmd_ms.Parameters.AddWithValue("@time_rej", time_rej);
                            cmd_ms.Parameters.AddWithValue("@odz", odz);
                            cmd_ms.Parameters.AddWithValue("@typ_zlec", wpr_typ.Replace("'", "`"));
                            cmd_ms.Parameters.AddWithValue("@uwagi", uwagi.Substring(0, Math.Min(200, uwagi.Length)));
                            cmd_ms.Parameters.AddWithValue("@stan", stan_vin.Substring(0, Math.Min(200, stan_vin.Length)));
                            cmd_ms.Parameters.AddWithValue("@usterki", usterki.Substring(0, Math.Min(200, usterki.Length)));
                            try
                            {
                                // On failure the order is counted as an error and its details are
                                // skipped.
                                cmd_ms.ExecuteNonQuery();
                            }
                            catch
                            {
                                ile_bl++;
                                continue;
                            }
                            ile_zap++;

                            //wpisy po zleceniu
                            sql = "SELECT @@IDENTITY FROM SSZ_HSTZ";
                            // @@IDENTITY returns the last identity value generated on this
                            // connection, in any scope; its result is used as the parent id of the
                            // detail rows.
                            cmd_ms = new SqlCommand(sql, cn_ms);
                            try
                            {
                                hstz_id = Convert.ToInt32(cmd_ms.ExecuteScalar());
                            }
                            catch
                            {
                                hstz_id = 0;
                            }
                            // The tables are cleared before the detail queries, which still run on
                            // the FoxPro connection cn.
                            t1.Clear();
                            t2.Clear();
                            t3.Clear();
                            sql = "SELECT zlec_op.kod, zlec_op.jednostki, zlec_op.wskaznik, zlec_op.jedn_miary, operacje.opis_1, operacje.opis_2 " +
                                "FROM zlec_op JOIN operacje ON operacje.kod=zlec_op.kod WHERE zlec_op.zlecenie=" + nr_oh.ToString() + " AND zlec_op.pozycja=" + oh_pos.ToString();
                            cmd = new OleDbCommand(sql, cn);
                            d.SelectCommand = cmd;
                            try
                            {
                                d.Fill(t1);
                            }
                            catch
                            {
                            }
                            sql = "SELECT opis_1, opis_2, jednostki, wskaznik, jedn_miary FROM zlec_dod WHERE zlecenie=" + nr_oh.ToString() + " AND pozycja=" + oh_pos.ToString();
                            cmd = new OleDbCommand(sql, cn);
                            d.SelectCommand = cmd;
                            try
                            {
                                d.Fill(t2);
                            }
                            catch
                            {
                            }
                            sql = "SELECT indeks, nazwa, kod_prod, ilosc FROM rezerw WHERE zlecenie=" + nr_oh.ToString() + " AND pozycja=" + oh_pos.ToString();
                            cmd = new OleDbCommand(sql, cn);
                            d.SelectCommand = cmd;
                            try
                            {
                                d.Fill(t3);
                            }
                            catch
                            {
                            }

                            //wpisy SSZ_HSTP
                            t5.Clear();
                            // Detail lines are built in the same formats and order as in the MySQL
                            // branch.
                            for (int j = 0; j < t1.Rows.Count; j++)
                            {
                                kod = t1.Rows[j]["kod"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                opis = t1.Rows[j]["opis_1"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                ident_sw = t1.Rows[j]["opis_2"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                r5 = t5.NewRow();
                                r5["opis"] = (kod.Trim() + "; " + opis.Trim() + " " + ident_sw.Trim());
                                t5.Rows.Add(r5);
                            }

                            for (int j = 0; j < t2.Rows.Count; j++)
                            {
                                opis = t2.Rows[j]["opis_1"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                ident_sw = t2.Rows[j]["opis_2"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                r5 = t5.NewRow();
                                r5["opis"] = (opis.Trim() + " " + ident_sw.Trim());
                                t5.Rows.Add(r5);
                            }

                            for (int j = 0; j < t3.Rows.Count; j++)
                            {
                                kod = t3.Rows[j]["kod_prod"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                nazwa = t3.Rows[j]["nazwa"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                try
                                {
                                    ilosc = Convert.ToDecimal(t3.Rows[j]["ilosc"]);
                                }
                                catch
                                {
                                    ilosc = 0;
                                }
                                r5 = t5.NewRow();
                                r5["opis"] = (kod.Trim() + "; " + nazwa.Trim() + " = " + ilosc.ToString());
                                t5.Rows.Add(r5);
                            }

                            //listing wpisów
                            if (cn_ms.State == System.Data.ConnectionState.Open)
                            {
                                for (int j = 0; j < t5.Rows.Count; j++)
                                {
                                    opis = t5.Rows[j]["opis"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                                    // Blank lines are skipped.
                                    if (opis.Trim().Length == 0) { continue; }
                                    opis = opis.Replace("'", "`").Replace('\r', ';').Replace('\n', ' ');
                                    opis = opis.Substring(0, Math.Min(120, opis.Length));
                                    sql = "INSERT INTO SSZ_HSTP (hstz_id, opis) VALUES (" +
                                        hstz_id.ToString() + ", @opis)";
                                    cmd_ms = new SqlCommand(sql, cn_ms);
                                    // Quotes were already replaced at the previous step, so opis
                                    // is bound as it is.
                                    cmd_ms.Parameters.AddWithValue("@opis", opis);
                                    try
                                    {
                                        cmd_ms.ExecuteNonQuery();
                                    }
                                    catch
                                    {
                                        ile_bl++;
                                    }
                                }
                            }

                        }
                        //end INSERT
                    }
                }
                // Closes the SQL Server connection; cn is closed right after both branches.
                cn_ms.Close();
            }
            //end RODZAJ SERWERA: MS_SQL



            //AKTUALIZACJA DANYCH LOKALNYCH
            cn.Close();
            // The push result is logged only when at least one order was written, and it includes
            // the error count. ile_bl is then reset so the pull phase is counted on its own.
            if (ile_zap != 0 && log) { Moje_funkcje.zap_linia(log_pth, log_plk, "zapisano nowych rekordów: " + ile_zap.ToString() + ", Błędy: " + ile_bl.ToString(), 0); }
            ile_bl = 0;

            // Reopens cn for the pull phase; if it is not open, the method returns without pulling
            // or writing STOP.
            cn.Open();
            if (cn.State != System.Data.ConnectionState.Open)
            {
                return;
            }

            // A failed count is treated as an empty local table.
            sql = "SELECT COUNT(*) FROM hist_zl";
            cmd = new OleDbCommand(sql, cn);
            try
            {
                nr_hz = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch
            {
                nr_hz = 0;
            }

            if (nr_hz > 0)
            {
                // Highest remote id already copied from other branches. OleDb binds '?' by
                // position, so the parameter name does not matter. If only this branch's rows
                // exist, MAX returns null, the conversion throws, and the catch sets 0, so
                // everything is pulled.
                sql = "SELECT MAX(hstz_id) FROM hist_zl WHERE oddzial<>?";
                cmd = new OleDbCommand(sql, cn);
                cmd.Parameters.AddWithValue("oddzial", odz);
                try
                {
                    nr_hz = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch
                {
                    nr_hz = 0;
                }

            }

            // Pulls rows above the local maximum that belong to other branches. Example: a local
            // maximum of 800 fetches ids 801 and up. hstz_id is put in the SQL text as an integer,
            // and @odz works with both server libraries.
            sql = "SELECT * FROM SSZ_HSTZ WHERE hstz_id>" + nr_hz.ToString() + " AND oddzial<>@odz";
            //RODZAJ SERWERA: MYSQL
            if (serv_rodz == "MYSQL")
            {
                MySqlConnection cn_ms = new MySqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    MySqlCommand cmd_ms = new MySqlCommand(sql, cn_ms);
                    cmd_ms.Parameters.AddWithValue("@odz", odz);
                    da_ms.SelectCommand = cmd_ms;
                    try
                    {
                        // A failed remote read leaves t4 empty, so nothing is written locally.
                        da_ms.Fill(t4);
                    }
                    catch
                    {
                    }
                }
                cn_ms.Close();
            }
            else //RODZAJ SERWERA: MS_SQL
            {
                SqlConnection cn_ms = new SqlConnection(cs);
                cn_ms.Open();
                if (cn_ms.State == System.Data.ConnectionState.Open)
                {
                    SqlCommand cmd_ms = new SqlCommand(sql, cn_ms);
                    cmd_ms.Parameters.AddWithValue("@odz", odz);
                    da_sql.SelectCommand = cmd_ms;
                    try
                    {
                        da_sql.Fill(t4);
                    }
                    catch
                    {
                    }
                }
                cn_ms.Close();
            }


            // The grid now shows the pulled rows instead of the pushed ones.
            grid_k.DataSource = t4;
            lab_info.Text = t4.Rows.Count.ToString();
            this.Refresh();


            //aktualizacja bazy danych VFP
            p_as.Text = "aktualizacja danych w bazie lokalnej...";
            p_as.Refresh();
            pbs.Minimum = 0;
            pbs.Maximum = t4.Rows.Count;

            // The progress counter and the written-row count start again for the pull loop.
            i = 0;
            ile_zap = 0;

            // One pass per pulled remote order.
            for (int y = 0; y < t4.Rows.Count; y++)
            {
                pbs.Value = i;
                i++;
                DataRow r = t4.Rows[y];

                odz_z = r["oddzial"].ToString();
                vin = r["vin"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                stan_vin = r["stan"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                uwagi = r["uwagi"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                usterki = r["usterki"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                wpr_typ = r["typ_zlec"].ToString();
                // Unlike the push phase, the counter is converted without a guard here, so a
                // non-integer value throws.
                licznik = Convert.ToInt32(r["licznik"].ToString());
                try
                {
                    time_rej = Convert.ToDateTime(r["time_rej"]);

                }
                catch
                {
                    time_rej = DateTime.Now;
                }
                nr_oh = Convert.ToInt32(r["zlecenie"].ToString());
                // The remote id is kept as the local hstz_id, and the next run's MAX(hstz_id)
                // depends on this.
                hstz_id = Convert.ToInt32(r["hstz_id"].ToString());

                uwagi = uwagi.Replace('\r', ';').Replace('\n', ' ');
                stan_vin = stan_vin.Replace('\r', ';').Replace('\n', ' ');
                usterki = usterki.Replace('\r', ';').Replace('\n', ' ');


                //INSERT - baza lokalna: VFP
                if (odz_z != odz)
                {
                    // The date is written as a FoxPro {^...} literal from the short date string.
                    // The six '?' placeholders are filled by position, so the AddWithValue calls
                    // below must stay in the order vin, oddzial, typ_zlec, uwagi, stan, usterki.
                    sql = "INSERT INTO HIST_ZL (hstz_id, vin, time_rej, zlecenie, oddzial, typ_zlec, licznik, uwagi, stan, usterki) VALUES (" +
                        hstz_id.ToString() + ", ?, {^" +
                        time_rej.ToShortDateString() + "}, " +
                        nr_oh.ToString() + ", ?, ?, " +
                        licznik.ToString() + ", ?, ?, ?)";

                    cmd = new OleDbCommand(sql, cn);
                    cmd.Parameters.AddWithValue("vin", vin.Replace("'", "`"));
                    cmd.Parameters.AddWithValue("oddzial", odz_z);
                    cmd.Parameters.AddWithValue("typ_zlec", wpr_typ);
                    // The same 200-character limits as on the push side.
                    cmd.Parameters.AddWithValue("uwagi", uwagi.Substring(0, Math.Min(200, uwagi.Length)));
                    cmd.Parameters.AddWithValue("stan", stan_vin.Substring(0, Math.Min(200, stan_vin.Length)));
                    cmd.Parameters.AddWithValue("usterki", usterki.Substring(0, Math.Min(200, usterki.Length)));
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        // ile_zap is incremented after the catch, so it counts attempted inserts;
                        // failures are counted separately in ile_bl.
                        ile_bl++;
                    }
                    ile_zap++;

                    //dane szczegółowe do zlecenia
                    t1.Clear();
                    // Fetches the detail lines of this order from the server. t1 keeps its columns
                    // from the push phase after Clear, and Fill adds hstp_id, hstz_id and opis as
                    // needed.
                    sql = "SELECT hstp_id, hstz_id, opis FROM SSZ_HSTP WHERE hstz_id=" + hstz_id.ToString();

                    //RODZAJ SERWERA: MYSQL
                    if (serv_rodz == "MYSQL")
                    {
                        // A new remote connection is opened and closed for every pulled order.
                        MySqlConnection cn_ms = new MySqlConnection(cs);
                        cn_ms.Open();
                        if (cn_ms.State == System.Data.ConnectionState.Open)
                        {
                            MySqlCommand cmd_ms = new MySqlCommand(sql, cn_ms);
                            da_ms.SelectCommand = cmd_ms;
                            try
                            {
                                da_ms.Fill(t1);
                            }
                            catch
                            {
                            }
                        }
                        cn_ms.Close();
                    }
                    else //RODZAJ SERWERA: MS_SQL
                    {
                        // The SQL Server equivalent of the detail fetch.
                        SqlConnection cn_ms = new SqlConnection(cs);
                        cn_ms.Open();
                        if (cn_ms.State == System.Data.ConnectionState.Open)
                        {
                            SqlCommand cmd_ms = new SqlCommand(sql, cn_ms);
                            da_sql.SelectCommand = cmd_ms;
                            try
                            {
                                da_sql.Fill(t1);
                            }
                            catch
                            {
                            }
                        }
                        cn_ms.Close();
                    }

                    // Each remote detail line is copied with its remote hstp_id, so local and
                    // remote rows share ids.
                    for (int j = 0; j < t1.Rows.Count; j++)
                    {
                        r5 = t1.Rows[j];
                        opis = r5["opis"].ToString().Replace("'", "`").Replace(@"\", "/").Trim();
                        int hstp_id = Convert.ToInt32(r5["hstp_id"].ToString());

                        // The parent id and the line id go into the SQL text as integers; the text
                        // is bound to the single '?'.
                        sql = "INSERT INTO hist_zp (hstz_id, hstp_id, opis) VALUES (" +
                            hstz_id.ToString() + ", " +
                            hstp_id.ToString() + ", ?)";

                        cmd = new OleDbCommand(sql, cn);
                        cmd.Parameters.AddWithValue("opis", opis.Replace("'", "`"));
                        try
                        {
                            // A failed line insert is counted and the loop continues with the next
                            // line.
                            cmd.ExecuteNonQuery();
                        }
                        catch
                        {
                            ile_bl++;
                        }
                    }
                }
                //end INSERT - baza lokalna: VFP

            }//for (int y = 0; y < t4.Rows.Count; y++)

            // The pull result is logged only when at least one order was attempted.
            cn.Close();
            if (ile_zap != 0 && log) { Moje_funkcje.zap_linia(log_pth, log_plk, "pobrano nowych rekordów: " + ile_zap.ToString() + ", Błędów: " + ile_bl.ToString(), 0); }

            // Resets the bar and records the finish time in p_ts1.
            pbs.Value = 0;
            p_ts1.Text = DateTime.Now.ToString();

            // When rts is positive, p_ts2 shows the finish time plus rts minutes, for example 15
            // gives now + 15 minutes. A non-numeric rts throws here, after all data has been
            // written but before STOP is logged.
            if (Convert.ToInt32(rts) > 0)
            {
                p_ts2.Text = DateTime.Now.AddMinutes(Convert.ToInt32(rts)).ToString();
            }

            // Written only on this normal path.
            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "SRV - STOP", 0); }

            // Final status text; lab_fun, shown at the start, is hidden again.
            p_as.Text = "zakończono...";
            lab_fun.Visible = false;
            this.Refresh();

        }
    }
}
