/*
 * End-to-end xUnit tests of the program's transfers between a branch's local databases and the
 * central MySQL database. Each test edits settings or data, runs the program one or more times
 * through Srodowisko and then counts rows on the server and in the SQLite files. Repeated runs
 * check that rows are updated rather than duplicated. Timer tests start the program, poll its log
 * and close it with the window's Koniec button through xdotool.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace CV_MONITOR.Tests
{
    public class TransferyTests : IDisposable
    {
        /// <summary>
        /// VIN1 has 17 characters and VIN_KROTKI has 15; the SPS and SRV tests expect the short one
        /// never to reach the server.
        /// </summary>
        private const string VIN1 = "TMBJG7NE5L0123451";
        private const string VIN_KROTKI = "TMBJJ7NE8L01234";
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and an
        /// emptied database, and Dispose cleans up after it.
        /// </summary>
        private readonly Srodowisko s = new Srodowisko();

        public void Dispose() { s.Dispose(); }

        [Fact]
        public void Start_zaklada_tabele_indeksy_i_brakujace_kolumny()
        {
            // The first run creates the tables. SSZ_AUTA is then replaced by a two-column version,
            // and the second run must add the missing columns, giving 29. It must also keep 8 SSZ
            // tables, each with one index whose name ends in 1.
            s.Uruchom();
            s.Serwer("DROP TABLE SSZ_AUTA");
            s.Serwer("CREATE TABLE SSZ_AUTA (auta_id int NOT NULL AUTO_INCREMENT PRIMARY KEY, vin varchar(20))");

            s.Uruchom();

            Assert.Equal(8, s.Ile("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema='cv_monitor' AND table_name LIKE 'SSZ%'"));
            Assert.Equal(8, s.Ile("SELECT COUNT(DISTINCT table_name, index_name) FROM information_schema.statistics WHERE table_schema='cv_monitor' AND index_name LIKE 'SSZ%1'"));
            Assert.Equal(29, s.Ile("SELECT COUNT(*) FROM information_schema.columns WHERE table_schema='cv_monitor' AND table_name='SSZ_AUTA'"));
        }

        [Fact]
        public void ODB_jeden_odbiorca_na_NIP_z_kolumnami_kazdego_oddzialu()
        {
            s.ustawienia["RepTimeODB"] = "0";
            s.Uruchom();
            // After a run as branch 1, customer 101 gets a new NIP, code 201 and a block flag. Two
            // runs as branch 2 must fill the branch 2 columns of the same row, matched on nip_0
            // digits, without adding a row. The formatted nip and oddzial 1 stay as they were.
            s.Lokalnie("WIN_MGZ/MGZ.DBC", "UPDATE odbiorcy SET nip='1234567890', kod=201, blokada='T' WHERE kod=101");
            s.ustawienia["OdzNum"] = "2";
            s.Uruchom();
            s.Uruchom();

            Assert.Equal(2, s.Ile("SELECT COUNT(*) FROM SSZ_ODBIORCY"));
            Assert.Equal(0, s.Ile("SELECT COUNT(*) FROM SSZ_ODBIORCY WHERE nazwa='NOWAK JAN'"));
            Assert.Equal(1, s.Ile("SELECT COUNT(*) FROM SSZ_ODBIORCY WHERE nip_0='1234567890' AND nip='123-456-78-90' AND oddzial='1' " +
                "AND kod_1=101 AND saldo_1=1500.50 AND blokada_1='N' AND kod_2=201 AND blokada_2='T' AND kod_3=0"));
        }

        [Fact]
        public void SPS_pojazdy_i_ewidencja_bez_duplikatow_ze_zmiana_statusu()
        {
            s.ustawienia["RepTimeSPS"] = "0";
            s.Uruchom();
            // Runs twice to check that vehicles and records are not duplicated. VIN_KROTKI is
            // expected to be skipped.
            s.Uruchom();

            Assert.Equal(3, s.Ile("SELECT COUNT(*) FROM SSZ_AUTA"));
            Assert.Equal(0, s.Ile("SELECT COUNT(*) FROM SSZ_AUTA WHERE vin='" + VIN_KROTKI + "'"));
            Assert.Equal(1, s.Ile("SELECT COUNT(*) FROM SSZ_AUTA WHERE vin='TMBEG6NJ1LZ045672' AND odz_spr='1' AND odz_zak='1' AND nr_kom=2026002"));
            Assert.Equal(3, s.Ile("SELECT COUNT(*) FROM SSZ_EWID WHERE oddzial='1'"));
            Assert.Equal(3, s.Ile("SELECT COUNT(*) FROM SSZ_EWID"));

            // A local status change must update the existing server row on the next run, keeping
            // the count at 3.
            s.Lokalnie("WIN_SPS/SPS.DBC", "UPDATE pojazdy SET status='SPR' WHERE nr_podw='" + VIN1 + "'");
            s.Uruchom();

            Assert.Equal("SPR", s.Serwer("SELECT status FROM SSZ_AUTA WHERE vin='" + VIN1 + "'"));
            Assert.Equal(3, s.Ile("SELECT COUNT(*) FROM SSZ_AUTA"));
        }

        [Fact]
        public void MGZ_stany_magazynow_na_serwer_i_do_oddzialy()
        {
            s.ustawienia["RepTimeMGZ"] = "0";
            // Sums across warehouses: FO-1001 gives 7 here, while only 3 of them come from
            // warehouse 01, as the next test shows. The totals are also written back to the local
            // oddzialy table in the branch 1 column.
            s.Lokalnie("WIN_MGZ/mag_01/MGZ_01.DBC", "INSERT INTO magazyn VALUES (5, 3, 3)");   // indeks 5: w cenniku bez kodu
            s.Uruchom();

            Assert.Equal(7.0, Convert.ToDouble(s.Serwer("SELECT stan_1 FROM SSZ_STANY WHERE kod_prod='FO-1001'")));
            Assert.Equal(10.0, Convert.ToDouble(s.Serwer("SELECT stan_1 FROM SSZ_STANY WHERE kod_prod='FP-2002'")));
            Assert.Equal(2.0, Convert.ToDouble(s.Serwer("SELECT stan_1 FROM SSZ_STANY WHERE kod_prod='KL-3003'")));
            Assert.Equal(0, s.Ile("SELECT COUNT(*) FROM SSZ_STANY WHERE kod_prod='OL-5W30'"));
            Assert.Equal(7.0, Convert.ToDouble(s.Lokalnie("WIN_MGZ/MGZ.DBC", "SELECT odz_1_ks FROM oddzialy WHERE kod_prod='FO-1001'")));
            Assert.Equal(0.0, Convert.ToDouble(s.Lokalnie("WIN_MGZ/MGZ.DBC", "SELECT odz_0_ks FROM oddzialy WHERE kod_prod='FO-1001'")));
            Assert.Equal(10.0, Convert.ToDouble(s.Lokalnie("WIN_MGZ/MGZ.DBC", "SELECT odz_1_ks FROM oddzialy WHERE kod_prod='FP-2002'")));
        }

        [Fact]
        public void MGZ_ListaMag_ogranicza_magazyny()
        {
            s.ustawienia["RepTimeMGZ"] = "0";
            // Restricting to warehouse 01 drops FO-1001 from 7 to 3.
            s.ustawienia["ListaMag"] = "01";
            s.Uruchom();

            Assert.Equal(3.0, Convert.ToDouble(s.Serwer("SELECT stan_1 FROM SSZ_STANY WHERE kod_prod='FO-1001'")));
        }

        [Fact]
        public void SRV_historia_na_serwer_i_z_innych_oddzialow_raz()
        {
            // After the first run, an order from branch 2 (hstz_id 500, two lines) is put on the
            // server, and an SRV run copies it into the local history. A third run, after a branch
            // 3 order is added, must not copy 500 again: the local history holds 2 orders, with
            // 500 appearing once.
            s.Uruchom();
            s.Serwer("INSERT INTO SSZ_HSTZ (hstz_id, vin, time_rej, zlecenie, oddzial, typ_zlec, licznik) VALUES (500, '" + VIN1 + "', '2026-10-01', 7001, '2', 'S', 9000)");
            s.Serwer("INSERT INTO SSZ_HSTP (hstz_id, opis) VALUES (500, 'OP09; Diagnostyka'), (500, 'Płyn = 1')");
            s.ustawienia["RepTimeSRV"] = "0";
            s.Uruchom();
            s.Serwer("INSERT INTO SSZ_HSTZ (vin, time_rej, zlecenie, oddzial, typ_zlec, licznik) VALUES ('" + VIN1 + "', '2026-10-02', 3001, '3', 'G', 9100)");
            s.Uruchom();

            Assert.Equal(2, s.Ile("SELECT COUNT(*) FROM SSZ_HSTZ WHERE oddzial='1'"));
            Assert.Equal(0, s.Ile("SELECT COUNT(*) FROM SSZ_HSTZ WHERE vin='" + VIN_KROTKI + "'"));
            Assert.Equal(4, s.Ile("SELECT COUNT(*) FROM SSZ_HSTP p JOIN SSZ_HSTZ z ON z.hstz_id=p.hstz_id WHERE z.zlecenie=1001"));
            Assert.Equal(1L, s.Lokalnie("WIN_SRV/SRV.DBC", "SELECT COUNT(*) FROM hist_zl WHERE hstz_id=500"));
            Assert.Equal(2L, s.Lokalnie("WIN_SRV/SRV.DBC", "SELECT COUNT(*) FROM hist_zl"));
            Assert.Equal(2L, s.Lokalnie("WIN_SRV/SRV.DBC", "SELECT COUNT(*) FROM hist_zp WHERE hstz_id=500"));
        }

        [Fact]
        public void SRV_od_MinZlec_bez_powtorzen_a_po_odrzuconym_zleceniu_bez_jego_wpisow()
        {
            s.Uruchom();
            // The CHECK makes the server reject type G orders. Order 1001 gets a NULL meter
            // reading, which must arrive as 0. Only the one accepted branch 1 order and its 4
            // lines may reach the server, even after a second run.
            s.Serwer("ALTER TABLE SSZ_HSTZ ADD CONSTRAINT bez_gwarancji CHECK (typ_zlec<>'G')");
            s.Lokalnie("WIN_SRV/SRV.DBC", "UPDATE zlecenia SET licznik=NULL WHERE zlecenie=1001");
            s.ustawienia["RepTimeSRV"] = "0";
            s.ustawienia["MinZlec"] = "1000";
            s.Uruchom();
            s.Uruchom();

            Assert.Equal(1, s.Ile("SELECT COUNT(*) FROM SSZ_HSTZ WHERE oddzial='1'"));
            Assert.Equal(1, s.Ile("SELECT COUNT(*) FROM SSZ_HSTZ WHERE zlecenie=1001 AND licznik=0"));
            Assert.Equal(4, s.Ile("SELECT COUNT(*) FROM SSZ_HSTP"));
        }

        [Fact]
        public void KST_dokumenty_i_koszty_po_przebiegu_timera_i_przycisk_konca()
        {
            // RepTimeKST 1 runs the job on a timer instead of once. The extra FV has no vehicle,
            // the RW has no body, and 150000.01 checks that the amount keeps its cents. The test
            // waits up to 150 s for the log line, then presses Koniec.
            s.ustawienia["RepTimeKST"] = "1";
            s.Lokalnie("WIN_SPS/SPS.DBC", "INSERT INTO rejestr VALUES ('FV', date('now', '-3 days'), 'FV/016/26', date('now', '-3 days'), 1000, " +
                "datetime('now', '-3 days'), 'S00000000000007', '', 'DET', 9)");   // pozycja bez pojazdu
            s.Lokalnie("WIN_MGZ/mag_01/MGZ_01.DBC", "INSERT INTO rejestr VALUES ('RW', 'RW/0003', date('now', '-5 days'), '', date('now', '-5 days'), 3, " +
                "datetime('now', '-5 days'), 40, 100)");   // RW bez nadwozia
            s.Lokalnie("WIN_MGZ/mag_01/MGZ_01.DBC", "UPDATE rejestr SET wart_z=150000.01 WHERE dokument='RW/0001'");
            Process p = s.Start();
            for (int i = 0; i < 150 && !s.Log.Contains("KST-MGZ - STOP"); i++) { Thread.Sleep(1000); }
            Koniec(p);

            // Two spaces after STOP, as the program writes it when the button closes the window.
            Assert.Contains("STOP  -(USER)", s.Log);
            Assert.Equal(4, s.Ile("SELECT COUNT(*) FROM SSZ_DOKS WHERE oddzial='1'"));
            Assert.Equal(5L, s.Lokalnie("WIN_SPS/SPS.DBC", "SELECT COUNT(*) FROM dok_cent"));
            Assert.Equal(2, s.Ile("SELECT COUNT(*) FROM SSZ_KOSZT WHERE transakcja LIKE '200%'"));
            Assert.Equal(2, s.Ile("SELECT COUNT(*) FROM SSZ_KOSZT WHERE transakcja LIKE '1%'"));
            Assert.Equal(150000.01m, Convert.ToDecimal(s.Serwer("SELECT kwota FROM SSZ_KOSZT WHERE transakcja LIKE '101%'")));
            Assert.Equal(0, s.Ile("SELECT COUNT(*) FROM SSZ_KOSZT WHERE kod_sp=900"));
            Assert.Equal(5L, s.Lokalnie("WIN_SPS/SPS.DBC", "SELECT COUNT(*) FROM rej_kost"));
        }

        [Fact]
        public void KST_pierwszy_przebieg_z_pustymi_rej_kost_i_dok_cent()
        {
            s.Uruchom();
            // Empties the local document and cost tables, then puts a branch 2 invoice on the
            // server. It must come back into dok_cent with oddzial 2, while rej_kost stays empty.
            foreach (string t in new[] { "rejestr", "dok_cent", "rej_kost" }) { s.Lokalnie("WIN_SPS/SPS.DBC", "DELETE FROM " + t); }
            s.Serwer("INSERT INTO SSZ_DOKS (data, rodzaj, dokument, transakcja, wartosc, oddzial, vin) VALUES (NOW(), 'FV', 'FV/100/26', 'S00000000000100', 70000, '2', '" + VIN1 + "')");
            s.ustawienia["RepTimeKST"] = "1";
            s.ustawienia["SRV_KST"] = "0300";
            s.ustawienia["MGZ_KST"] = "0300";
            Process p = s.Start();
            for (int i = 0; i < 150 && !s.Log.Contains("KST-MGZ - STOP"); i++) { Thread.Sleep(1000); }
            Koniec(p);

            Assert.Contains("KST-MGZ - STOP", s.Log);
            Assert.Equal(1L, s.Lokalnie("WIN_SPS/SPS.DBC", "SELECT COUNT(*) FROM dok_cent WHERE transakcja='S00000000000100' AND oddzial=2"));
            Assert.Equal(0L, s.Lokalnie("WIN_SPS/SPS.DBC", "SELECT COUNT(*) FROM rej_kost"));
        }

        [Fact]
        public void KST_bez_folderow_WIN_SPS_i_WIN_MGZ_w_przebiegu_timera()
        {
            // MGZ and SPS point at a missing folder. The test waits for KST-MGZ to start plus 3 s,
            // then expects no cost rows.
            foreach (string k in new[] { "MGZ", "SPS" }) { s.ustawienia["Path" + k] = System.IO.Path.Combine(s.folder, "brak"); }
            s.ustawienia["RepTimeKST"] = "1";
            Process p = s.Start();
            for (int i = 0; i < 150 && !s.Log.Contains("KST-MGZ - START"); i++) { Thread.Sleep(1000); }
            Thread.Sleep(3000);
            Koniec(p);

            Assert.Equal(0, s.Ile("SELECT COUNT(*) FROM SSZ_KOSZT"));
        }

        [Fact]
        public void Brak_baz_w_sciezkach_nic_nie_zapisuje_i_zamyka()
        {
            // All five jobs run once on an empty folder; nothing may reach the server, and the
            // program must log the missing systems and close with reason CONFIG.
            string pusty = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(s.folder, "pusty")).FullName;
            foreach (string k in new[] { "ODB", "MGZ", "SRV", "SPS", "KST" }) { s.ustawienia["RepTime" + k] = "0"; }
            foreach (string k in new[] { "MGZ", "SRV", "SPS" }) { s.ustawienia["Path" + k] = pusty; }
            s.Uruchom();

            Assert.Equal(0, s.Ile("SELECT (SELECT COUNT(*) FROM SSZ_ODBIORCY) + (SELECT COUNT(*) FROM SSZ_AUTA) + (SELECT COUNT(*) FROM SSZ_STANY) " +
                "+ (SELECT COUNT(*) FROM SSZ_HSTZ) + (SELECT COUNT(*) FROM SSZ_DOKS)"));
            Assert.Contains("nie znaleziono systemu WIN_MGZ", s.Log);
            Assert.Contains("STOP  -(CONFIG)", s.Log);

            foreach (string k in new[] { "MGZ", "SRV" }) { s.ustawienia["Path" + k] = System.IO.Path.Combine(s.folder, "brak"); }
            s.Uruchom();
            // The log is kept between runs, so splitting on the message counts one occurrence per
            // run: 2.
            Assert.Equal(2, s.Log.Split(new[] { "nie znaleziono systemu WIN_SRV" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void Stop_o_23_zamyka_chyba_ze_Stop_23_NIE()
        {
            // Today at 23:00:30 under faketime. With Stop_23 NIE the program must still run after
            // 20 s; with TAK it must exit within 60 s and log TIME.
            string czas = DateTime.Today.ToString("yyyy-MM-dd") + " 23:00:30";
            s.ustawienia["RepTimeODB"] = "1";
            Process p = s.Start(czas);
            Thread.Sleep(20000);
            Assert.False(p.HasExited);
            p.Kill();

            s.ustawienia["Stop_23"] = "TAK";
            p = s.Start(czas);
            Assert.True(p.WaitForExit(60000));
            Assert.Contains("STOP  -(TIME)", s.Log);
        }

        // klik przycisku "Koniec" (bt_end) w oknie programu
        private static void Koniec(Process p)
        {
            // Takes the first window id whose title matches.
            string okno = Wynik("xdotool", "search --name \"MONITOR WYMIANY\"").Trim().Split('\n')[0];
            string[] g = Wynik("xdotool", "getwindowgeometry --shell " + okno).Split('\n');
            // getwindowgeometry --shell prints WINDOW, X, Y, WIDTH and HEIGHT lines, so the
            // numbers start after "WIDTH=" (6 characters) and "HEIGHT=" (7 characters).
            int w = int.Parse(g[3].Substring(6)), h = int.Parse(g[4].Substring(7));
            // Scales the button position from a 980x686 window: at that size it clicks 922,662,
            // and at 1960x1372 it clicks 1844,1324.
            Wynik("xdotool", "mousemove --window " + okno + " " + (w * 922 / 980) + " " + (h * 662 / 686) + " click 1");
            bool koniec = p.WaitForExit(30000);
            if (!koniec) { p.Kill(); }
            Assert.True(koniec, "przycisk Koniec nie zamknął okna");
        }

        private static string Wynik(string plik, string argumenty)
        {
            Process p = Process.Start(new ProcessStartInfo(plik, argumenty) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reads all output before WaitForExit, so a full pipe cannot keep the child from
            // exiting.
            string w = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return w;
        }
    }
}
