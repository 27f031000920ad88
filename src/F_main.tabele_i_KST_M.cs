/*
 * Builds database tables and moves cost records between local Visual FoxPro databases, opened
 * through the VFPOLEDB provider, and a server database that is MySQL when the type string equals
 * "MYSQL" and SQL Server otherwise. make_tab and check_tab turn field definitions from
 * test_bazy.pola_of into CREATE TABLE or ALTER TABLE ADD statements and run them through do_sql.
 * tb_fields and tb_baz list the column and table names. transfer_KST_M first pushes RW documents
 * from each listed warehouse database into SSZ_KOSZT and links them into rej_kost in SPS.DBC. It
 * then pulls server rows newer than the local maximum id back into rej_kost, reporting progress on
 * form controls and in the log.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace CV_MONITOR
{	
	public partial class F_main : Form
	{
		/// <summary>
		/// Treats the definition array as rows of three strings (column name, type, modifier) and
		/// joins them into one CREATE TABLE statement. For example, rows (id, INT, NOT NULL) and
		/// (nazwa, VARCHAR(20), NULL) give "CREATE TABLE t (id INT NOT NULL, nazwa VARCHAR(20)
		/// NULL)".
		/// </summary>
		void make_tab(string cs, string naz, string tp_s)
		{
			string[,] po = test_bazy.pola_of(naz,tp_s);
			p_ao.Text = "\rZakładam: '"+naz+"'\r";
			string sql = "CREATE TABLE "+naz+" (";
			// Length counts every cell, so dividing by three gives the number of column rows.
			for(int i=0; i<po.Length/3; i++)
			{
				string p1 = po[i,0];
				string p2 = po[i,1];  
				string p3 = po[i,2];
				
				sql = sql+p1+" "+p2+" "+p3; 
				// The last column closes the parenthesis, and every other column is followed by a
				// comma separator.
				if (i==(po.Length/3)-1)
					sql = sql+")";
				else
					sql = sql+", ";
			}
			do_sql(cs, sql, tp_s);
		} // make_tab

		
		/// <summary>
		/// Compares the expected columns with the ones the server reports and adds each missing
		/// column with its own ALTER TABLE statement. Columns that already exist are never changed
		/// or dropped.
		/// </summary>
		void check_tab(string cs, string naz, string tp_s)
		{
			ArrayList ts = tb_fields(cs, naz, tp_s);
			// A missing table or a failed read also yields an empty list, so in those cases the
			// table is left untouched.
			if (ts.Count==0) return;	// nie odczytano kolumn
			string[,] po = test_bazy.pola_of(naz,tp_s);
			p_ao.Text += "\rSprawdzam: '"+naz+"'\r";
			for(int i=0; i<po.Length/3; i++)
			{
				string p1 = po[i,0];
				string p2 = po[i,1];  
				string p3 = po[i,2];
				bool b = false;
				// sprawdź zawartość wsp/ts
				for (int j=0; j<ts.Count; j++)
				{
					// The match is an exact, case-sensitive comparison against the first field of
					// each metadata row.
					if(ts[j].ToString()==p1)
					{
						b = true;
						break;
					}
				}		
				// Assignment replaces the status text, so only the most recent field's line stays
				// visible.
				p_ao.Text = "pole: "+p1+(b?" - jest":" - nie ma")+"\r";
				if(b==false)
				{
					// Uses the same name, type and modifier text that make_tab would put into a
					// new table.
					string sql = "ALTER TABLE "+naz+" ADD "+p1+" "+p2+" "+p3+";";
					do_sql(cs, sql, tp_s);
				}
			}
		} // check_tab

		/// <summary>
		/// Opens a connection of the requested kind, runs one non-query statement and returns the
		/// affected row count. When an exception is thrown, it shows the error in a message box and
		/// returns 0.
		/// </summary>
		int do_sql(string con_s, string qs, string tp_s)
		{
			int i = 0;
			MySql.Data.MySqlClient.MySqlConnection con = null;
			System.Data.SqlClient.SqlConnection conn = null;
			MySql.Data.MySqlClient.MySqlCommand com = null;
			System.Data.SqlClient.SqlCommand comq = null;
            
			// Any value other than exactly "MYSQL", including different letter case, selects SQL
			// Server.
			if (tp_s=="MYSQL") 
				con= new MySql.Data.MySqlClient.MySqlConnection(con_s);
			else
				conn = new System.Data.SqlClient.SqlConnection(con_s);
			try
            {
				if (tp_s=="MYSQL")
					con.Open();
				else
					conn.Open();
				if (tp_s=="MYSQL")    
					com = new MySql.Data.MySqlClient.MySqlCommand(qs, con);
				else
					comq = new System.Data.SqlClient.SqlCommand(qs, conn);
				if (tp_s=="MYSQL")    
					i = com.ExecuteNonQuery();
				else
					i = comq.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.ToString(), "Coś nie wyszło...", 
                        System.Windows.Forms.MessageBoxButtons.OK, 
                        System.Windows.Forms.MessageBoxIcon.Information);
            }
			// Placed after the catch so the connection is closed whether or not the statement
			// succeeded.
			if(tp_s=="MYSQL") 
				con.Close();
			else
				conn.Close();
			return i;
		}
		
		
		/// <summary>
		/// Returns the first field of each metadata row, which is the column name. On MySQL this
		/// comes from SHOW FULL COLUMNS; on SQL Server it comes from syscolumns filtered by the
		/// table's object id. On an exception it writes the connection string and message to p_am
		/// and returns whatever was collected, possibly nothing.
		/// </summary>
		private ArrayList tb_fields(string con_s, string tb_naz, string tp_s)
		{
			MySql.Data.MySqlClient.MySqlConnection con = null;
			System.Data.SqlClient.SqlConnection conn = null;
			MySql.Data.MySqlClient.MySqlCommand comm = null;
			System.Data.SqlClient.SqlCommand comp = null;
			MySql.Data.MySqlClient.MySqlDataReader read = null;
			System.Data.SqlClient.SqlDataReader reap = null;
			
			string ss = "";
			ArrayList tp = new ArrayList();
			
			if (tp_s=="MYSQL") 
				con= new MySql.Data.MySqlClient.MySqlConnection(con_s);
			else
				conn = new System.Data.SqlClient.SqlConnection(con_s);
			if (tp_s=="MYSQL") 
				ss = "SHOW FULL COLUMNS FROM "+tb_naz;
			else
				ss = "SELECT name, length, type FROM SYSCOLUMNS WHERE ID=object_id('"+tb_naz+"')";				
			try
            {
                if (tp_s=="MYSQL") 
					con.Open();
				else
					conn.Open();
				if (tp_s=="MYSQL") 
					comm = new MySql.Data.MySqlClient.MySqlCommand(ss, con);
				else
					comp = new System.Data.SqlClient.SqlCommand(ss, conn);
				if (tp_s=="MYSQL") 
					read = comm.ExecuteReader();
				else
					reap = comp.ExecuteReader();
				if (tp_s=="MYSQL") 
				{
					while (read.Read())
					{
						tp.Add(read[0]);
					}
					con.Close();
				}
				else
				{
					while (reap.Read())
					{
						tp.Add(reap[0]);
					}
					conn.Close();
				}
            }catch(Exception exc) {
                p_am.Text = con_s+"\r"+"SQL exception occurred: "+exc.Message;
            }
			// Close is also called after the try block, so the connection ends up closed even when
			// reading failed partway through.
			if (tp_s=="MYSQL") 
				con.Close();
			else
				conn.Close();
			return tp;
		} // tb_fields

		/// <summary>
		/// Lists the names of tables in the connected database, using SHOW TABLES on MySQL and base
		/// tables from INFORMATION_SCHEMA on SQL Server.
		/// </summary>
		private ArrayList tb_baz(string con_s, string tp_s)
		{
			ArrayList tb = new ArrayList();
			string ss = "";
			MySql.Data.MySqlClient.MySqlConnection con = null;
			MySql.Data.MySqlClient.MySqlCommand comm;
			MySql.Data.MySqlClient.MySqlDataReader read;
			System.Data.SqlClient.SqlConnection conn = null;
			System.Data.SqlClient.SqlCommand comp;
			System.Data.SqlClient.SqlDataReader reap;

			if (tp_s=="MYSQL")
				ss = "SHOW TABLES";
			else
				ss = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'";
			if (tp_s=="MYSQL")
				con = new MySql.Data.MySqlClient.MySqlConnection(con_s);
			else
				conn = new System.Data.SqlClient.SqlConnection(con_s);
			try
			{
				if (tp_s=="MYSQL")
				{
					con.Open();
					comm = new MySql.Data.MySqlClient.MySqlCommand(ss, con);
					read = comm.ExecuteReader();
					while (read.Read())
					{
						tb.Add(read[0]);
					}
					con.Close();
				}
				else
				{
					conn.Open();
					comp = new System.Data.SqlClient.SqlCommand(ss, conn);
					reap = comp.ExecuteReader();
					while (reap.Read())
					{
						// Index 2 is TABLE_NAME in the INFORMATION_SCHEMA.TABLES column order,
						// after catalog and schema.
						tb.Add(reap[2]);	// nazwa tabeli
					}
					conn.Close();
				}
			}
			catch(System.Data.SqlClient.SqlException exc)
			{
				Console.Write(exc.Message);
			}
			if (tp_s=="MYSQL")
				con.Close();
			else
				conn.Close();
			return tb;
		} // tb_baz

		/// <summary>
		/// Runs in two phases. Phase one sends warehouse RW documents to SSZ_KOSZT on the server
		/// and links each one to a vehicle in rej_kost. Phase two copies server cost rows that have
		/// ids above the local maximum into rej_kost. Both phases skip a transaction already
		/// present for the same branch, so repeated runs over the same window add no duplicates.
		/// </summary>
		void transfer_KST_M()
		{	// transfer raportu kosztów na serwer LIVE...
			//	<2012-12-18 Pn 09:17:12> 0
			//	MGZ - z dokumentu RW tworzę raport kosztów
			//	pobieranie danych z MAG_XX/MGZ.DBC, dokument przypisanie do nadwozia 
			//	insert ssz.ssz_koszt/WIN_SPS.SPS.DBC rej_kost		
			if(log==true)
				Moje_funkcje.zap_linia(log_pth, log_plk, "KST-MGZ - START",0);
			pg0.Visible = false;
			// definicja plików mdb...
			string mdb = "";
			// When the pth_mgz folder itself is missing, this check is skipped and the warehouse
			// loop below simply finds no files.
			if (System.IO.Directory.Exists(pth_mgz))
			{			
				mdb = pth_mgz+"\\MGZ.DBC";
				if (!System.IO.File.Exists(mdb))
				{
					p_ak.Text = "w podanej lokalizacji nie znaleziono systemu WIN_MGZ...";
                    if(log==true)
                        Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_MGZ",0);
                    return;
				}
			}
			lab_fun.Text = "Koszty salonu - magazyn";
			lab_fun.Visible = true;
			// definicja zmiennych
			System.Data.DataTable ts = new System.Data.DataTable();
			System.Data.DataTable ti = new System.Data.DataTable();
            // prepare dates
            string sr5;
            System.DateTime dzst = System.DateTime.Now;
			// Cutoff date msc months back from now; for example, msc "3" on the 15th of a month
			// gives the 15th three months earlier. Only RW documents dated after it are read.
			System.DateTime dk5 = dzst.AddMonths(-System.Convert.ToInt16(msc));
			// The date text goes into a FoxPro strict-date literal, and its format follows the
			// current culture's short date pattern.
			sr5 = dk5.ToShortDateString();

			System.Data.OleDb.OleDbConnection conn;
			System.Data.OleDb.OleDbDataAdapter dbps = new System.Data.OleDb.OleDbDataAdapter();
			System.Data.OleDb.OleDbCommand comm;

			int ii = 0;
			int ds;
			int ps=0;
			int nr=0;
			decimal wsrd;	// Kwota z dokumentu
			string sdat="";
			string kod_kontr="";
			decimal wart=0;
			long nrk=0;
			string sr2 = "";
			string sr3 = "";
			string sr4 = "";
			int inb=0;
			string ji = "";
			int inb_d=0;
			DataRow ri;
			
            // tu definiuję wszystkie bazy oraz połączenie z nimi...
			MySql.Data.MySqlClient.MySqlConnection cn;
			MySql.Data.MySqlClient.MySqlCommand cm;
			MySql.Data.MySqlClient.MySqlDataAdapter dp = new MySql.Data.MySqlClient.MySqlDataAdapter();
			System.Data.SqlClient.SqlConnection csql;
			System.Data.SqlClient.SqlCommand comq;
			System.Data.SqlClient.SqlDataAdapter dps = new System.Data.SqlClient.SqlDataAdapter();            


			// definicja zmiennych...
			string s1="";
			string s2="";
			// Probes warehouse databases numbered 01 to 99. For example, i = 7 gives
			// pth_mgz\MAG_07\MGZ_07.DBC, which is processed only if it exists and lsmk contains
			// "07".
			for (int i=1;i<=99;i++)
			{
				s2 = string.Format("{0:00}", i); 
				mdb = pth_mgz+"\\MAG_"+s2+"\\MGZ_"+s2+".DBC";
				if(System.IO.File.Exists(mdb))
				{
					if (lsmk.Contains(s2))
					{
						conn = new System.Data.OleDb.OleDbConnection("Provider=VFPOLEDB.1;Data Source="+mdb);
						dbps = new System.Data.OleDb.OleDbDataAdapter();
						conn.Open();
						if(conn.State==System.Data.ConnectionState.Open)
						{
							sr5 = dk5.ToShortDateString();	// sr5 niżej staje się opisem kosztu
							// Counting first lets a warehouse with no recent RW documents skip the
							// fill and all server work.
							s1="SELECT COUNT(*) FROM rejestr WHERE rodzaj == 'RW' AND data>{^"+sr5+"}";
							comm = new System.Data.OleDb.OleDbCommand(s1,conn);
							ii = System.Convert.ToInt32(comm.ExecuteScalar());
							s1 = "";
							if(ii!=0)
							{
								ts.Clear();
								s1="SELECT dokument, data, dokument_k, z_dnia, num_ewid, time_rej, wart_z, kontrahent ";
								s1=s1+"FROM rejestr WHERE rodzaj == 'RW' AND data>{^"+sr5+"} ORDER BY data";
								comm = new System.Data.OleDb.OleDbCommand(s1,conn);
								dbps.SelectCommand = comm;
								dbps.Fill(ts);
								// The warehouse connection is closed once its rows are buffered in
								// ts, because conn is reused below for SPS.DBC.
								conn.Close();
								grid_k.DataSource = ts;
								lab_info.Text = ts.Rows.Count.ToString();
								this.Refresh();
							
								p_ak.Text = "aktualizacja danych na serwerze... ("+s2+")";
								p_ak.Refresh();
								pbk.Minimum = 0;
								// The bar's value runs from 0 to Count−1 across the row loop.
								pbk.Maximum = ts.Rows.Count;
								// otwieram bazę punktu sprzedaży aby pobrać koszty
								mdb = "";
								// A missing SPS database returns from the whole method, so later
								// warehouses and the download phase do not run.
								if (System.IO.Directory.Exists(pth_sps))
								{			
									mdb = pth_sps+"\\SPS.DBC";
									if (!System.IO.File.Exists(mdb))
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
								conn = new System.Data.OleDb.OleDbConnection("Provider=VFPOLEDB.1;Data Source="+mdb);
								dbps = new System.Data.OleDb.OleDbDataAdapter();
								for (int j=0; j<ts.Rows.Count; j++)
								{
									pbk.Value = j;
									ri = ts.Rows[j];
									sr2 = ri["dokument"].ToString();	// nr dok
									sr3 = ri["dokument_k"].ToString();	// vin
									ds = System.Convert.ToInt32(ri["kontrahent"]);	// kod kontrahenta
									sdat = System.Convert.ToDateTime(ri["data"]).ToShortDateString();
									nr = System.Convert.ToInt32(ri["num_ewid"]);
									// Pads to 18 characters and keeps characters 1 to 17, dropping
									// the first. "ABC" becomes "BC" plus 15 spaces, whose trimmed
									// length of 2 then fails the check of 17 below, so such rows
									// are skipped.
									sr4 = sr3.PadRight(18).Substring(1,17);
									nrk = 0;
									wsrd = System.Convert.ToDecimal(ri["wart_z"]);
									String dt = System.Convert.ToDateTime(ri["data"]).ToShortDateString();

									// Builds the transaction key as "1", the two-digit warehouse
									// number, the six-digit num_ewid and the yyMMdd document date.
									// For warehouse "03" and num_ewid 42 it starts "103000042",
									// followed by six date digits.
									String tp = 
										"1"+s2+string.Format("{0:000000}", nr) + 
										string.Format("{0:yyMMdd}", System.Convert.ToDateTime(ri["data"]));


									wart = wsrd;
									// Zero-pads the contractor code to four digits (7 becomes
									// "0007") so it can be looked up in ltmk.
									kod_kontr = string.Format("{0:0000}", ds);
									// sr5 is reused here as the cost description written to opis_1
									// on both sides.
									sr5 =
										"Wydanie RW ("+s2+")(" +	// mgz, nr mag.
										kod_kontr+") "+					// kod kontrah
										"Materiały: "+
										wart.ToString();	// wartość
									// Cleared so opis_2 is written empty.
									sr3 = "";
									// jeśli marka jest na liście dla kosztów to dodaj rekord...
									inb_d=0;
									// The error counter is reset for each document and logged
									// after the row if nonzero.
									err_ile=0;
									err_info = "insert ssz_koszt/rej_koszt";
									if (ltmk.Contains(kod_kontr)==true && sr4.Trim().Length==17)
									{
										if (serv_rodz=="MYSQL")
										{
											cn = new MySql.Data.MySqlClient.MySqlConnection(cs);
											cn.Open();
											if(cn.State==System.Data.ConnectionState.Open)
											{
												// Checking branch plus transaction key keeps a rerun
												// over an overlapping date window from inserting the
												// same document twice.
												s1="SELECT COUNT(*) FROM SSZ_KOSZT WHERE oddzial=@odz AND transakcja=@tp";
												cm = new MySql.Data.MySqlClient.MySqlCommand(s1,cn);
												cm.Parameters.AddWithValue("@odz", odz);
												cm.Parameters.AddWithValue("@tp", tp);
												ii = System.Convert.ToInt32(cm.ExecuteScalar());
												if(ii==0) 
												{
													s1= "INSERT INTO SSZ_KOSZT (oddzial, data, transakcja, dokument, opis_1, opis_2, nr_nadwoz, nr_komis, kod_sp, kwota) VALUES (";
													s1=s1+"@odz, @data, @tp, ";
													s1=s1+"@dok, ";
													s1=s1+"@op1, @op2, ";
													// nrk was reset to 0 for this row and is only read
													// from POJAZDY later, so nr_komis is stored as 0 on
													// the server.
													s1=s1+"@nadw, "+nrk.ToString()+", "+ds.ToString()+", ";
													// Replaces a comma decimal separator so that, for
													// example, 123,45 becomes the literal 123.45.
													s1=s1+wart.ToString().Replace(",",".")+")";						
													cm = new MySql.Data.MySqlClient.MySqlCommand(s1,cn);
													cm.Parameters.AddWithValue("@odz", odz);
													cm.Parameters.AddWithValue("@tp", tp);
													cm.Parameters.AddWithValue("@data", System.Convert.ToDateTime(ri["data"]).Date);
													cm.Parameters.AddWithValue("@dok", sr2);
													cm.Parameters.AddWithValue("@op1", sr5);
													cm.Parameters.AddWithValue("@op2", sr3);
													cm.Parameters.AddWithValue("@nadw", sr4);
													// A failed insert increments err_ile, but inb still
													// counts the row and the id query still runs.
													try {cm.ExecuteNonQuery(); } catch {err_ile++;}
													inb++;
													// The auto-increment id from this connection becomes
													// the rej_kost id below. The download phase compares
													// rej_kost ids with SSZ_KOSZT ids, so the two must
													// match.
													s1 = "SELECT LAST_INSERT_ID()";
													cm = new MySql.Data.MySqlClient.MySqlCommand(s1,cn);
													inb_d = System.Convert.ToInt32(cm.ExecuteScalar());
												}
											}
											cn.Close();
										}
										else
										{
											csql = new System.Data.SqlClient.SqlConnection(cs);
											csql.Open();
											if(csql.State==System.Data.ConnectionState.Open)
											{
												s1="SELECT COUNT(*) FROM SSZ_KOSZT WHERE oddzial=@odz AND transakcja=@tp";
												comq = new System.Data.SqlClient.SqlCommand(s1,csql);
												comq.Parameters.AddWithValue("@odz", odz);
												comq.Parameters.AddWithValue("@tp", tp);
												ii = System.Convert.ToInt32(comq.ExecuteScalar());
												if(ii==0) 
												{
													s1= "INSERT INTO SSZ_KOSZT (oddzial, data, transakcja, dokument, opis_1, opis_2, nr_nadwoz, nr_komis, kod_sp, kwota) VALUES (";
													s1=s1+"@odz, @data, @tp, ";
													s1=s1+"@dok, ";
													s1=s1+"@op1, @op2, ";
													s1=s1+"@nadw, "+nrk.ToString()+", "+ds.ToString()+", ";
													s1=s1+wart.ToString().Replace(",",".")+")";						
													comq = new System.Data.SqlClient.SqlCommand(s1,csql);
													comq.Parameters.AddWithValue("@odz", odz);
													comq.Parameters.AddWithValue("@tp", tp);
													comq.Parameters.AddWithValue("@data", System.Convert.ToDateTime(ri["data"]).Date);
													comq.Parameters.AddWithValue("@dok", sr2);
													comq.Parameters.AddWithValue("@op1", sr5);
													comq.Parameters.AddWithValue("@op2", sr3);
													comq.Parameters.AddWithValue("@nadw", sr4);
													try {comq.ExecuteNonQuery(); } catch {err_ile++;}
													inb++;
													// @@IDENTITY returns the last identity value
													// generated on this connection, which serves the
													// same role as LAST_INSERT_ID in the MySQL branch.
													s1 = "SELECT @@IDENTITY FROM SSZ_KOSZT";
													comq = new System.Data.SqlClient.SqlCommand(s1,csql);
													inb_d = System.Convert.ToInt32(comq.ExecuteScalar());														
												}
											}
											csql.Close();
										}
										// po dodaniu zapisu kosztu podpinam go do bazy win_sps/rej_kost
										conn.Open();
										if(conn.State==System.Data.ConnectionState.Open)
										{
											s1="SELECT COUNT(*) FROM rej_kost WHERE transakcja=? AND oddzial="+odz;
											comm = new System.Data.OleDb.OleDbCommand(s1,conn);
											comm.Parameters.AddWithValue("?", tp);
											ii = System.Convert.ToInt32(comm.ExecuteScalar());
											if(ii==0) 
											{
												// The vehicle is found by the 17-character chassis
												// number. With no match, or a pozycja of 0, no
												// rej_kost row is written.
												s1="SELECT pozycja, nr_komis FROM POJAZDY WHERE nr_podw=?";
												comm = new System.Data.OleDb.OleDbCommand(s1,conn);
												comm.Parameters.AddWithValue("?", sr4);
												ti.Clear();
												dbps.SelectCommand = comm;
												dbps.Fill(ti);
												ps=0;
												if(ti.Rows.Count>0)
												{
													ri = ti.Rows[0];
													ps = System.Convert.ToInt32(ri["pozycja"]);
													nrk = System.Convert.ToInt64(ri["nr_komis"]);
													if (ps!=0)
													{
														s1 = "INSERT INTO REJ_KOST (pozycja, data, dokument, opis_1, opis_2, kwota, transakcja, oddzial, kategoria, indeks, rodzaj, num_koszt, blokada, id) VALUES (";
														// OLE DB parameters are positional, so the
														// AddWithValue calls must follow the order of the ?
														// marks: dokument, opis_1, opis_2, transakcja.
														s1 = s1 + ps+", {^"+dt+"}, ?, ?, ?, "+wart.ToString().Replace(",",".")+", ?, ";
														s1 = s1 + odz+", '', 0, '', 0, '', "+inb_d.ToString()+")";
														comm = new System.Data.OleDb.OleDbCommand(s1,conn);
														comm.Parameters.AddWithValue("?", sr2);
														comm.Parameters.AddWithValue("?", sr5);
														comm.Parameters.AddWithValue("?", sr3);
														comm.Parameters.AddWithValue("?", tp);
														try {comm.ExecuteNonQuery();} catch{err_ile++;}
													}
												}
											}								
										}

									} // sprawdzenie czy marka jest na liście
									// Runs for every document, including those rejected by the
									// brand and chassis-length check.
									conn.Close();
									if (err_ile!=0)
										Moje_funkcje.zap_linia(log_pth,log_plk,"E "+err_info+" "+err_ile.ToString(),0);
								}										
							}
						}
						conn.Close();
					}
				}
			}// pętla poprzez wszystkie kody MAG...
			if (inb!=0)
			{
				if(log==true)
					Moje_funkcje.zap_linia(log_pth, log_plk, "zapisano nowych rekordów: "+
						(inb).ToString(),0);		
			}
			//--------------------------------------------------
			// pobieram koszty do bazy SPS
			//--------------------------------------------------
			System.Data.DataTable tc = new System.Data.DataTable();
			// Phase two starts here: it downloads server cost rows into the local rej_kost table.
			mdb = pth_sps+"\\SPS.DBC";
			if (!System.IO.File.Exists(mdb))
			{
				p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_SPS...";
				return;
			}
			conn = new System.Data.OleDb.OleDbConnection("Provider=VFPOLEDB.1;Data Source="+mdb);
			conn.Open();
			if(conn.State==System.Data.ConnectionState.Open)
			{
				// ustalamy ile było już dokumentów...
				s1="SELECT MAX(id) FROM rej_kost";
				comm = new System.Data.OleDb.OleDbCommand(s1,conn);
				// An empty rej_kost returns null, which Convert rejects, so the catch sets 0 and
				// every SSZ_KOSZT row is read.
				try {ii = System.Convert.ToInt32(comm.ExecuteScalar()); } catch {ii = 0;}
				s1="SELECT * FROM SSZ_KOSZT WHERE id>"+ii.ToString();
				if (serv_rodz=="MYSQL")
				{
					cn = new MySql.Data.MySqlClient.MySqlConnection(cs);
					cn.Open();
					if(cn.State==System.Data.ConnectionState.Open)
					{
						cm = new MySql.Data.MySqlClient.MySqlCommand(s1,cn);
						dp.SelectCommand = cm;
						try {dp.Fill(tc); } catch (Exception err) { if(log==true) Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu SSZ_KOSZT: "+err.Message,0); }
					}
					cn.Close();
				}
				else
				{
					csql = new System.Data.SqlClient.SqlConnection(cs);
					csql.Open();
					if(csql.State==System.Data.ConnectionState.Open)
					{
						comq = new System.Data.SqlClient.SqlCommand(s1,csql);
						dps.SelectCommand = comq;
						try {dps.Fill(tc); } catch (Exception err) { if(log==true) Moje_funkcje.zap_linia(log_pth, log_plk, "błąd odczytu SSZ_KOSZT: "+err.Message,0); }
					}
					csql.Close();
				}
			}
			// Shows tc even when the local database could not be opened, in which case it is
			// empty.
			grid_k.DataSource = tc;
			lab_info.Text = tc.Rows.Count.ToString();
			this.Refresh();		
			p_ak.Text = "aktualizacja danych w bazie lokalnej...";
			p_ak.Refresh();
			pbk.Minimum = 0;
			pbk.Maximum = tc.Rows.Count;
			inb=0;
			// For each downloaded row, inserts it into rej_kost unless the transaction and branch
			// pair already exists there. Rows linked in phase one are therefore skipped.
			for (int j=0; j<tc.Rows.Count; j++)
			{
				pbk.Value = j;
				ri = tc.Rows[j];
				ii = System.Convert.ToInt32(ri["id"]);
				sdat = System.Convert.ToDateTime(ri["data"]).ToShortDateString();
				sr2 = ri["dokument"].ToString();	// nr dok
				sr5 = ri["opis_1"].ToString();
				sr3 = ri["transakcja"].ToString();
				decimal kw = System.Convert.ToDecimal(ri["kwota"]);
				ji = ri["oddzial"].ToString();
				ds = System.Convert.ToInt32(ri["kod_sp"]);	// kod kontrahenta
				sr4 = ri["nr_nadwoz"].ToString();
				nrk = System.Convert.ToInt64(ri["nr_komis"]);

				// The SPS connection stays open for the whole loop and is closed after it.
				if(conn.State==System.Data.ConnectionState.Open)
				{
					s1="SELECT COUNT(*) FROM rej_kost WHERE transakcja=? AND oddzial="+ji;
					comm = new System.Data.OleDb.OleDbCommand(s1,conn);
					comm.Parameters.AddWithValue("?", sr3);
					inb_d = System.Convert.ToInt32(comm.ExecuteScalar());
					if(inb_d==0) 
					{
						s1="SELECT pozycja FROM POJAZDY WHERE nr_podw=?";
						comm = new System.Data.OleDb.OleDbCommand(s1,conn);
						comm.Parameters.AddWithValue("?", sr4);
						ti.Clear();
						dbps.SelectCommand = comm;
						dbps.Fill(ti);
						ps=0;
						if(ti.Rows.Count>0)
						{
							ri = ti.Rows[0];
							ps = System.Convert.ToInt32(ri["pozycja"]);
							if (ps!=0)
							{
								s1 = "INSERT INTO REJ_KOST (pozycja, data, dokument, opis_1, opis_2, kwota, transakcja, oddzial, kategoria, indeks, rodzaj, num_koszt, blokada, id) VALUES (";
								// Keeps the server id as the local id, so the next run's MAX(id)
								// resumes after the last copied row.
								s1 = s1 + ps+", {^"+sdat+"}, ?, ?, '', "+kw.ToString().Replace(",",".")+", ?, ";
								s1 = s1 + ji+", '', 0, '', 0, '', "+ii.ToString()+")";
								comm = new System.Data.OleDb.OleDbCommand(s1,conn);
								comm.Parameters.AddWithValue("?", sr2);
								comm.Parameters.AddWithValue("?", sr5);
								comm.Parameters.AddWithValue("?", sr3);
								// Unlike phase one, a failure here is not caught, so it leaves the
								// method.
								comm.ExecuteNonQuery();
								inb++;
							}
						}
					}
				}											
			}
			conn.Close();
			if (inb!=0)
			{
				if(log==true)
					Moje_funkcje.zap_linia(log_pth, log_plk, "pobrano nowych rekordów: "+
						(inb).ToString(),0);		
			}								
			pbk.Value = 0;
			p_tk1.Text = System.DateTime.Now.ToString();
			// With a positive rtk, p_tk2 shows the current time plus rtk minutes, next to the
			// finish time in p_tk1.
			if (System.Convert.ToInt32(rtk)>0)
			{
				p_tk2.Text = System.DateTime.Now.AddMinutes(System.Convert.ToInt32(rtk)).ToString();
			}
			if(log==true)
				Moje_funkcje.zap_linia(log_pth, log_plk, "KST-MGZ - STOP",0);
			p_ak.Text = "zakończono...";
			lab_fun.Visible = false;
			this.Refresh();		
		}// transfer_KST_M


		/// <summary>
		/// Only logs the start, hides pg0 and reports a missing FTR.DBC; no records are
		/// transferred.
		/// </summary>
		void transfer_KST_F()
		{	// transfer raportu kosztów na serwer LIVE...
			//	<2012-12-18 Pn 09:17:12> 0
			if(log==true)
				Moje_funkcje.zap_linia(log_pth, log_plk, "KST-FTR - START",0);
			pg0.Visible = false;
			// definicja plików mdb...
			string mdb = "";
			if (System.IO.Directory.Exists(pth_ftr))
			{			
				mdb = pth_ftr+"\\FTR.DBC";
				if (!System.IO.File.Exists(mdb))
				{
					p_as.Text = "w podanej lokalizacji nie znaleziono systemu WIN_FTR...";
					if(log==true)
						Moje_funkcje.zap_linia(log_pth, log_plk, "nie znaleziono systemu WIN_FTR",0);
				}
			}
		} // transfer_KST_F

		private void bt_spec_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Turns the form yellow for two seconds and then back to light grey. Refresh is needed so
		/// the colour paints before Sleep blocks the UI thread, which leaves the form unresponsive
		/// during the pause.
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			this.BackColor = System.Drawing.Color.FromArgb(255, 255, 0);
			this.Refresh();
			bt_end.Focus();
			System.Threading.Thread.Sleep(2000);
			this.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
			this.Refresh();
		}

		/// <summary>
		/// Disposes the designer component container only when called from Dispose, not from the
		/// finalizer, and then lets the base Form release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

	} // F_main
} // CV_MONITOR
