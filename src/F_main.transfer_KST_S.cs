/*
 * Copies recent service invoices from a Visual FoxPro database into a server cost table, then
 * creates the matching local cost records. The first phase reads invoices joined to vehicles from
 * SRV.DBC. For each qualifying invoice it inserts a row into SSZ_KOSZT on MySQL or SQL Server,
 * chosen by serv_rodz, and then into rej_kost in SPS.DBC, linked by the server row's id. The
 * second phase takes every SSZ_KOSZT row whose id is above the highest local rej_kost id and
 * creates any local cost that is still missing. Both phases match on the transaction key and
 * branch, so a rerun does not duplicate records already written.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;

using System.IO;
using MySql.Data.MySqlClient;

namespace CV_MONITOR
{
    public partial class F_main : Form
    {

      //=========================================================
      // operacje na bazie - koszty
      //=========================================================
      #region operacje na bazie - koszty

      private void transfer_KST_S()
      {
      //-------------------------------------------------------------------
      // zapis kosztów do bazy Monitoringu
      //-------------------------------------------------------------------
         if (log)
         {
            Moje_funkcje.zap_linia(log_pth, log_plk, "KST-SRV - START", 0);
         }
      
         // The progress panel is hidden for this run. Each early return below leaves the form at
         // that point without writing to the log's STOP line.
         pg0.Visible = false;
      //.........................................................................
      // baza centralna WIN_SRV
      //.........................................................................
         string oddzial;
         string plik_dbc = "";

         // The invoice database is SRV.DBC directly inside pth_srv. A missing folder and a missing
         // file give the same status text and end the run before any query.
         if (System.IO.Directory.Exists(pth_srv))
         {
            plik_dbc = pth_srv + "\\SRV.DBC";
            if (!System.IO.File.Exists(plik_dbc))   // sprawdź czy istnieje baza SRV.DBC
            {
               p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SRV...";
               if (log)
               {
                  Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_SRV", 0);
               }
               return;
            }
         }
         else
         {
            p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SRV...";
            if (log)
            {
               Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_SRV", 0);
            }
            return;
         }
      //.........................................................................
      lab_fun.Text = "Koszty salonu - serwis";
      lab_fun.Visible = true;
      //.........................................................................
         int miz_pkt_start = 0;
         // A missing or non-numeric miz leaves miz_pkt_start at 0, which turns off the
         // order-number filter further down instead of failing the run.
         try
         {
            miz_pkt_start = Convert.ToInt32(miz);
         }
         catch { }
      //.........................................................................
         DataTable dtb_k = new DataTable();
         DataTable dtb_w = new DataTable();
      //.........................................................................
         string data;
         OleDbConnection cnn;
         OleDbDataAdapter adapter;
         string cmd_str;
         OleDbCommand cmd;
         int cnt;
         string nr_n, tk_w;
         int faktura;
         int rok;
         DateTime v_dat;
         int pozycja, kod_sp;
         int num_ewid;
         // Each of these locals is reassigned from the current invoice row on every pass of the
         // first loop, and some are reused again by the second loop.
         int r_zl;
         string typ_zlec;
         // The _r_ values are labour amounts and the _m_ values are material amounts, one per
         // column of the invoice query. wr_r_ub holds the wart_r_obc column, which is already
         // included in the labour columns.
         decimal wr_r_24, wr_r_23, wr_r_22, wr_r_9, wr_r_8, wr_r_7, wr_r_0, wr_r_zw, wr_r_np, wr_r_ub;
         decimal wr_m_24, wr_m_23, wr_m_22, wr_m_9, wr_m_8, wr_m_7, wr_m_0, wr_m_zw, wr_m_np;
         string tk;
         string op1;
         decimal us, mt, ub, th;
         long nr_komis;
         string op2, ko2;
         int n_kost, id;
         DataRow rk, rw;
      //***************************
         MySqlConnection mys_cnn;
         MySqlCommand mys_cmd;
         // The adapters are created once and reused. Only their SelectCommand is replaced before
         // each Fill.
         MySqlDataAdapter mys_adapter = new MySqlDataAdapter();
      //***************************
         SqlConnection skl_cnn;
         SqlCommand skl_cmd;
         SqlDataAdapter skl_adapter = new SqlDataAdapter();
      //.........................................................................
         // wyznacz graniczną datę rejestracji (datę od której odczytywać koszty)
         DateTime data_gr = DateTime.Now;
         // The cutoff is today minus msc months. For example, msc = 3 reads invoices dated after
         // the same day three months ago.
         data_gr = data_gr.AddMonths(-Convert.ToInt16(msc));
         // The short date string is placed inside a FoxPro {^...} strict date literal in the WHERE
         // clause below, so its text form has to be one that FoxPro accepts there.
         data = data_gr.ToShortDateString();

         // otwórz bazę centralną WIN_SRV
         cnn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + plik_dbc);
         adapter = new OleDbDataAdapter();
         cnn.Open();

         // sprawdź czy jest połączenie z bazą fizyczną
         if (cnn.State != ConnectionState.Open)
         {
            return;
         }

         // odczytaj dane z Faktur Serwisowych wygenerowanych w bazie centralnej
         cmd_str = "SELECT faktura, rok, opis, typ_zlec, zlecenie, kod_sp, data, num_ewid, ";
         cmd_str += "wart_r_24, wart_r_23, wart_r_22, wart_r_9, wart_r_8, wart_r_7, wart_r_0, wart_r_zw, wart_r_np, wart_r_obc, ";
         cmd_str += "wart_m_24, wart_m_23, wart_m_22, wart_m_9, wart_m_8, wart_m_7, wart_m_0, wart_m_zw, wart_m_np, ";
         cmd_str += "faktury.pozycja, main.nr_nadwoz, main.nr_komis FROM faktury JOIN main ON main.pozycja=faktury.pozycja ";
         cmd_str += "WHERE faktury.rodzaj='D' AND faktury.data>{^" + data + "} ";
         // Orders up to miz_pkt_start are skipped. With miz = 5000, only zlecenie 5001 and above
         // are read.
         if (miz_pkt_start > 0)
         {
            cmd_str += "AND zlecenie>" + miz_pkt_start.ToString() + " ";
         }
         cmd_str += "ORDER BY data";
         cmd = new OleDbCommand(cmd_str, cnn);
         adapter.SelectCommand = cmd;
         adapter.Fill(dtb_k);
         // The invoice rows are now held in dtb_k, so the SRV connection is closed before the long
         // per-row loop begins.
         cnn.Close();
         grid_k.DataSource = dtb_k;
         lab_info.Text = dtb_k.Rows.Count.ToString();
         this.Refresh();

         //=============================================
         //=============================================
         // AKTUALIZACJA KOSZTÓW SALONU W CENTRALI (WIN_SRV)
         
         p_ak.Text = "aktualizacja danych na serwerze...";
         p_ak.Refresh();
         //.....................................  
         pbk.Minimum = 0;
         // The maximum equals the row count and Value is set to the row index, so the bar stays
         // below full until it is reset at the end.
         pbk.Maximum = dtb_k.Rows.Count;
         //.....................................  
         cnt = 0;
         nr_n = "";
         faktura = 0; rok = 0; pozycja = 0;
         op1 = ""; typ_zlec = "";
         kod_sp = 0; num_ewid = 0;
         tk = ""; tk_w = "";
         nr_komis = 0;
         op2 = ""; ko2 = "";
         // kst_ob carries the server id of the SSZ_KOSZT row just inserted into the rej_kost
         // insert. kst_dd counts server inserts for the log.
         int kst_ob = 0;
         int kst_dd = 0;

         //===========================================
         //===========================================
         // 1. KOSZTY

         plik_dbc = "";
         // SPS.DBC is checked before the loop because each qualifying invoice opens it. A missing
         // file ends the run here without logging.
         if (System.IO.Directory.Exists(pth_sps))
         {
            plik_dbc = pth_sps + "\\SPS.DBC";
            if (!System.IO.File.Exists(plik_dbc))   // sprawdź czy istnieje baza SPS.DBC
            {
               p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SPS...";
               return;
            }
         }
         else
         {
            p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SPS...";
            return;
         }
         // This one connection object is opened and closed once for each qualifying invoice inside
         // the loop.
         cnn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + plik_dbc);
         adapter = new OleDbDataAdapter();
         //.........................................................................
         for (int r = 0; r < dtb_k.Rows.Count; r++)
         {
            pbk.Value = r;
            rk = dtb_k.Rows[r];
            r_zl = Convert.ToInt32(rk["zlecenie"]);
            pozycja = Convert.ToInt32(rk["pozycja"]);
            nr_n = rk["nr_nadwoz"].ToString();
            faktura = Convert.ToInt32(rk["faktura"]);
            rok = Convert.ToInt32(rk["rok"]);
            op1 = rk["opis"].ToString();
            kod_sp = Convert.ToInt32(rk["kod_sp"]);
            v_dat = Convert.ToDateTime(rk["data"]);
            num_ewid = Convert.ToInt32(rk["num_ewid"]);
            typ_zlec = rk["typ_zlec"].ToString();
            // Any of these conversions throws on a null or non-numeric column and stops the whole
            // loop, because there is no try block around them.
            nr_komis = Convert.ToInt64(rk["nr_komis"]);

            wr_r_24 = Convert.ToDecimal(rk["wart_r_24"]);
            wr_r_23 = Convert.ToDecimal(rk["wart_r_23"]);
            wr_r_22 = Convert.ToDecimal(rk["wart_r_22"]);
            wr_r_9 = Convert.ToDecimal(rk["wart_r_9"]);
            wr_r_8 = Convert.ToDecimal(rk["wart_r_8"]);
            wr_r_7 = Convert.ToDecimal(rk["wart_r_7"]);
            wr_r_0 = Convert.ToDecimal(rk["wart_r_0"]);
            wr_r_zw = Convert.ToDecimal(rk["wart_r_zw"]);
            wr_r_np = Convert.ToDecimal(rk["wart_r_np"]);
            wr_r_ub = Convert.ToDecimal(rk["wart_r_obc"]);

            wr_m_24 = Convert.ToDecimal(rk["wart_m_24"]);
            wr_m_23 = Convert.ToDecimal(rk["wart_m_23"]);
            wr_m_22 = Convert.ToDecimal(rk["wart_m_22"]);
            wr_m_9 = Convert.ToDecimal(rk["wart_m_9"]);
            wr_m_8 = Convert.ToDecimal(rk["wart_m_8"]);
            wr_m_7 = Convert.ToDecimal(rk["wart_m_7"]);
            wr_m_0 = Convert.ToDecimal(rk["wart_m_0"]);
            wr_m_zw = Convert.ToDecimal(rk["wart_m_zw"]);
            wr_m_np = Convert.ToDecimal(rk["wart_m_np"]);

            // The transaction key is the literal "200", then the six-digit num_ewid, then the
            // invoice date as yyMMdd. num_ewid 42 gives "200000042" followed by six date digits.
            // Together with the branch, this key is what both duplicate checks use to detect rows
            // that already exist.
            tk = "200" + string.Format("{0:000000}", num_ewid) + string.Format("{0:yyMMdd}", v_dat);

            // The document text is invoice/two-digit year/description. Faktura 15, rok 7 and opis
            // "S" give "15/07/S". A four-digit year stays four digits.
            tk_w = faktura.ToString() + "/" + string.Format("{0:00}", rok) + "/" + op1;

            // Subtracting wr_r_ub leaves only in-house labour in us, because the outsourced part
            // is already inside the labour columns. For labour columns summing to 150 with
            // wart_r_obc = 30 and materials of 40, the values are us = 120, ub = 30, mt = 40 and
            // th = 190. So th equals the plain sum of all labour and material columns.
            us = wr_r_24 + wr_r_23 + wr_r_22 + wr_r_9 + wr_r_8 + wr_r_7 + wr_r_0 + wr_r_zw + wr_r_np - wr_r_ub;   // usługi własne + transport
            ub = wr_r_ub;                                           // usługi obce

            mt = wr_m_24 + wr_m_23 + wr_m_22 + wr_m_9 + wr_m_8 + wr_m_7 + wr_m_0 + wr_m_zw + wr_m_np;      // materiały
            th = us + mt + ub;                                       // usługi + materiały + ub.obce

            // The order code is padded to four digits, so kod_sp 7 becomes "0007". That padded
            // form is what is looked up in ltsk below.
            string k_k = string.Format("{0:0000}", kod_sp);
            op2 = "Zlecenie: (" + typ_zlec + " - " + string.Format("{0:000000}", r_zl) + ") Kod zlec.(" + k_k + ")";
            // The outsourced-services part is left out of the text when ub is zero.
            ko2 = "Usługi: " + us.ToString()
               + " Materiały: " + mt.ToString()
               + (ub != 0 ? " Usł.obce: " + ub.ToString() : "")
               + "";
            // Reset for each invoice, so a row that is not inserted on the server gives its
            // rej_kost record an id of 0.
            kst_ob = 0;

            //===========================================
            //===========================================
            if (ltsk.Contains(k_k) && nr_n.Trim().Length == 17)           // tylko jeśli istnieje nr nadwozia
            {
               // Only the exact string "MYSQL" selects MySQL. Any other value, including null,
               // goes to the SQL Server branch.
               if (serv_rodz == "MYSQL")
               {
                  //.........................m y s
                  //-------------------------------------------------------------------
                  // szukaj czy są koszty w WIN_SRV, jeśli nie ma, to zapisz na serwerze w SSZ_KOSZT
                  //-------------------------------------------------------------------  
                  mys_cnn = new MySqlConnection(cs);
                  mys_cnn.Open();
                  if (mys_cnn.State == ConnectionState.Open)
                  {
                     // spawdź czy transakcja znajduje się już w bazie (gdyż koszty serwisowe mogły już być importowane)
                     cmd_str = "SELECT COUNT(*) FROM SSZ_KOSZT";
                     mys_cmd = new MySqlCommand(cmd_str, mys_cnn);
                     cnt = Convert.ToInt32(mys_cmd.ExecuteScalar());

                     if (cnt > 0)
                     {
                        cmd_str = "SELECT COUNT(*) FROM SSZ_KOSZT WHERE oddzial=@oddzial AND transakcja=@transakcja";
                        mys_cmd = new MySqlCommand(cmd_str, mys_cnn);
                        // A null odz is sent as an empty string, so the check and the insert use
                        // the same branch value.
                        mys_cmd.Parameters.AddWithValue("@oddzial", odz ?? "");
                        mys_cmd.Parameters.AddWithValue("@transakcja", tk);
                        cnt = Convert.ToInt32(mys_cmd.ExecuteScalar());
                     }

                     if (cnt == 0)  // jeśli nie ma kosztu
                     {
                        // wpisz koszt do SSZ_KOSZT
                        cmd_str = "INSERT INTO SSZ_KOSZT (";
                        cmd_str += "oddzial, ";
                        cmd_str += "data, ";
                        cmd_str += "transakcja, ";
                        cmd_str += "dokument, ";
                        cmd_str += "opis_1, ";
                        cmd_str += "opis_2, ";
                        cmd_str += "nr_nadwoz, ";
                        cmd_str += "nr_komis, ";
                        cmd_str += "kod_sp, ";
                        cmd_str += "kwota";
                        cmd_str += ") VALUES (";

                        cmd_str += "@oddzial, ";
                        cmd_str += "@data, ";
                        cmd_str += "@transakcja, ";
                        cmd_str += "@dokument, ";
                        cmd_str += "@opis_1, ";
                        cmd_str += "@opis_2, ";
                        cmd_str += "@nr_nadwoz, ";
                        cmd_str += "@nr_komis, ";
                        cmd_str += "@kod_sp, ";
                        cmd_str += "@kwota";
                        cmd_str += ")";

                        mys_cmd = new MySqlCommand(cmd_str, mys_cnn);
                        mys_cmd.Parameters.AddWithValue("@oddzial", odz ?? "");
                        mys_cmd.Parameters.AddWithValue("@data", v_dat.Date);
                        mys_cmd.Parameters.AddWithValue("@transakcja", tk);
                        mys_cmd.Parameters.AddWithValue("@dokument", tk_w);
                        mys_cmd.Parameters.AddWithValue("@opis_1", op2);
                        mys_cmd.Parameters.AddWithValue("@opis_2", ko2);
                        mys_cmd.Parameters.AddWithValue("@nr_nadwoz", nr_n);
                        mys_cmd.Parameters.AddWithValue("@nr_komis", nr_komis);
                        mys_cmd.Parameters.AddWithValue("@kod_sp", kod_sp);
                        mys_cmd.Parameters.AddWithValue("@kwota", th);
                        mys_cmd.ExecuteNonQuery();
                        // Counted before the id is read, so kst_dd reflects every insert that ran.
                        kst_dd++;

                        // właśnie utworzony rekord - INDENTITY

                        cmd_str = "SELECT LAST_INSERT_ID()";
                        mys_cmd = new MySqlCommand(cmd_str, mys_cnn);
                        kst_ob = Convert.ToInt32(mys_cmd.ExecuteScalar());
                     }
                  }
                  // The server connection is opened and closed again for each qualifying invoice.
                  mys_cnn.Close();
               }
               else
               {
                  //---------------------------------- m s s
                  skl_cnn = new SqlConnection(cs);
                  skl_cnn.Open();
                  if (skl_cnn.State == ConnectionState.Open)
                  {
                     // spawdź czy transakcja znajduje się już w bazie (gdyż koszty serwisowe mogły już być importowane)
                     cmd_str = "SELECT COUNT(*) FROM SSZ_KOSZT";
                     skl_cmd = new SqlCommand(cmd_str, skl_cnn);
                     cnt = Convert.ToInt32(skl_cmd.ExecuteScalar());

                     if (cnt > 0)
                     {
                        cmd_str = "SELECT COUNT(*) FROM SSZ_KOSZT WHERE oddzial=@oddzial AND transakcja=@transakcja";
                        skl_cmd = new SqlCommand(cmd_str, skl_cnn);
                        skl_cmd.Parameters.AddWithValue("@oddzial", odz ?? "");
                        skl_cmd.Parameters.AddWithValue("@transakcja", tk);
                        cnt = Convert.ToInt32(skl_cmd.ExecuteScalar());
                     }

                     if (cnt == 0)  // jeśli nie ma kosztu
                     {
                        // wpisz koszt do SSZ_KOSZT
                        cmd_str = "INSERT INTO SSZ_KOSZT (";
                        cmd_str += "oddzial, ";
                        cmd_str += "data, ";
                        cmd_str += "transakcja, ";
                        cmd_str += "dokument, ";
                        cmd_str += "opis_1, ";
                        cmd_str += "opis_2, ";
                        cmd_str += "nr_nadwoz, ";
                        cmd_str += "nr_komis, ";
                        cmd_str += "kod_sp, ";
                        cmd_str += "kwota";
                        cmd_str += ") VALUES (";

                        cmd_str += "@oddzial, ";
                        cmd_str += "@data, ";
                        cmd_str += "@transakcja, ";
                        cmd_str += "@dokument, ";
                        cmd_str += "@opis_1, ";
                        cmd_str += "@opis_2, ";
                        cmd_str += "@nr_nadwoz, ";
                        cmd_str += "@nr_komis, ";
                        cmd_str += "@kod_sp, ";
                        cmd_str += "@kwota";
                        cmd_str += ")";

                        skl_cmd = new SqlCommand(cmd_str, skl_cnn);
                        skl_cmd.Parameters.AddWithValue("@oddzial", odz ?? "");
                        skl_cmd.Parameters.AddWithValue("@data", v_dat.Date);
                        skl_cmd.Parameters.AddWithValue("@transakcja", tk);
                        skl_cmd.Parameters.AddWithValue("@dokument", tk_w);
                        skl_cmd.Parameters.AddWithValue("@opis_1", op2);
                        skl_cmd.Parameters.AddWithValue("@opis_2", ko2);
                        skl_cmd.Parameters.AddWithValue("@nr_nadwoz", nr_n);
                        skl_cmd.Parameters.AddWithValue("@nr_komis", nr_komis);
                        skl_cmd.Parameters.AddWithValue("@kod_sp", kod_sp);
                        skl_cmd.Parameters.AddWithValue("@kwota", th);
                        skl_cmd.ExecuteNonQuery();
                        kst_dd++;

                        // właśnie utworzony rekord - INDENTITY

                        cmd_str = "SELECT @@IDENTITY FROM SSZ_KOSZT";
                        skl_cmd = new SqlCommand(cmd_str, skl_cnn);
                        kst_ob = Convert.ToInt32(skl_cmd.ExecuteScalar());
                     }
                  }
                  skl_cnn.Close();
               }

               //===========================================
               //===========================================
               // 2. po zapisaniu w tabeli SSZ_KOSZT w WIN_SPS tworzony jest rekord kosztu (odpowiedni na podstawie numeru nadwozia, transakcji z cent. i oddziału)

               // otwórz bazę WIN_SPS
               //    - znajdź pojazd
               //    - utwórz rekord kosztu
               cnn.Open();
               if (cnn.State == ConnectionState.Open)
               {
                  // spawdź czy transakcja znajduje się już w bazie (gdyż koszty serwisowe mogły już być importowane)
                  cmd_str = "SELECT COUNT(*) FROM rej_kost WHERE transakcja=? AND oddzial=?";
                  cmd = new OleDbCommand(cmd_str, cnn);
                  cmd.Parameters.AddWithValue("?", tk);
                  cmd.Parameters.AddWithValue("?", Convert.ToInt32(odz));
                  cnt = Convert.ToInt32(cmd.ExecuteScalar());

                  // Cleared before the lookup so that a vehicle found for an earlier invoice
                  // cannot be reused when this VIN has no match.
                  dtb_w.Clear();
                  if (cnt == 0)  // jeśli nie ma kosztu
                  {
                     // odczytaj numer wewnętrzny na podstawie nr nadwozia
                     cmd_str = "SELECT pozycja FROM POJAZDY WHERE nr_podw=?";
                     cmd = new OleDbCommand(cmd_str, cnn);
                     cmd.Parameters.AddWithValue("?", nr_n);
                     adapter.SelectCommand = cmd;
                     adapter.Fill(dtb_w);
                     // The cost is recorded only when the VIN matches a vehicle with a non-zero
                     // pozycja. Otherwise this invoice leaves no local record, and the second
                     // phase can try it again.
                     pozycja = 0;
                     if (dtb_w.Rows.Count > 0)
                     {
                        rw = dtb_w.Rows[0];
                        pozycja = Convert.ToInt32(rw["pozycja"]);
                        if (pozycja != 0)
                        {
                           cmd_str = "INSERT INTO REJ_KOST (";
                           cmd_str += "pozycja, ";
                           cmd_str += "data, ";
                           cmd_str += "dokument, ";
                           cmd_str += "opis_1, ";
                           cmd_str += "opis_2, ";
                           cmd_str += "kwota, ";
                           cmd_str += "transakcja, ";
                           cmd_str += "oddzial, ";
                           cmd_str += "kategoria, ";
                           cmd_str += "indeks, ";
                           cmd_str += "rodzaj, ";
                           cmd_str += "num_koszt, ";
                           cmd_str += "blokada, ";
                           cmd_str += "id";
                           cmd_str += ") VALUES (";
                           // The eight '?' markers are filled by position in the order the
                           // parameters are added below. Reordering either side misassigns
                           // columns.
                           cmd_str += "?, ";
                           cmd_str += "?, ";
                           cmd_str += "?, ";
                           cmd_str += "?, ";
                           cmd_str += "?, ";
                           cmd_str += "?, ";
                           cmd_str += "?, ";
                           cmd_str += "?, ";
                           // kategoria, indeks, rodzaj, num_koszt and blokada always get these
                           // fixed empty or zero values.
                           cmd_str += "'', ";
                           cmd_str += "0, ";
                           cmd_str += "'', ";
                           cmd_str += "0, ";
                           cmd_str += "'', ";
                           cmd_str += "?";
                           cmd_str += ")";

                           cmd = new OleDbCommand(cmd_str, cnn);
                           cmd.Parameters.AddWithValue("?", pozycja);
                           cmd.Parameters.AddWithValue("?", v_dat.Date);
                           cmd.Parameters.AddWithValue("?", tk_w);
                           cmd.Parameters.AddWithValue("?", op2);
                           cmd.Parameters.AddWithValue("?", ko2);
                           cmd.Parameters.AddWithValue("?", th);
                           cmd.Parameters.AddWithValue("?", tk);
                           cmd.Parameters.AddWithValue("?", Convert.ToInt32(odz));
                           // The server row id goes into the local id column. The second phase
                           // compares against this column through MAX(id).
                           cmd.Parameters.AddWithValue("?", kst_ob);
                           cmd.ExecuteNonQuery();
                           // to koniec zapisu tej usługi/tej faktury serwisowej
                        }
                     }
                  }
               }
               cnn.Close();
            }
         }
         // to koniec zapisu wszystkich usług z faktur serwisowych

      if (kst_dd != 0)
      {
         if (log)
         {
            Moje_funkcje.zap_linia(log_pth, log_plk, "zapisano nowych rekordów: " + kst_dd.ToString(), 0);
         }
            
      }


      //===========================================
      // możliwe że także wcześniejsze koszty usług/faktur serwisowych nie mają utworzonych kosztów po stronie WIN_SPS

      DataTable dtb_3 = new DataTable();

      // otwórz bazę
      plik_dbc = pth_sps + "\\SPS.DBC";

      cnn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + plik_dbc);
      cnn.Open();
      if (cnn.State == ConnectionState.Open)
      {
         // MAX(id) on an empty rej_kost yields null, which Convert.ToInt32 rejects, so the catch
         // turns it into 0 and every SSZ_KOSZT row is read.
         cmd_str = "SELECT MAX(id) FROM rej_kost";
         cmd = new OleDbCommand(cmd_str, cnn);
         try
         {
            kst_ob = Convert.ToInt32(cmd.ExecuteScalar());
         }
         catch { kst_ob = 0; }

         // No branch filter is applied, so rows of every branch with an id above the local maximum
         // are read. Each row's own oddzial is used below.
         cmd_str = "SELECT * FROM SSZ_KOSZT WHERE id>" + kst_ob.ToString();
         //..............................
         if (serv_rodz == "MYSQL")
         {
            mys_cnn = new MySqlConnection(cs);
            mys_cnn.Open();
            if (mys_cnn.State == ConnectionState.Open)
            {
               mys_cmd = new MySqlCommand(cmd_str, mys_cnn);
               mys_adapter.SelectCommand = mys_cmd;
               try
               {
                  mys_adapter.Fill(dtb_3);
               }
               catch (Exception err) { if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu SSZ_KOSZT: " + err.Message, 0); } }
            }
            mys_cnn.Close();
         }
         else
         {
            //..........................
            skl_cnn = new SqlConnection(cs);
            skl_cnn.Open();
            if (skl_cnn.State == ConnectionState.Open)
            {
               skl_cmd = new SqlCommand(cmd_str, skl_cnn);
               skl_adapter.SelectCommand = skl_cmd;
               try
               {
                  skl_adapter.Fill(dtb_3);
               }
               catch (Exception err) { if (log) { Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu SSZ_KOSZT: " + err.Message, 0); } }
            }
            skl_cnn.Close();
         }
         //..............................
      }
      // The grid now shows the server rows in place of the invoices from the first phase.
      grid_k.DataSource = dtb_3;
      lab_info.Text = dtb_3.Rows.Count.ToString();
      this.Refresh();

      if (log)
      {
         Moje_funkcje.zap_linia(log_pth, log_plk, "zapis kosztów w bazie lokalnej (id>" + kst_ob.ToString() + ", ilość: " + dtb_3.Rows.Count.ToString() + ")", 0);
      }
      //.........................................................................
      p_ak.Text = "aktualizacja danych w bazie lokalnej SPS...";
      p_ak.Refresh();
      //.....................................  
      pbk.Minimum = 0;
      pbk.Maximum = dtb_3.Rows.Count;
      //.....................................  

      n_kost = 0;
      // The SPS connection opened above stays open for the whole loop and is closed once after it.
      for (int r = 0; r < dtb_3.Rows.Count; r++)
      {
         pbk.Value = r;

         rw = dtb_3.Rows[r];
         try
         {
            // A missing or invalid id falls back to 0, which is then stored as the local id.
            id = Convert.ToInt32(rw["id"]);            
         }
         catch { id = 0; }
         //....................
         v_dat = Convert.ToDateTime(rw["data"]);
         tk_w = rw["dokument"].ToString();
         op2 = rw["opis_1"].ToString();
         ko2 = rw["opis_2"].ToString();
         tk = rw["transakcja"].ToString();
         th = Convert.ToDecimal(rw["kwota"]);
         // oddzial is converted to int for both the check and the insert, so a non-numeric branch
         // value stops the loop with an exception.
         oddzial = rw["oddzial"].ToString();
         try
         {
            kod_sp = Convert.ToInt32(rw["kod_sp"]);
         }
         catch { kod_sp = 9999; }
         nr_n = rw["nr_nadwoz"].ToString();
         try
         {
            nr_komis = Convert.ToInt64(rw["nr_komis"]);
         }
         catch { nr_komis = 0; }

         if (cnn.State == ConnectionState.Open)
         {
            // Same duplicate check as in the first phase. A row created there in this run is found
            // here and skipped.
            cmd_str = "SELECT COUNT(*) FROM rej_kost WHERE transakcja=? AND oddzial=?";
            cmd = new OleDbCommand(cmd_str, cnn);
            cmd.Parameters.AddWithValue("?", tk);
            cmd.Parameters.AddWithValue("?", Convert.ToInt32(oddzial));
            cnt = Convert.ToInt32(cmd.ExecuteScalar());

            if (cnt == 0)  // jeśli nie ma kosztu - wpisz
            {
               // odczytaj numer wewnętrzny na podstawie nr nadwozia
               cmd_str = "SELECT pozycja FROM POJAZDY WHERE nr_podw=?";
               cmd = new OleDbCommand(cmd_str, cnn);
               cmd.Parameters.AddWithValue("?", nr_n);

               dtb_w.Clear();
               adapter.SelectCommand = cmd;
               adapter.Fill(dtb_w);
               pozycja = 0;
               
               if (dtb_w.Rows.Count > 0)
               {
                  // rw is overwritten with the vehicle row here, so every SSZ_KOSZT field must be
                  // read above this point.
                  rw = dtb_w.Rows[0];
                  pozycja = Convert.ToInt32(rw["pozycja"]);
                  if (pozycja != 0)
                  {
                     // The column list and the fixed values match the rej_kost insert in the first
                     // phase.
                     cmd_str = "INSERT INTO rej_kost (";
                     cmd_str += "pozycja, ";
                     cmd_str += "data, ";
                     cmd_str += "dokument, ";
                     cmd_str += "opis_1, ";
                     cmd_str += "opis_2, ";
                     cmd_str += "kwota, ";
                     cmd_str += "transakcja, ";
                     cmd_str += "oddzial, ";
                     cmd_str += "kategoria, ";
                     cmd_str += "indeks, ";
                     cmd_str += "rodzaj, ";
                     cmd_str += "num_koszt, ";
                     cmd_str += "blokada, ";
                     cmd_str += "id";
                     cmd_str += ") VALUES (";
                     cmd_str += "?, ";
                     cmd_str += "?, ";
                     cmd_str += "?, ";
                     cmd_str += "?, ";
                     cmd_str += "?, ";
                     cmd_str += "?, ";
                     cmd_str += "?, ";
                     cmd_str += "?, ";
                     cmd_str += "'', ";
                     cmd_str += "0, ";
                     cmd_str += "'', ";
                     cmd_str += "0, ";
                     cmd_str += "'', ";
                     cmd_str += "?";
                     cmd_str += ")";

                     cmd = new OleDbCommand(cmd_str, cnn);
                     cmd.Parameters.AddWithValue("?", pozycja);
                     cmd.Parameters.AddWithValue("?", v_dat.Date);
                     cmd.Parameters.AddWithValue("?", tk_w);
                     cmd.Parameters.AddWithValue("?", op2);
                     cmd.Parameters.AddWithValue("?", ko2);
                     cmd.Parameters.AddWithValue("?", th);
                     cmd.Parameters.AddWithValue("?", tk);
                     cmd.Parameters.AddWithValue("?", Convert.ToInt32(oddzial));
                     // The server id is stored, which moves the next run's MAX(id) starting point
                     // past this row.
                     cmd.Parameters.AddWithValue("?", id);
                     cmd.ExecuteNonQuery();
                     n_kost++;
                     // to koniec zapisu tej usługi/tej faktury serwisowej
                  }
               }
            }
         }
      }


      cnn.Close();
      // The log gets the number of local records created in this phase, and only when it is
      // non-zero.
      if (n_kost != 0)
      {
         if (log)
         {
            Moje_funkcje.zap_linia(log_pth, log_plk, "pobrano nowych rekordów: " + n_kost.ToString(), 0);
         }

      }


      // ............. 
      pbk.Value = 0;
      p_tk1.Text = DateTime.Now.ToString(); 
      // The next run time is shown only for a positive rtk, read as minutes. Convert.ToInt32
      // throws if rtk is not numeric.
      if(Convert.ToInt32(rtk) > 0) p_tk2.Text = DateTime.Now.AddMinutes(Convert.ToInt32(rtk)).ToString();
      if (log)
      {
         Moje_funkcje.zap_linia(log_pth, log_plk, "KST-SRV - STOP", 0);
      }
      p_ak.Text = "zakończono...";


      // The task label shown at the start of the transfer is hidden again once both phases are
      // done.
      lab_fun.Visible = false;
      this.Refresh();
      }
      #endregion
   }
}
