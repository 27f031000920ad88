/*
 * Drives a periodic data-exchange monitor window. The constructor reads the configuration, fixes
 * the thread culture's date patterns, opens a test connection to a MySQL or SQL Server database,
 * and creates or checks the expected tables and indexes, recording failure in is_ok. When the
 * window first appears, F_main_Shown runs each enabled transfer once and writes each next-run time
 * into a label. It then starts a one-second timer whose tick handler parses those labels back into
 * times, runs any transfer that is due, and redraws a shared progress bar. The date labels are the
 * only schedule state, so they must keep parsing under the culture set in the constructor.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.Collections;
using MySql.Data.MySqlClient;

namespace CV_MONITOR
{
    public partial class F_main : Form
    {
        /// <summary>
        /// Version text shown in the window title and written to the log at start.
        /// </summary>
        private string ver = "1.35";

        /// <summary>
        /// Connection string; for MySQL it is built from serv, bz, usr and pwd when the configured
        /// value is empty.
        /// </summary>
        public string cs = "";
        public string serv = "";
        public string serv_rodz = "";
        public string bz = "";
        public string usr = "";
        public string pwd = "";
        /// <summary>
        /// Gate for all database work: it starts as "TAK" and is set to "NIE" by any failed
        /// connection test or unknown server type, which blocks table checks, transfers and the
        /// timer.
        /// </summary>
        public string is_ok = "TAK";
        public string odz = "";
        public string lsm = "";
        public string lsmk = "";
        public string ltsk = "";
        public string ltmk = "";

        public string msc = "";
        public string msa = "";
        public string miz = "";
        /// <summary>
        /// Interval strings in minutes, parsed with Convert.ToInt16 both at show time and on every
        /// tick. A positive value schedules repeats, zero runs once at start, and a negative value
        /// never runs; non-numeric text throws a FormatException.
        /// </summary>
        public string rtm = "";
        public string rts = "";
        public string rta = "";
        public string rto = "";
        public string rtk = "";

        /// <summary>
        /// Data folders; only the MGZ, SRV and SPS paths are checked here, each for its .DBC file,
        /// to label the group boxes.
        /// </summary>
        private string pth_mgz = "";
        private string pth_srv = "";
        private string pth_sps = "";
        private string pth_ftr = "";

        private string log_pth = "c:\\cv_log";
        private string log_plk = "cv_log.txt";

        /// <summary>
        /// When true, the timer closes the program once the clock reaches 23:00.
        /// </summary>
        private bool st23 = true;

        /// <summary>
        /// Logging is on only if log_pth already exists as a directory; nothing creates it.
        /// </summary>
        private bool log;
        private string err_info = "";
        private int err_ile = 0;

        //---------------------------------------START-----------------------------
        public F_main()
        {
            // The culture is cloned and assigned to the thread so that DateTime.ToString and
            // Convert.ToDateTime use the same yyyy/MM/dd pattern. The schedule labels are written
            // and parsed back with it.
            CultureInfo newCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            newCulture.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";
            newCulture.DateTimeFormat.LongDatePattern = "yyyy/MM/dd HH:mm:ss";
            System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;

            InitializeComponent();
            // The timer is kept stopped until F_main_Shown decides whether scheduled work should
            // run.
            timer1.Stop();
            timer1.Interval = 1000; // milisekundy czyli 1000 = 1 sekunda

            //-----------
            get_config _cfg = new get_config();
            serv_rodz = _cfg.ConnRodzaj;
            cs = _cfg.ConnString;
            serv = _cfg.ConnServer;
            bz = _cfg.ConnBaza;
            usr = _cfg.ConnUser;
            pwd = _cfg.ConnPass;
            odz = _cfg.OdzNum;
            // This is a substring test against "01234", so for example "3" stays and "7" is
            // replaced by "0".
            if (!"01234".Contains(odz)) { odz = "0"; }
            lsm = _cfg.ListaMag;
            if (lsm == null) { lsm = ""; }
            lsmk = _cfg.ListaKST;
            if (lsmk == null) { lsmk = ""; }
            ltsk = _cfg.SRV_KST;
            if (ltsk == null) { ltsk = ""; }
            ltmk = _cfg.MGZ_KST;
            if (ltmk == null) { ltmk = ""; }
            rtm = _cfg.RepTimeMGZ;
            rts = _cfg.RepTimeSRV;
            rta = _cfg.RepTimeSPS;
            rto = _cfg.RepTimeODB;
            rtk = _cfg.RepTimeKST;
            // Empty or missing values fall back to defaults here; the paths below only turn null
            // into an empty string.
            msc = _cfg.MsCount; if (msc == null || msc.Length == 0) { msc = "24"; }
            msa = _cfg.MsAll;   if (msa == null || msa.Length == 0) { msa = "NIE"; }
            miz = _cfg.MinZlec; if (miz == null || miz.Length == 0) { miz = "0"; }
            pth_mgz = _cfg.PathMGZ; if(pth_mgz == null || pth_mgz.Length == 0) { pth_mgz = ""; }
            pth_srv = _cfg.PathSRV; if (pth_srv == null || pth_srv.Length == 0) { pth_srv = ""; }
            pth_sps = _cfg.PathSPS; if (pth_sps == null || pth_sps.Length == 0) { pth_sps = ""; }
            pth_ftr = _cfg.PathFTR; if (pth_ftr == null || pth_ftr.Length == 0) { pth_ftr = ""; }

            // Any value other than exactly "NIE", including null, enables the 23:00 stop.
            st23 = (_cfg.Stop_23 != "NIE");

            // Log lines are written only when this check succeeds.
            if (Directory.Exists(log_pth)) { log = true; }
            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "START --- wersja: " + ver + " ---", 0); }
            
            this.Text = "MONITOR WYMIANY (" + ver + 
                        ") - Oddz.nr:(" + odz + ")" + miz + 
                        " (log: " + (log ? "on" : "off") + ")" +
                        "(" + msc + ")(stop:"+ (st23 ? "T" : "N")+")";
            //--------------
            //baza danych dostępność        
            if (serv_rodz == "MYSQL")
            {
                // When no full string is configured, MySQL is reached through parts built from
                // server, database, user and password. SQL Server instead requires a complete
                // ConnString.
                if (cs.Length == 0)
                {
                    cs = "Server=" + serv + "; Database=" + bz + "; Uid=" + usr + "; Pwd=" + pwd + ";";
                }

                // The connection is opened only to test it and read the server version for the
                // title; it is closed at once.
                try
                {
                    MySqlConnection scB = new MySqlConnection(cs);
                    scB.Open();
                    this.Text += "  SERWER: (rodzaj: MySQL  wersja: " + scB.ServerVersion.ToString() + "  status: " + scB.State.ToString() + ")";
                    if (scB.State.ToString() != "Open") { is_ok = "NIE"; }
                    scB.Close();

                }
                catch (MySql.Data.MySqlClient.MySqlException err)
                {
                    string err_m = "";
                    // Error number 0 is the client's report of an unreachable server, and 1045 is
                    // MySQL's access-denied code; other numbers show with an empty description.
                    if (err.Number == 0) { err_m = "Brak połączenia z serwerem..."; }
                    if (err.Number == 1045) { err_m = "Błędna nazwa użytkownika lub hasło"; }

                    string mess = "Kod błędu: " + err.Number.ToString() + " - " + err_m;
                    MessageBox.Show("Brak możliwości połączenia z bazą danych, sprawdź parametry połączenia...\r" + cs, mess);
                    is_ok = "NIE";
                }
            }


            // SQL Server needs a ready connection string; an empty one stops all database work
            // instead of being assembled from parts.
            if (serv_rodz == "MSSQL")
            {
                if (cs.Length == 0)
                {
                    MessageBox.Show("Ustaw poprawnie ConnString w pliku config...");
                    is_ok = "NIE";
                }
                else
                {
                    try
                    {
                        SqlConnection scB = new SqlConnection(cs);
                        scB.Open();
                        this.Text += "  SERWER: (rodzaj: MSSQL  wersja: " + scB.ServerVersion.ToString() + "  status: " + scB.State.ToString() + ")";
                        if (scB.State.ToString() != "Open") { is_ok = "NIE"; }
                        scB.Close();

                    }
                    catch (SqlException err)
                    {
                        string err_m = "";
                        if (err.Number == 0) { err_m = "Brak połączenia z serwerem..."; }
                        // 18456 is SQL Server's login-failed error number.
                        if (err.Number == 18456) { err_m = "Błędna nazwa użytkownika lub hasło"; }

                        string mess = "Kod błędu: " + err.Number.ToString() + " - " + err_m;
                        MessageBox.Show("Brak możliwości połączenia z bazą danych, sprawdź parametry połączenia...\r" + cs, mess);
                        is_ok = "NIE";
                    }
                }

                //---------
            }
            //-----------
            if (serv_rodz != "MYSQL" && serv_rodz != "MSSQL")
            {
                // A server type other than the two supported values, including a missing one,
                // disables database work.
                is_ok = "NIE";
                MessageBox.Show("Błędne określenie rodzaju serwera w APP.CONFIG", "Dostępne wersje to: MYSQL i MSSQL");
            }

            //---------------
            gb_ODB.Text = "ODBIORCY (" + pth_mgz + ") " + (File.Exists(pth_mgz + "\\MGZ.DBC") ? "ok" : "błędna ścieżka");
            // A group box shows "ok" only when the expected .DBC file exists in the configured
            // folder.
            gb_MGZ.Text = "MAGAZYN (" + pth_mgz + ") " + (File.Exists(pth_mgz + "\\MGZ.DBC") ? "ok" : "błędna ścieżka");
            gb_SRV.Text = "SERWIS (" + pth_srv + ") "   + (File.Exists(pth_srv + "\\SRV.DBC") ? "ok" : "błędna ścieżka");
            gb_SPS.Text = "SALON (" + pth_sps + ") "    + (File.Exists(pth_sps + "\\SPS.DBC") ? "ok" : "błędna ścieżka");
            //---------------------------- grid -----------------------------
            grid_k.RowTemplate.Height = 18;
            grid_k.BackgroundColor = Color.WhiteSmoke;
            grid_k.AlternatingRowsDefaultCellStyle.BackColor = Color.WhiteSmoke;
            grid_k.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid_k.ReadOnly = true;
            //--------------------------
            if (is_ok == "TAK")
            {
                // Schema verification runs only after a successful connection test.
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "weryfikacja bazy - start", 0); }
                //pobranie list tabel w bazie
                ArrayList l_tab = tb_baz(cs, serv_rodz);

                //przegląd tab
                string[] tablice = test_bazy.tablice();
                string test = "";
                // Each table name from test_bazy.tablice() is matched case-insensitively against
                // the tables the database reports. Existing tables go to check_tab and absent ones
                // to make_tab, and indexes are tested only after every table has been handled.
                for (int i = 0; i < tablice.Length; i++)
                {
                    test = tablice[i];
                    p_ao.Text = "Weryfikacja tabeli: '" + test + "'...";
                    //--->
                    bool jest = false;
                    // The loop has no break, so a match anywhere in the list sets jest; duplicates
                    // are harmless.
                    for (int ii = 0; ii < l_tab.Count; ii++)
                    {
                        if (l_tab[ii].ToString().ToUpper() == test.ToUpper()) { jest = true; }
                    }

                    if (jest)
                    {
                        check_tab(cs, test, serv_rodz);
                    }
                    else
                    {
                        make_tab(cs, test, serv_rodz);
                    }
                }
                //indeksy
                test_bazy.test_ind(cs, serv_rodz);

                //----
                p_ao.Text = "Weryfikacja tabel zakończona...";
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "weryfikacja bazy - zakończona", 0); }
            }

        }

        /// <summary>
        /// Each schedule label pair holds the last-run time (p_*1) and the next-run time (p_*2).
        /// The default next-run text remains only when the interval is zero.
        /// </summary>
        private void F_main_Shown(object sender, EventArgs e) // uruchamiane po ukazaniu się okna
        {
            DateTime tcz = DateTime.Now;
            lab_time.Text = tcz.ToString();

            //---------------
            pbo.Value = 0;
            pbm.Value = 0;
            pbs.Value = 0;
            pba.Value = 0;
            pbk.Value = 0;

            p_to1.Text = tcz.ToString();
            p_tm1.Text = tcz.ToString();
            p_ts1.Text = tcz.ToString();
            p_ta1.Text = tcz.ToString();
            p_tk1.Text = tcz.ToString();

            p_to2.Text = "przy ponownym uruchomieniu programu";
            p_tm2.Text = "przy ponownym uruchomieniu programu";
            p_ts2.Text = "przy ponownym uruchomieniu programu";
            p_ta2.Text = "przy ponownym uruchomieniu programu";
            p_tk2.Text = "przy ponownym uruchomieniu programu";

            //-------
            DateTime tt;
            // Example: with rto "15" and a start at 10:00:00, the next-run label becomes 10:15:00
            // and the checkbox is ticked. With "0" the label keeps its default text, and with "-1"
            // it reads never.
            Double reo = Convert.ToInt16(rto);
            if (reo > 0)
            {
                tt = tcz.AddMinutes(Math.Max(0, reo));
                p_to2.Text = tt.ToString();
                ch_ODB.Checked = true;
            }
            else if (reo < 0)
            {
                p_to2.Text = "nigdy nie wykonuj";
            }
            //-
            Double rea = Convert.ToInt16(rta);
            if (rea > 0)
            {
                tt = tcz.AddMinutes(Math.Max(0, rea));
                p_ta2.Text = tt.ToString();
                ch_SPS.Checked = true;
            }
            else if (rea < 0)
            {
                p_ta2.Text = "nigdy nie wykonuj";
            }
            //-
            Double rem = Convert.ToInt16(rtm);
            if (rem > 0)
            {
                tt = tcz.AddMinutes(Math.Max(0, rem));
                p_tm2.Text = tt.ToString();
                ch_MGZ.Checked = true;
            }
            else if (rem < 0)
            {
                p_tm2.Text = "nigdy nie wykonuj";
            }
            //-
            Double res = Convert.ToInt16(rts);
            if (res > 0)
            {
                tt = tcz.AddMinutes(Math.Max(0, res));
                p_ts2.Text = tt.ToString();
                ch_SRV.Checked = true;
            }
            else if (res < 0)
            {
                p_ts2.Text = "nigdy nie wykonuj";
            }
            //-
            Double rek = Convert.ToInt16(rtk);
            if (rek > 0)
            {
                tt = tcz.AddMinutes(Math.Max(0, rek));
                p_tk2.Text = tt.ToString();
                ch_KST.Checked = true;
            }
            else if (rek < 0)
            {
                p_tk2.Text = "nigdy nie wykonuj";
            }
            //-
            pg0.Visible = false;
            //-----------
            if(is_ok == "TAK")
            {
                // Every transfer whose interval is zero or positive runs once right away, so a
                // zero interval means a single run at start.
                if(reo >= 0) { transfer_ODB(); } 
                if(rea >= 0) { transfer_SPS(); }
                if(rem >= 0) { transfer_MGZ(); }
                if(res >= 0) { transfer_SRV(); }
                if (rek >= 0) { transfer_KST_ZS(); }
            }

            // If no interval is positive, nothing is left to schedule: after the start-up runs,
            // the program logs and closes before the timer starts.
            if (reo <= 0 && rea <= 0 && rem <= 0 && res <= 0 && rek <= 0)
            {
                if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "STOP  -(CONFIG)-----------", 0); }
                this.Close();
                return;
            }
            //------------
            if (is_ok == "TAK")
            {
                // The timer starts only when the database is reachable; otherwise the window stays
                // open with a message.
                timer1.Start();
            }
            else
            {
                p_am.Text = "Brak połączenia z bazą danych...";
            }
        }
        private void bt_end_Click(object sender, EventArgs e) // zakonczenie
        {
            if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "STOP  -(USER)-------------", 0); }
            this.Close();
        }



        /// <summary>
        /// Each tick stops the timer and restarts it only at the end. The one-second wait therefore
        /// counts from the end of a pass, and an early return leaves the timer off.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            lab_time.Text = DateTime.Now.ToString();
            timer1.Stop();

            //---------------- BLOKADA OKNO
            
                DateTime dc = DateTime.Now;
                // From 23:00 until midnight the program closes itself when the 23:00 stop is
                // enabled.
                if (dc.Hour >= 23 && st23)
                {
                    //------------- koniec okna
                    if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "STOP  -(TIME)-------------", 0); }
                    this.Close();
                    return;
                }

                //============= czyszczenie
                pbo.Value = 0;
                pbm.Value = 0;
                pbs.Value = 0;
                pba.Value = 0;
            //----------------
            
                //------------------
                long ck1 = 0;
                long ck2 = DateTime.Now.Ticks;

                // Intervals are re-parsed from the strings on every tick; only positive ones are
                // considered below.
                Double reo = Convert.ToInt16(rto);
                Double rem = Convert.ToInt16(rtm);
                Double res = Convert.ToInt16(rts);
                Double rea = Convert.ToInt16(rta);
                Double rek = Convert.ToInt16(rtk);

                DateTime tc = DateTime.Now;
                long akt = tc.Ticks;
                //-----ODBIORCY
                if (ch_ODB.Checked && reo > 0)
                {
                    // The schedule lives in label text, so a label that no longer parses under the
                    // thread culture makes Convert.ToDateTime throw here.
                    DateTime ck = Convert.ToDateTime(p_to1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_to2.Text); ck2 = ck.Ticks;
                    // A transfer runs once the current ticks reach the next-run time read from its
                    // label.
                    if (akt >= ck2)
                    {
                        transfer_ODB();
                    }
                }

                // The clock is read again before each block, so a long transfer above does not
                // make later checks use a stale time.
                tc = DateTime.Now;
                akt = tc.Ticks;
                //-----MAGAZYN
                if (ch_MGZ.Checked && rem > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_tm1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_tm2.Text); ck2 = ck.Ticks;
                    if (akt >= ck2)
                    {
                        transfer_MGZ();
                    }
                }

                tc = DateTime.Now;
                akt = tc.Ticks;
                //-----SERWIS
                if (ch_SRV.Checked && res > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_ts1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_ts2.Text); ck2 = ck.Ticks;
                    if (akt >= ck2)
                    {
                        transfer_SRV();
                    }
                }

                tc = DateTime.Now;
                akt = tc.Ticks;
                //-----SALON
                if (ch_SPS.Checked && rea > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_ta1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_ta2.Text); ck2 = ck.Ticks;
                    if (akt >= ck2)
                    {
                        transfer_SPS();
                    }
                }

                tc = DateTime.Now;
                akt = tc.Ticks;
                //-----KST
                if (ch_KST.Checked && rek > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_tk1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_tk2.Text); ck2 = ck.Ticks;
                    if (akt >= ck2)
                    {
                        // The KST schedule triggers three transfers in this fixed order.
                        transfer_KST_ZS();
                        transfer_KST_S();
                        transfer_KST_M();
                    }
                }
                //-----
                tc = DateTime.Now;
                akt = tc.Ticks;
                // The window start begins at ck1, which holds the last-run ticks of the last block
                // entered in the pass above, or 0 if none was. The window end begins one day
                // ahead.
                long cks1 = ck1;
                tc = DateTime.Now;
                DateTime tcp = tc.AddDays(1);
                long cks2 = tcp.Ticks;
                // The progress window narrows to the latest last-run time and the earliest
                // next-run time among the enabled, positive-interval jobs; KST is left out of this
                // window.
                if (ch_ODB.Checked && reo > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_to1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_to2.Text); ck2 = ck.Ticks;
                    cks1 = Math.Max(ck1, cks1);
                    cks2 = Math.Min(ck2, cks2);
                }
                if (ch_MGZ.Checked && rem > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_tm1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_tm2.Text); ck2 = ck.Ticks;
                    cks1 = Math.Max(ck1, cks1);
                    cks2 = Math.Min(ck2, cks2);
                }
                if (ch_SPS.Checked && rea > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_ta1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_ta2.Text); ck2 = ck.Ticks;
                    cks1 = Math.Max(ck1, cks1);
                    cks2 = Math.Min(ck2, cks2);
                }
                if (ch_SRV.Checked && res > 0)
                {
                    DateTime ck = Convert.ToDateTime(p_ts1.Text); ck1 = ck.Ticks;
                    ck = Convert.ToDateTime(p_ts2.Text); ck2 = ck.Ticks;
                    cks1 = Math.Max(ck1, cks1);
                    cks2 = Math.Min(ck2, cks2);
                }
                //------
                TimeSpan t1 = new TimeSpan(cks1);
                TimeSpan t2 = new TimeSpan(cks2);
                TimeSpan t3 = new TimeSpan(akt);
                //time0
                pg0.Minimum = 0;
                // Example: last run 10:00:00, next run 10:15:00, now 10:05:00 gives a maximum of
                // 900 and a value of 300. A maximum below 1 is raised to 1, and the value is
                // clamped into 0..maximum.
                int iwa = Convert.ToInt32(t2.TotalSeconds - t1.TotalSeconds);
                pg0.Maximum = Math.Max(iwa, 1);
                int iwh = Convert.ToInt32(t3.TotalSeconds - t1.TotalSeconds);
                pg0.Value = Math.Min(Math.Max(iwh, 0), pg0.Maximum);
                pg0.Visible = true;
                //-------
                lab_time.Visible = true;

                // Restarting here resumes the one-second polling for the next pass.
                timer1.Start();
            
        }

    }
}
