/*
 * Copies document records in both directions between a local Visual FoxPro database (SPS.DBC,
 * opened through the VFPOLEDB provider) and a server database, which is MySQL when serv_rodz is
 * "MYSQL" and SQL Server otherwise. The first pass reads register rows newer than msc months,
 * writes each row with a 17-character VIN into the server table SSZ_DOKS, and mirrors it into the
 * local dok_cent table. The second pass reads SSZ_DOKS rows newer than msc months before the
 * latest local dok_cent date, and adds to dok_cent those it lacks, finding the vehicle by VIN.
 * Both passes treat a record as present when its oddzial and transakcja pair already exists. Form
 * fields supply the paths, connection string, branch and intervals, and progress goes to labels, a
 * progress bar and the log when log is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using MySql.Data;
using MySql.Data.MySqlClient;

namespace CV_MONITOR
{
    public partial class F_main : Form
    {
        /// <summary>
        /// Runs the full synchronisation on the UI thread and returns early, without touching any
        /// database, when the SPS folder or SPS.DBC is missing. Exceptions from opening connections
        /// or from non-guarded conversions are not caught here and end the run part-way.
        /// </summary>
        private void transfer_KST_ZS()
        {
            if (log) Moje_funkcje.zap_linia(log_pth, log_plk, "KST-faktury - START", 0);
            pg0.Visible = false;
            string sc = "";
            // Both the folder and the SPS.DBC container inside it must exist, or the status label
            // is set and the method stops.
            if (Directory.Exists(pth_sps))
            {
                sc = pth_sps + @"\SPS.DBC";
                if (!File.Exists(sc))
                {
                    p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SPS...";
                    if (log) Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_SPS w: " + pth_sps, 0);
                    return;
                }
            }
            else
            {
                p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SPS...";
                if (log) Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono lokalizacji systemu WIN_SPS", 0);
                return;
            }

            lab_fun.Text = "Koszty i przychody salonu - faktury";
            lab_fun.Visible = true;
            p_ak.Text = "pobieram faktury z SPS-a ";

            // dstb receives the source register rows. dsl is a scratch table reused later for each
            // VIN lookup and is cleared before each fill.
            DataTable dstb = new DataTable();
            DataTable dsl = new DataTable();
            // Cutoff date for the source query: with msc = 3, only rows dated after three months
            // before today are read. The string follows the current culture's short date format
            // and is placed inside a FoxPro {^...} date literal.
            string ssps_o = DateTime.Now.AddMonths(-Convert.ToInt16(msc)).ToShortDateString();
            OleDbConnection sc1 = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + sc);
            OleDbDataAdapter sda = new OleDbDataAdapter();
            sc1.Open();
            if (sc1.State != ConnectionState.Open) return;

            // The LEFT JOIN keeps register rows that have no matching vehicle; their nr_podw comes
            // back empty, so the VIN length test in the loop skips them. ORDER BY data makes the
            // loop handle the oldest rows first.
            string sql = "SELECT rejestr.rodzaj, rejestr.data, rejestr.dokument_k, rejestr.z_dnia, rejestr.wart_r, rejestr.time_rej, rejestr.transakcja, rejestr.typ_zak, rejestr.typ_spr, ";
            sql += "rejestr.pozycja, pojazdy.nr_podw, pojazdy.nr_komis FROM rejestr LEFT JOIN pojazdy ON pojazdy.pozycja=rejestr.pozycja ";
            sql += "WHERE (rejestr.rodzaj='PZ' OR rejestr.rodzaj='ZC' OR rejestr.rodzaj='FV' OR rejestr.rodzaj='FR') AND rejestr.data>{^" + ssps_o + "} ORDER BY data";
            OleDbCommand sCommand = new OleDbCommand(sql, sc1);

            sda.SelectCommand = sCommand;
            sda.Fill(dstb);
            sc1.Close();
            grid_k.DataSource = dstb;
            lab_info.Text = dstb.Rows.Count.ToString();
            this.Refresh();

            p_ak.Text = "pobrano: " + dstb.Rows.Count.ToString() + ", aktualizacja danych na serwerze..."; p_ak.Refresh();
            pbk.Minimum = 0;
            // The loop sets the bar value from 0 to Count-1, so it never quite reaches this
            // maximum.
            pbk.Maximum = dstb.Rows.Count;

            string vin = "";
            int pz = 0;
            string typ_zak = "";
            string typ_spr = "";
            string trans = "";
            decimal wart;
            Int64 nr_komis = 0;
            string dokument;
            int dok_id = 0;
            string rodzaj = "";
            int ile = 0;
            int ile_rek = 0;
            int ile2 = 0;
            string oddzial = "";
            DataRow drow = null;

            // Both adapters are kept for the second pass; only the one matching serv_rodz is used.
            MySqlDataAdapter myda = new MySqlDataAdapter();
            SqlDataAdapter da = new SqlDataAdapter();

            #region transfer danych z SPS do bazy salonu i CV

            //przeniesienie danych do bazy, dodanie nowych
            sc = "";
            // Repeats the location check from the start of the method before building a fresh
            // connection for the per-row writes.
            if (Directory.Exists(pth_sps))
            {
                sc = pth_sps + @"\SPS.DBC";
                if (!File.Exists(sc))
                {
                    p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SPS...";
                    return;
                }
            }
            // This connection is opened and closed once per qualifying row, around the dok_cent
            // check and insert.
            sc1 = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + sc);
            sda = new OleDbDataAdapter();
            ile_rek = dstb.Rows.Count;

            string sql_ssz;
            for (int a = 0; a < ile_rek; a++)
            {
                pbk.Value = a;
                drow = dstb.Rows[a];
                // A null or non-numeric pozycja becomes -1, so it cannot be confused with the 0
                // that the dok_cent insert rejects.
                try { pz = Convert.ToInt32(drow["pozycja"]); }
                catch { pz = -1; }
                vin = drow["nr_podw"].ToString();
                DateTime data;
                // The document date is taken from z_dnia, not from the data column used for
                // filtering. An unreadable value becomes DateTime.MinValue.
                try { data = Convert.ToDateTime(drow["z_dnia"]); } catch { data = DateTime.MinValue; }
                rodzaj = drow["rodzaj"].ToString();
                dokument = drow["dokument_k"].ToString();
                try { nr_komis = Convert.ToInt64(drow["nr_komis"]); }
                catch { nr_komis = 0; }
                // wart_r has no fallback. A null value makes Convert.ToDecimal throw, and the
                // exception leaves the method.
                wart = Convert.ToDecimal(drow["wart_r"]);
                trans = drow["transakcja"].ToString();
                typ_zak = drow["typ_zak"].ToString();
                typ_spr = drow["typ_spr"].ToString();
                // Reset per row, so it stays 0 whenever the server already holds the record and
                // nothing new is inserted.
                dok_id = 0;


                // Only rows whose trimmed VIN is exactly 17 characters are sent anywhere. Rows
                // with no joined vehicle, or a shorter number, are skipped in both stores.
                if (vin.Trim().Length == 17)
                {

                    // zapisanie dok w SSZ-DOKS
                    if (serv_rodz == "MYSQL")
                    {
                        MySqlConnection conn = new MySqlConnection(cs);
                        conn.Open();
                        if (conn.State == ConnectionState.Open)
                        {
                            // An empty SSZ_DOKS leaves ile at 0 and goes straight to the insert.
                            // Otherwise ile becomes the number of rows with the same branch and
                            // transaction, and any match blocks the insert.
                            sql_ssz = "SELECT COUNT(*) FROM SSZ_DOKS";
                            MySqlCommand my_sel2 = new MySqlCommand(sql_ssz, conn);
                            ile = Convert.ToInt32(my_sel2.ExecuteScalar());
                            if (ile > 0)
                            {
                                sql_ssz = "SELECT COUNT(*) FROM SSZ_DOKS WHERE oddzial=@odz AND transakcja=@trans";
                                my_sel2 = new MySqlCommand(sql_ssz, conn);
                                my_sel2.Parameters.AddWithValue("@odz", odz ?? "");
                                my_sel2.Parameters.AddWithValue("@trans", trans);
                                ile = Convert.ToInt32(my_sel2.ExecuteScalar());
                            }

                            if (ile == 0)
                            {
                                sql = "INSERT INTO SSZ_DOKS (oddzial, data, rodzaj, dokument, transakcja, vin, typ_zak, typ_spr, nr_komis, wartosc, pozycja) VALUES (";
                                // nr_komis, the value and pozycja are written as literals. A value
                                // printed as 1234,50 under a comma-decimal culture becomes 1234.50
                                // so the server reads it as a number.
                                sql += "@odz, @data, @rodzaj, @dokument, @trans, @vin, @typ_zak, @typ_spr, " + nr_komis.ToString() + ", " + wart.ToString().Replace(",", ".") + ", " + pz.ToString() + ")";
                                my_sel2 = new MySqlCommand(sql, conn);
                                my_sel2.Parameters.AddWithValue("@odz", odz ?? "");
                                my_sel2.Parameters.AddWithValue("@data", data.Date);
                                my_sel2.Parameters.AddWithValue("@rodzaj", rodzaj);
                                my_sel2.Parameters.AddWithValue("@dokument", dokument);
                                my_sel2.Parameters.AddWithValue("@trans", trans);
                                my_sel2.Parameters.AddWithValue("@vin", vin);
                                my_sel2.Parameters.AddWithValue("@typ_zak", typ_zak);
                                my_sel2.Parameters.AddWithValue("@typ_spr", typ_spr);
                                my_sel2.ExecuteNonQuery();
                                // ile2 counts server inserts in this pass and is logged after the
                                // loop.
                                ile2 += 1;
                                //daj id dodanego rekordu
                                sql_ssz = "SELECT LAST_INSERT_ID()";
                                my_sel2 = new MySqlCommand(sql_ssz, conn);
                                dok_id = Convert.ToInt32(my_sel2.ExecuteScalar());
                            }
                        }
                        conn.Close();
                    }
                    else
                    {
                        SqlConnection conn = new SqlConnection(cs);
                        conn.Open();
                        if (conn.State == ConnectionState.Open)
                        {
                            sql_ssz = "SELECT COUNT(*) FROM SSZ_DOKS";
                            SqlCommand my_sel2 = new SqlCommand(sql_ssz, conn);
                            ile = Convert.ToInt32(my_sel2.ExecuteScalar());
                            if (ile > 0)
                            {
                                sql_ssz = "SELECT COUNT(*) FROM SSZ_DOKS WHERE oddzial=@odz AND transakcja=@trans";
                                my_sel2 = new SqlCommand(sql_ssz, conn);
                                my_sel2.Parameters.AddWithValue("@odz", odz ?? "");
                                my_sel2.Parameters.AddWithValue("@trans", trans);
                                ile = Convert.ToInt32(my_sel2.ExecuteScalar());
                            }

                            if (ile == 0)
                            {
                                sql = "INSERT INTO SSZ_DOKS (oddzial, data, rodzaj, dokument, transakcja, vin, typ_zak, typ_spr, nr_komis, wartosc, pozycja) VALUES (";
                                // Same literal handling as the MySQL branch: nr_komis, the
                                // dot-normalised value and pozycja are built into the SQL text.
                                sql += "@odz, @data, @rodzaj, @dokument, @trans, @vin, @typ_zak, @typ_spr, " + nr_komis.ToString() + ", " + wart.ToString().Replace(",", ".") + ", " + pz.ToString() + ")";
                                my_sel2 = new SqlCommand(sql, conn);
                                my_sel2.Parameters.AddWithValue("@odz", odz ?? "");
                                my_sel2.Parameters.AddWithValue("@data", data.Date);
                                my_sel2.Parameters.AddWithValue("@rodzaj", rodzaj);
                                my_sel2.Parameters.AddWithValue("@dokument", dokument);
                                my_sel2.Parameters.AddWithValue("@trans", trans);
                                my_sel2.Parameters.AddWithValue("@vin", vin);
                                my_sel2.Parameters.AddWithValue("@typ_zak", typ_zak);
                                my_sel2.Parameters.AddWithValue("@typ_spr", typ_spr);
                                my_sel2.ExecuteNonQuery();
                                ile2 += 1;
                                //daj id dodanego rekordu
                                sql_ssz = "SELECT @@IDENTITY";
                                my_sel2 = new SqlCommand(sql_ssz, conn);
                                dok_id = Convert.ToInt32(my_sel2.ExecuteScalar());
                            }
                        }
                        conn.Close();
                    }


                    //zapisanie dok w DOK_CENT bazy SPS
                    sc1.Open();
                    if (sc1.State == ConnectionState.Open)
                    {
                        // The branch code odz is converted to an integer and embedded as a number,
                        // while the transaction goes through an OLE DB positional parameter.
                        sql = "SELECT COUNT(*) FROM dok_cent WHERE transakcja=? AND oddzial=" + Convert.ToInt32(odz).ToString();
                        OleDbCommand sc2 = new OleDbCommand(sql, sc1);
                        sc2.Parameters.AddWithValue("?", trans);
                        // Starting at -1 means a failed count leaves ile nonzero, so no insert is
                        // attempted for that row.
                        ile = -1;
                        try { ile = Convert.ToInt32(sc2.ExecuteScalar()); }
                        catch { }

                        dsl.Clear();
                        // The row is mirrored locally only when dok_cent has no record for this
                        // transaction and branch and pozycja is nonzero. dok_id is the new server
                        // key, or 0 when the server record already existed.
                        if ((ile == 0) && (pz != 0))
                        {
                            sql = "INSERT INTO dok_cent (pozycja, dok_id, data, vin, rodzaj, dokument, transakcja, wartosc, oddzial, typ_zak, typ_spr) VALUES (";
                            // OLE DB binds "?" parameters by position, so the AddWithValue calls
                            // below must follow the order of the ? marks: vin, rodzaj, dokument,
                            // transakcja, typ_zak, typ_spr.
                            sql += pz.ToString() + ", " + dok_id.ToString() + ", {^" + data.ToShortDateString() + "}, ?, ?, ?, ?, " + wart.ToString().Replace(",", ".") + ", " + Convert.ToInt32(odz).ToString() + ", ?, ?)";
                            sc2 = new OleDbCommand(sql, sc1);
                            sc2.Parameters.AddWithValue("?", vin);
                            sc2.Parameters.AddWithValue("?", rodzaj);
                            sc2.Parameters.AddWithValue("?", dokument);
                            sc2.Parameters.AddWithValue("?", trans);
                            sc2.Parameters.AddWithValue("?", typ_zak);
                            sc2.Parameters.AddWithValue("?", typ_spr);
                            sc2.ExecuteNonQuery();
                        }
                    }
                    sc1.Close();

                }

            }

            // dok_id in the log message below still holds whatever the last row of the first pass
            // left in it.
            if ((ile2 != 0) && (log))
                Moje_funkcje.zap_linia(log_pth, log_plk, "zapisano nowych rekordów: " + ile2.ToString(), 0);

            #endregion

            #region transfer danych z bazy CV-KST do bazy SPS

            DataTable dt2 = new DataTable();
            DateTime dt;
            //pobranie danych z serwera
            sc = pth_sps + @"\SPS.DBC";
            sc1 = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + sc);
            // This connection stays open for the whole second loop and is closed after it. If it
            // fails to open, dt2 stays empty and the loop does nothing.
            sc1.Open();
            if (sc1.State == ConnectionState.Open)
            {
                sql = "SELECT MAX(data) FROM dok_cent";
                OleDbCommand sc2 = new OleDbCommand(sql, sc1);
                // MAX(data) on an empty dok_cent yields DBNull, and converting that throws, so the
                // current time is used instead. With msc = 2 and a latest date in May, server rows
                // dated after the same day in March are fetched.
                try { dt = Convert.ToDateTime(sc2.ExecuteScalar()); } catch { dt = DateTime.Now; }
                ssps_o = dt.AddMonths(-Convert.ToInt16(msc)).ToShortDateString();

                //pobranie dok z serwera wstawionych w danym miesiącu
                sql = "SELECT * FROM SSZ_DOKS WHERE data>'" + ssps_o + "'";
                if (serv_rodz == "MYSQL")
                {
                    MySqlConnection conn = new MySqlConnection(cs);
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                    {
                        MySqlCommand sCommand2 = new MySqlCommand(sql, conn);
                        myda.SelectCommand = sCommand2;
                        myda.Fill(dt2);
                    }
                    conn.Close();
                }
                else
                {
                    SqlConnection conn = new SqlConnection(cs);
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                    {
                        SqlCommand sCommand2 = new SqlCommand(sql, conn);
                        da.SelectCommand = sCommand2;
                        da.Fill(dt2);
                    }
                    conn.Close();
                }
            }

            grid_k.DataSource = dt2;
            lab_info.Text = dt2.Rows.Count.ToString();
            this.Refresh();
            if (log) Moje_funkcje.zap_linia(log_pth, log_plk, "zapis dokumentów w bazie lokalnej (id>" + dok_id.ToString() + ", ilość: " + dt2.Rows.Count.ToString() + ")", 0);

            //przeniesienie danych do bazy, dodanie nowych
            p_ak.Text = "aktualizacja danych w bazie lokalnej SPS..."; p_ak.Refresh();
            pbk.Minimum = 0;
            pbk.Maximum = dt2.Rows.Count;

            err_info = "INSERT dok_cent";
            err_ile = 0;
            ile2 = 0;

            // For each server record, the loop checks whether dok_cent already holds its
            // transaction for that branch. If not, it finds the local vehicle by VIN and inserts
            // the record.
            for (int a = 0; a < dt2.Rows.Count; a++)
            {
                pbk.Value = a;
                drow = dt2.Rows[a];
                // Expects SSZ_DOKS to return a dok_id column. A null there, or in data, wartosc or
                // nr_komis, throws out of the method.
                dok_id = Convert.ToInt32(drow["dok_id"]);
                dt = Convert.ToDateTime(drow["data"]);
                rodzaj = drow["rodzaj"].ToString();
                // Quotes are turned into backticks and backslashes into slashes before the values
                // are bound as parameters.
                dokument = drow["dokument"].ToString().Trim().Replace("'", "`").Replace("\\", "/");
                wart = Convert.ToDecimal(drow["wartosc"]);
                vin = drow["vin"].ToString().Replace("'", "`").Replace("\\", "/");
                typ_zak = drow["typ_zak"].ToString();
                typ_spr = drow["typ_spr"].ToString();
                nr_komis = Convert.ToInt64(drow["nr_komis"]);
                trans = drow["transakcja"].ToString();
                oddzial = drow["oddzial"].ToString().Trim();
                ile = 0;

                // oddzial is written straight into the SQL text, so only values made of digits,
                // dots or minus signs are accepted. For example, "12" passes, while "A1" or an
                // empty value is skipped and counted in err_ile.
                if (oddzial.Length == 0 || !oddzial.All(c => char.IsDigit(c) || c == '.' || c == '-'))
                {
                    err_ile++;
                    continue;
                }

                if (sc1.State == ConnectionState.Open)
                {
                    sql = "SELECT COUNT(*) FROM dok_cent WHERE transakcja=? AND oddzial=" + oddzial;
                    OleDbCommand sc2 = new OleDbCommand(sql, sc1);
                    sc2.Parameters.AddWithValue("?", trans);
                    // If the count fails, ile keeps the 0 set above, so the insert is still
                    // attempted. The failure is logged whether or not log is on.
                    try { ile = Convert.ToInt32(sc2.ExecuteScalar()); }
                    catch { Moje_funkcje.zap_linia(log_pth, log_plk, a.ToString() + " - error count: " + trans + "  " + oddzial, 0); }

                    if (ile == 0)                    //jezeli nie ma pozycji w glownej bazie
                    {
                        sql = "SELECT pozycja FROM POJAZDY WHERE nr_podw=?";
                        sc2 = new OleDbCommand(sql, sc1);
                        sc2.Parameters.AddWithValue("?", vin);
                        // dsl is cleared before each fill so that only this VIN's vehicles are in
                        // it. The first matching pozycja is used.
                        dsl.Clear();
                        sda.SelectCommand = sc2;
                        sda.Fill(dsl);
                        pz = 0;
                        if (dsl.Rows.Count > 0)
                        {
                            drow = dsl.Rows[0];
                            pz = Convert.ToInt32(drow["pozycja"]);
                            // A vehicle row whose pozycja is 0 is treated as no match, and nothing
                            // is inserted.
                            if (pz != 0)
                            {
                                sql = "INSERT INTO dok_cent (pozycja, vin, rodzaj, data, dokument, wartosc, transakcja, oddzial, typ_zak, typ_spr, dok_id) VALUES (";
                                // Same positional binding as the first pass: the ? marks take vin,
                                // rodzaj, dokument, transakcja, typ_zak and typ_spr in that order.
                                // The date, value, branch and dok_id are built into the text.
                                sql += pz.ToString() + ", ?, ?, {^" + dt.ToShortDateString() + "}, ?, " + wart.ToString().Replace(",", ".") + ", ?, " + oddzial + ", ?, ?, " + dok_id.ToString() + ")";
                                sc2 = new OleDbCommand(sql, sc1);
                                sc2.Parameters.AddWithValue("?", vin);
                                sc2.Parameters.AddWithValue("?", rodzaj);
                                sc2.Parameters.AddWithValue("?", dokument);
                                sc2.Parameters.AddWithValue("?", trans);
                                sc2.Parameters.AddWithValue("?", typ_zak);
                                sc2.Parameters.AddWithValue("?", typ_spr);
                                // Failed inserts add to the same err_ile counter as rejected
                                // branch codes, so the error log line reports both together.
                                try { sc2.ExecuteNonQuery(); ile2 += 1; }
                                catch { err_ile++; }
                            }
                        }
                    }
                }
            }
            sc1.Close();

            // Written whenever errors occurred, even when log is off.
            if (err_ile != 0)
                Moje_funkcje.zap_linia(log_pth, log_plk, "E " + err_info + " " + err_ile.ToString(), 0);

            if ((ile2 != 0) & (log))
                Moje_funkcje.zap_linia(log_pth, log_plk, "pobrano nowych rekordów: " + ile2.ToString(), 0);

            #endregion

            // p_tk1 shows when the run finished. When rtk is positive, p_tk2 shows the time rtk
            // minutes later, for example 30 minutes after the finish.
            pbk.Value = 0;
            p_tk1.Text = DateTime.Now.ToString();
            if (Convert.ToInt32(rtk) > 0)
                p_tk2.Text = DateTime.Now.AddMinutes(Convert.ToInt32(rtk)).ToString();

            if (log) Moje_funkcje.zap_linia(log_pth, log_plk, "KST-SRV - STOP", 0);

            p_ak.Text = "zakończono...";
            lab_fun.Visible = false;
            this.Refresh();
        }

    }
}
