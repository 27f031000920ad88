/*
 * Holds the fixed schema for eight tables and the DDL that adds one secondary index to each, for
 * either a MySQL or a SQL Server database. tablice lists the table names; pola_of turns a name and
 * a server type into rows of column name, SQL type and constraint text; test_ind opens a
 * connection from a connection string and creates any of the eight indexes not yet present. The
 * same eight names appear in all three members. tp_s picks the dialect by an exact, case-sensitive
 * match on "MYSQL", and any other value selects SQL Server. No state is kept between calls.
 */
using System;
using MySql.Data.MySqlClient;

namespace CV_MONITOR
{
    /// <summary>
    /// Static helpers only; nothing is cached, so each call rebuilds its arrays and, for test_ind,
    /// opens its own connection.
    /// </summary>
    class test_bazy
    {
        /// <summary>
        /// Returns the eight table names that pola_of and test_ind also cover. The initializer sits
        /// inside the method body, so each call returns a fresh array and a caller that changes it
        /// cannot affect later calls.
        /// </summary>
        static public string[] tablice()
        {
            // Each of these names has a case in pola_of and a row in test_ind's index table. A
            // name added here without a matching case in pola_of would reach its default branch,
            // which returns an empty array and shows a message box.
            string[] tabl = { "SSZ_STANY", "SSZ_HSTZ", "SSZ_HSTP", "SSZ_AUTA", "SSZ_EWID", "SSZ_KOSZT", "SSZ_DOKS", "SSZ_ODBIORCY" };
            return tabl;

        }
        /// <summary>
        /// Connects with cs, then for each of the eight tables checks whether its index exists by
        /// name and issues CREATE INDEX only when the count is zero. Because existing indexes are
        /// skipped, repeated calls on the same database do nothing further. The tables must already
        /// exist; a failing query throws out of the method, and rows after the failing one are not
        /// processed.
        /// </summary>
        static public void test_ind(string cs, string tp_s)
        {
            // Each row is table name, index name, and the column list pasted between the
            // parentheses of CREATE INDEX. Every index name is its table name with "1" appended;
            // the existence checks below look only at that name, so renaming an index here makes
            // the next call create a second index on the same columns.
            string[,] indeksy = { { "SSZ_STANY", "SSZ_STANY1", "kod_prod ASC" }, 
                { "SSZ_HSTZ", "SSZ_HSTZ1", "vin ASC, time_rej ASC" },
                {"SSZ_HSTP", "SSZ_HSTP1", "hstz_id ASC"},
                {"SSZ_AUTA", "SSZ_AUTA1", "vin ASC"}, 
                { "SSZ_EWID", "SSZ_EWID1", "vin ASC" }, 
                { "SSZ_KOSZT", "SSZ_KOSZT1", "transakcja ASC" }, 
                { "SSZ_DOKS", "SSZ_DOKS1", "vin ASC" }, 
                { "SSZ_ODBIORCY", "SSZ_ODBIORCY1", "nip_0 ASC" } };
            
            // Reused for the existence check and then the CREATE statement of each row; each
            // assignment overwrites the previous text.
            string zapytanie = "";
            // Holds the COUNT(*) result; zero means the index name was not found, so creation
            // follows.
            int ret = 0;
            //mySql -----------------------------------------------
            if (tp_s == "MYSQL")
            {
                // One connection serves all eight checks and creates in turn, and is closed after
                // the loop.
                MySqlConnection cxn = new MySqlConnection(cs);
                cxn.Open();
                // Length on a two-dimensional array counts every element, so 8 rows times 3
                // columns gives 24, and dividing by 3 yields the 8 rows; the loop would break if a
                // row gained a fourth column. indeksy.GetLength(0) gives the same row count.
                for (int i = 0; i < indeksy.Length / 3; i++)
                {
                        // DATABASE() limits the lookup to the schema the connection is currently
                        // using, so an index of that name in another schema on the same server
                        // does not count. INFORMATION_SCHEMA.STATISTICS has one row per indexed
                        // column, so a two-column index such as SSZ_HSTZ1 counts 2, which still
                        // counts as present.
                        zapytanie = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.STATISTICS WHERE table_schema=DATABASE() AND index_name='" + indeksy[i, 1] + "'";
                        MySqlCommand cmd = new MySqlCommand(zapytanie, cxn);
                        // MySQL returns COUNT(*) as a 64-bit integer; Convert.ToInt32 accepts that
                        // boxed value as well as SQL Server's 32-bit one, which is why the two
                        // branches can read the result the same way.
                        ret = Convert.ToInt32(cmd.ExecuteScalar());
                        if (ret == 0)
                        {
                            // For i = 1 this builds "CREATE INDEX SSZ_HSTZ1 ON SSZ_HSTZ (vin ASC,
                            // time_rej ASC)"; the same statement text works in both dialects, so
                            // it is repeated unchanged in the SQL Server branch.
                            zapytanie = "CREATE INDEX " + indeksy[i, 1] + " ON " + indeksy[i, 0] + " (" + indeksy[i, 2] + ")";
                            cmd = new MySqlCommand(zapytanie, cxn);
                            ret = cmd.ExecuteNonQuery();
                        }
                }
                // Reached only when every row has been checked without an exception.
                cxn.Close();
            }
            //MSsql --------------------------------------------
            else
            {
                // Any tp_s other than exactly "MYSQL" lands here, including lower-case "mysql" or
                // an empty string, and cs is then used as a SQL Server connection string.
                System.Data.SqlClient.SqlConnection sqlcxn = new System.Data.SqlClient.SqlConnection(cs);
                sqlcxn.Open();
                // Same row count as the MySQL loop: 24 elements divided by 3 gives 8 iterations.
                for (int i = 0; i < indeksy.Length / 3; i++)
                {
                        // sys.indexes covers the current database and is matched by name only,
                        // without a table filter, so an index called SSZ_STANY1 on any table there
                        // makes this row be skipped.
                        zapytanie = "SELECT COUNT(*) FROM sys.indexes WHERE name='" + indeksy[i, 1] + "'";
                        System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand(zapytanie, sqlcxn);
                        ret = Convert.ToInt32(sqlcmd.ExecuteScalar());
                        // Zero means no index of that name was found, so the CREATE statement
                        // follows.
                        if (ret == 0)
                        {
                            // Identical statement text to the MySQL branch; for i = 7 it reads
                            // "CREATE INDEX SSZ_ODBIORCY1 ON SSZ_ODBIORCY (nip_0 ASC)".
                            zapytanie = "CREATE INDEX " + indeksy[i, 1] + " ON " + indeksy[i, 0] + " (" + indeksy[i, 2] + ")";
                            sqlcmd = new System.Data.SqlClient.SqlCommand(zapytanie, sqlcxn);
                            ret = sqlcmd.ExecuteNonQuery();
                        }
                }
                // Closed after the last row, as in the MySQL branch.
                sqlcxn.Close();
            }


        }
        /// <summary>
        /// Returns a two-dimensional array with one row per column of table tabln, each row being
        /// column name, SQL type and constraint text in that order; the constraint text may be
        /// empty. For the eight known names the MySQL and SQL Server variants have the same columns
        /// in the same order and differ only in the auto-increment syntax and, for some tables,
        /// float versus decimal types.
        /// </summary>
        static public string[,] pola_of(string tabln, string tp_s)
        {
            // Every switch branch, including default, assigns this before the break, which the
            // compiler needs before the return.
            string[,] tabl;

            // Case labels compare the exact string, so a name in different letter case falls to
            // default.
            switch (tabln)
            {
                // The only table whose key is a natural varchar code rather than a generated
                // integer, so nothing in its rows needs auto-increment syntax.
                case "SSZ_STANY":
                    // The MySQL variant uses float(12,2) for the quantity and price columns where
                    // the SQL Server variant uses decimal(12,2); a value written through one
                    // server type may therefore not round-trip digit for digit on the other.
                    if (tp_s == "MYSQL")
                    {
                        // SSZ_STANY - MYSQL ----------------------------------
                        tabl = new string[,] { { "kod_prod", "varchar(20)", "NOT NULL PRIMARY KEY" },
                            { "nazwa", "varchar(50)", "" },
                            { "jedn_miary", "varchar(6)", "" },
                            { "indeks", "int", "NOT NULL DEFAULT 0" },                        
                            { "vat", "int", "NOT NULL DEFAULT 0" },
                            { "stan_0", "float(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_0", "varchar(1)", "" },
                            { "stan_1", "float(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_1", "varchar(1)", "" },
                            { "stan_2", "float(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_2", "varchar(1)", "" },
                            { "stan_3", "float(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_3", "varchar(1)", "" },
                            { "stan_4", "float(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_4", "varchar(1)", "" },
                            { "cena", "float(12,2)", "NOT NULL DEFAULT 0" },
                            { "cena_dew", "float(12,2)", "NOT NULL DEFAULT 0" },
                            { "waluta", "varchar(3)", "" } };
                    }
                        // SSZ_STANY - MSSQL ----------------------------------
                    else
                    {
                        // Same 18 columns and order as the MySQL rows above; only the numeric
                        // columns switch from float(12,2) to decimal(12,2).
                        tabl = new string[,] { { "kod_prod", "varchar(20)", "NOT NULL PRIMARY KEY" },
                            { "nazwa", "varchar(50)", "" },
                            { "jedn_miary", "varchar(6)", "" },
                            { "indeks", "int", "NOT NULL DEFAULT 0" },                        
                            { "vat", "int", "NOT NULL DEFAULT 0" },
                            { "stan_0", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_0", "varchar(1)", "" },
                            { "stan_1", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_1", "varchar(1)", "" },
                            { "stan_2", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_2", "varchar(1)", "" },
                            { "stan_3", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_3", "varchar(1)", "" },
                            { "stan_4", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "stat_4", "varchar(1)", "" },
                            { "cena", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "cena_dew", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "waluta", "varchar(3)", "" } };
                    }
                    // Each case ends in break after assigning tabl; no case falls through to the
                    // next table.
                    break;
                // Its vin and time_rej columns are the two columns of the SSZ_HSTZ1 index created
                // in test_ind.
                case "SSZ_HSTZ":
                    // SSZ_HSTZ - MYSQL -------------------------------------
                    if (tp_s == "MYSQL")
                    {
                        // AUTO_INCREMENT is MySQL syntax; the SQL Server rows use IDENTITY (1,1)
                        // for the same hstz_id key, and the other 9 columns are the same in both.
                        tabl = new string[,]{ { "hstz_id", "int", "NOT NULL AUTO_INCREMENT PRIMARY KEY" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "time_rej", "datetime", "" },
                            { "zlecenie", "int", "NOT NULL DEFAULT 0" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "typ_zlec", "varchar(1)", "DEFAULT ''" },
                            { "licznik", "int", "NOT NULL DEFAULT 0" },
                            { "uwagi", "varchar(200)", "DEFAULT ''" },
                            { "stan", "varchar(200)", "DEFAULT ''" },
                            { "usterki", "varchar(200)", "DEFAULT ''" } };
                    }
                        // SSZ_HSTZ - MSSQL -------------------------------------
                    else
                    {
                        // IDENTITY (1,1) starts the key at 1 and steps by 1, filling the role
                        // AUTO_INCREMENT has in the MySQL rows.
                        tabl = new string[,]{ { "hstz_id", "int", "NOT NULL IDENTITY (1,1) PRIMARY KEY" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "time_rej", "datetime", "" },
                            { "zlecenie", "int", "NOT NULL DEFAULT 0" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "typ_zlec", "varchar(1)", "DEFAULT ''" },
                            { "licznik", "int", "NOT NULL DEFAULT 0" },
                            { "uwagi", "varchar(200)", "DEFAULT ''" },
                            { "stan", "varchar(200)", "DEFAULT ''" },
                            { "usterki", "varchar(200)", "DEFAULT ''" } };
                    }
                    break;
                // Three columns; its hstz_id has the same name and int type as the identity key of
                // SSZ_HSTZ and is the column indexed by SSZ_HSTP1.
                case "SSZ_HSTP":
                    // SSZ_HSTP - MYSQL --------------------------------------
                    if (tp_s == "MYSQL")
                    {
                        // hstp_id is the generated key, while hstz_id is a plain int defaulting to
                        // 0 with no constraint that ties it to SSZ_HSTZ.
                        tabl = new string[,]{ { "hstp_id", "int", "NOT NULL AUTO_INCREMENT PRIMARY KEY" },
                            { "hstz_id", "int", "NOT NULL DEFAULT 0" },
                            { "opis", "varchar(120)", "DEFAULT ''" } };
                    }
                        // SSZ_HSTP - MSSQL --------------------------------------
                    else
                    {
                        tabl = new string[,]{ { "hstp_id", "int", "NOT NULL IDENTITY (1,1) PRIMARY KEY" },
                            { "hstz_id", "int", "NOT NULL DEFAULT 0" },
                            { "opis", "varchar(120)", "DEFAULT ''" } };
                    }
                    break;
                // Both variants already use decimal(12,2) for kwota, so only the key syntax
                // differs between the two branches; transakcja is the column indexed by
                // SSZ_KOSZT1.
                case "SSZ_KOSZT":
                    // SSZ_KOSZT - MYSQL ------------------------------
                    if (tp_s == "MYSQL")
                    {
                        // nr_komis is bigint with a 0 default, while data has empty constraint
                        // text, so it has no default and allows nulls.
                        tabl = new string[,]{ { "id", "int", "NOT NULL AUTO_INCREMENT PRIMARY KEY" },
                            { "data", "datetime", "" },
                            { "dokument", "varchar(40)", "DEFAULT ''" },
                            { "opis_1", "varchar(100)", "DEFAULT ''" },
                            { "opis_2", "varchar(100)", "DEFAULT ''" },
                            { "transakcja", "varchar(15)", "DEFAULT ''" },
                            { "kwota", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "kod_sp", "int", "NOT NULL DEFAULT 0" },
                            { "nr_nadwoz", "varchar(20)", "DEFAULT ''" },
                            { "nr_komis", "bigint", "NOT NULL DEFAULT 0" } };
                    }
                        // SSZ_KOSZT - MSSQL ------------------------------
                    else
                    {
                        tabl = new string[,]{ { "id", "int", "NOT NULL IDENTITY (1,1) PRIMARY KEY" },
                            { "data", "datetime", "" },
                            { "dokument", "varchar(40)", "DEFAULT ''" },
                            { "opis_1", "varchar(100)", "DEFAULT ''" },
                            { "opis_2", "varchar(100)", "DEFAULT ''" },
                            { "transakcja", "varchar(15)", "DEFAULT ''" },
                            { "kwota", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "kod_sp", "int", "NOT NULL DEFAULT 0" },
                            { "nr_nadwoz", "varchar(20)", "DEFAULT ''" },
                            { "nr_komis", "bigint", "NOT NULL DEFAULT 0" } };
                    }
                    break;
                // 29 columns; the numbered opis and stat_u/stat_h groups run 0 to 4, like the
                // stan/stat pairs in SSZ_STANY and the per-number groups in SSZ_ODBIORCY. vin is
                // the column indexed by SSZ_AUTA1.
                case "SSZ_AUTA":
                    // SSZ_AUTA - MYSQL ------------------------------
                    if (tp_s == "MYSQL")
                    {
                        // nr_kom is float(12,0) here but decimal(12,0) in the SQL Server rows; the
                        // other columns match apart from the key syntax.
                        tabl = new string[,]{ { "auta_id", "int", "NOT NULL AUTO_INCREMENT PRIMARY KEY" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "marka", "varchar(30)", "DEFAULT ''" },
                            { "model", "varchar(40)", "DEFAULT ''" },
                            { "wersja", "varchar(40)", "DEFAULT ''" },
                            { "status", "varchar(3)", "DEFAULT ''" },
                            { "data_zak", "datetime", "" },
                            { "odz_zak", "varchar(1)", "DEFAULT ''" },
                            { "data_spr", "datetime", "" },
                            { "odz_spr", "varchar(1)", "DEFAULT ''" },
                            { "klasa", "varchar(3)", "DEFAULT ''" },
                            { "nr_kom", "float(12,0)", "NOT NULL DEFAULT 0" },
                            { "inf_dod", "varchar(250)", "DEFAULT ''" },
                            { "opis_0", "varchar(250)", "DEFAULT ''" },
                            { "opis_1", "varchar(250)", "DEFAULT ''" },
                            { "opis_2", "varchar(250)", "DEFAULT ''" },
                            { "opis_3", "varchar(250)", "DEFAULT ''" },
                            { "opis_4", "varchar(250)", "DEFAULT ''" },
                            { "stat_u0", "varchar(1)", "DEFAULT ''" },
                            { "stat_u1", "varchar(1)", "DEFAULT ''" },
                            { "stat_u2", "varchar(1)", "DEFAULT ''" },
                            { "stat_u3", "varchar(1)", "DEFAULT ''" },
                            { "stat_u4", "varchar(1)", "DEFAULT ''" },
                            { "stat_h0", "varchar(1)", "DEFAULT ''" },
                            { "stat_h1", "varchar(1)", "DEFAULT ''" },
                            { "stat_h2", "varchar(1)", "DEFAULT ''" },
                            { "stat_h3", "varchar(1)", "DEFAULT ''" },
                            { "stat_h4", "varchar(1)", "DEFAULT ''" } };
                    }
                        // SSZ_AUTA - MSSQL ------------------------------
                    else
                    {
                        // Same 29 columns as the MySQL rows, with IDENTITY (1,1) and decimal(12,0)
                        // for nr_kom.
                        tabl = new string[,]{ { "auta_id", "int", "NOT NULL IDENTITY (1,1) PRIMARY KEY" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "marka", "varchar(30)", "DEFAULT ''" },
                            { "model", "varchar(40)", "DEFAULT ''" },
                            { "wersja", "varchar(40)", "DEFAULT ''" },
                            { "status", "varchar(3)", "DEFAULT ''" },
                            { "data_zak", "datetime", "" },
                            { "odz_zak", "varchar(1)", "DEFAULT ''" },
                            { "data_spr", "datetime", "" },
                            { "odz_spr", "varchar(1)", "DEFAULT ''" },
                            { "klasa", "varchar(3)", "DEFAULT ''" },
                            { "nr_kom", "decimal(12,0)", "NOT NULL DEFAULT 0" },
                            { "inf_dod", "varchar(250)", "DEFAULT ''" },
                            { "opis_0", "varchar(250)", "DEFAULT ''" },
                            { "opis_1", "varchar(250)", "DEFAULT ''" },
                            { "opis_2", "varchar(250)", "DEFAULT ''" },
                            { "opis_3", "varchar(250)", "DEFAULT ''" },
                            { "opis_4", "varchar(250)", "DEFAULT ''" },
                            { "stat_u0", "varchar(1)", "DEFAULT ''" },
                            { "stat_u1", "varchar(1)", "DEFAULT ''" },
                            { "stat_u2", "varchar(1)", "DEFAULT ''" },
                            { "stat_u3", "varchar(1)", "DEFAULT ''" },
                            { "stat_u4", "varchar(1)", "DEFAULT ''" },
                            { "stat_h0", "varchar(1)", "DEFAULT ''" },
                            { "stat_h1", "varchar(1)", "DEFAULT ''" },
                            { "stat_h2", "varchar(1)", "DEFAULT ''" },
                            { "stat_h3", "varchar(1)", "DEFAULT ''" },
                            { "stat_h4", "varchar(1)", "DEFAULT ''" } };
                    }
                    break;
                // Unlike most tables here, its int columns carry DEFAULT 0 without NOT NULL, so
                // they accept nulls; its datetime columns have no default at all.
                case "SSZ_EWID":
                    // SSZ_EWID - MYSQL ------------------------------
                    if (tp_s == "MYSQL")
                    {
                        // 25 columns in both variants; vin is the column indexed by SSZ_EWID1.
                        tabl = new string[,]{ { "ewid_id", "int", "NOT NULL AUTO_INCREMENT PRIMARY KEY" },
                            { "time_rej", "datetime", "" },
                            { "user_rej", "varchar(4)", "DEFAULT ''" },
                            { "prac_rej", "int", "DEFAULT 0" },
                            { "pozycja", "int", "DEFAULT 0" },
                            { "nr_rej", "varchar(20)", "DEFAULT ''" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "data", "datetime", "" },
                            { "data_po", "datetime", "" },
                            { "cel_wyj", "varchar(200)", "DEFAULT ''" },
                            { "trasa_od", "varchar(200)", "DEFAULT ''" },
                            { "trasa_do", "varchar(250)", "DEFAULT ''" },
                            { "licznik", "int", "DEFAULT 0" },
                            { "ilosc_km", "int", "DEFAULT 0" },
                            { "licznik_po", "int", "DEFAULT 0" },
                            { "paliwo", "int", "DEFAULT 0" },
                            { "paliwo_po", "int", "DEFAULT 0" },
                            { "typ_kier", "varchar(1)", "DEFAULT ''" },
                            { "kod_kier", "int", "DEFAULT 0" },
                            { "kier_opis", "varchar(200)", "DEFAULT ''" },
                            { "time_upd", "datetime", "" },
                            { "user_upd", "varchar(4)", "DEFAULT ''" },
                            { "prac_upd", "int", "DEFAULT 0" },
                            { "uwagi", "varchar(200)", "DEFAULT ''" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" } };
                    }
                        // SSZ_EWID - MSSQL ------------------------------
                    else
                    {
                        tabl = new string[,]{ { "ewid_id", "int", "NOT NULL IDENTITY (1,1) PRIMARY KEY" },
                            { "time_rej", "datetime", "" },
                            { "user_rej", "varchar(4)", "DEFAULT ''" },
                            { "prac_rej", "int", "DEFAULT 0" },
                            { "pozycja", "int", "DEFAULT 0" },
                            { "nr_rej", "varchar(20)", "DEFAULT ''" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "data", "datetime", "" },
                            { "data_po", "datetime", "" },
                            { "cel_wyj", "varchar(200)", "DEFAULT ''" },
                            { "trasa_od", "varchar(200)", "DEFAULT ''" },
                            { "trasa_do", "varchar(250)", "DEFAULT ''" },
                            { "licznik", "int", "DEFAULT 0" },
                            { "ilosc_km", "int", "DEFAULT 0" },
                            { "licznik_po", "int", "DEFAULT 0" },
                            { "paliwo", "int", "DEFAULT 0" },
                            { "paliwo_po", "int", "DEFAULT 0" },
                            { "typ_kier", "varchar(1)", "DEFAULT ''" },
                            { "kod_kier", "int", "DEFAULT 0" },
                            { "kier_opis", "varchar(200)", "DEFAULT ''" },
                            { "time_upd", "datetime", "" },
                            { "user_upd", "varchar(4)", "DEFAULT ''" },
                            { "prac_upd", "int", "DEFAULT 0" },
                            { "uwagi", "varchar(200)", "DEFAULT ''" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" } };
                    }
                    break;
                // transakcja and nr_komis match the type and size of the same-named columns in
                // SSZ_KOSZT; vin is the column indexed by SSZ_DOKS1.
                case "SSZ_DOKS":
                    // SSZ_DOKS - MYSQL ------------------------------
                    if (tp_s == "MYSQL")
                    {
                        // pozycja and nr_komis are bigint with NOT NULL DEFAULT 0, and wartosc is
                        // already decimal in both variants, so only the key syntax differs.
                        tabl = new string[,]{ { "dok_id", "int", "NOT NULL AUTO_INCREMENT PRIMARY KEY" },
                            { "data", "datetime", "" },
                            { "rodzaj", "varchar(2)", "DEFAULT ''" },
                            { "dokument", "varchar(40)", "DEFAULT ''" },
                            { "transakcja", "varchar(15)", "DEFAULT ''" },
                            { "wartosc", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "typ_zak", "varchar(6)", "DEFAULT ''" },
                            { "typ_spr", "varchar(6)", "DEFAULT ''" },
                            { "pozycja", "bigint", "NOT NULL DEFAULT 0" },
                            { "nr_komis", "bigint", "NOT NULL DEFAULT 0" } };
                    }
                        // SSZ_DOKS - MSSQL ------------------------------
                    else
                    {
                        tabl = new string[,]{ { "dok_id", "int", "NOT NULL IDENTITY (1,1) PRIMARY KEY" },
                            { "data", "datetime", "" },
                            { "rodzaj", "varchar(2)", "DEFAULT ''" },
                            { "dokument", "varchar(40)", "DEFAULT ''" },
                            { "transakcja", "varchar(15)", "DEFAULT ''" },
                            { "wartosc", "decimal(12,2)", "NOT NULL DEFAULT 0" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "vin", "varchar(20)", "DEFAULT ''" },
                            { "typ_zak", "varchar(6)", "DEFAULT ''" },
                            { "typ_spr", "varchar(6)", "DEFAULT ''" },
                            { "pozycja", "bigint", "NOT NULL DEFAULT 0" },
                            { "nr_komis", "bigint", "NOT NULL DEFAULT 0" } };
                    }
                    break;
                // 36 columns: eleven single columns followed by five groups of kod, saldo, zalega,
                // data_upd and blokada numbered 0 to 4. It is the only table whose datetime
                // columns carry a fixed DEFAULT literal instead of an empty constraint.
                case "SSZ_ODBIORCY":
                    // SSZ_ODBIORCY - MYSQL ------------------------------
                    if (tp_s == "MYSQL")
                    {
                        // nip_0, not nip, is the column indexed by SSZ_ODBIORCY1 in test_ind, so
                        // lookups on nip itself get no index from this code.
                        tabl = new string[,]{ { "odb_id", "int", "NOT NULL AUTO_INCREMENT PRIMARY KEY" },
                            { "nazwa", "varchar(20)", "DEFAULT ''" },
                            { "nip", "varchar(15)", "DEFAULT ''" },
                            { "nazwa_1", "varchar(60)", "DEFAULT ''" },
                            { "nazwa_2", "varchar(60)", "DEFAULT ''" },
                            { "nazwa_3", "varchar(60)", "DEFAULT ''" },
                            { "nazwa_4", "varchar(60)", "DEFAULT ''" },
                            { "nip_0", "varchar(15)", "DEFAULT ''" },
                            { "data_rej", "datetime", "DEFAULT '1899-12-31'" },
                            { "data_upd", "datetime", "DEFAULT '1899-12-31'" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "kod_0", "int", "DEFAULT 0" },
                            { "saldo_0", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_0", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_0", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_0", "varchar(1)", "DEFAULT ''" },
                            { "kod_1", "int", "DEFAULT 0" },
                            { "saldo_1", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_1", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_1", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_1", "varchar(1)", "DEFAULT ''" },
                            { "kod_2", "int", "DEFAULT 0" },
                            { "saldo_2", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_2", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_2", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_2", "varchar(1)", "DEFAULT ''" },
                            { "kod_3", "int", "DEFAULT 0" },
                            { "saldo_3", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_3", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_3", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_3", "varchar(1)", "DEFAULT ''" },
                            { "kod_4", "int", "DEFAULT 0" },
                            { "saldo_4", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_4", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_4", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_4", "varchar(1)", "DEFAULT ''" } };
                    }
                        // SSZ_ODBIORCY - MSSQL ------------------------------
                    else
                    {
                        // Same 36 columns, types and defaults as the MySQL rows; only the key uses
                        // IDENTITY (1,1).
                        tabl = new string[,]{ { "odb_id", "int", "NOT NULL IDENTITY (1,1) PRIMARY KEY" },
                            { "nazwa", "varchar(20)", "DEFAULT ''" },
                            { "nip", "varchar(15)", "DEFAULT ''" },
                            { "nazwa_1", "varchar(60)", "DEFAULT ''" },
                            { "nazwa_2", "varchar(60)", "DEFAULT ''" },
                            { "nazwa_3", "varchar(60)", "DEFAULT ''" },
                            { "nazwa_4", "varchar(60)", "DEFAULT ''" },
                            { "nip_0", "varchar(15)", "DEFAULT ''" },
                            { "data_rej", "datetime", "DEFAULT '1899-12-31'" },
                            { "data_upd", "datetime", "DEFAULT '1899-12-31'" },
                            { "oddzial", "varchar(1)", "DEFAULT ''" },
                            { "kod_0", "int", "DEFAULT 0" },
                            { "saldo_0", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_0", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_0", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_0", "varchar(1)", "DEFAULT ''" },
                            { "kod_1", "int", "DEFAULT 0" },
                            { "saldo_1", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_1", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_1", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_1", "varchar(1)", "DEFAULT ''" },
                            { "kod_2", "int", "DEFAULT 0" },
                            { "saldo_2", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_2", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_2", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_2", "varchar(1)", "DEFAULT ''" },
                            { "kod_3", "int", "DEFAULT 0" },
                            { "saldo_3", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_3", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_3", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_3", "varchar(1)", "DEFAULT ''" },
                            { "kod_4", "int", "DEFAULT 0" },
                            { "saldo_4", "decimal(12,2)", "DEFAULT 0" },
                            { "zalega_4", "decimal(12,2)", "DEFAULT 0" },
                            { "data_upd_4", "datetime", "DEFAULT '1899-12-31'" },
                            { "blokada_4", "varchar(1)", "DEFAULT ''" } };
                    }
                    break;
                // Any name outside the eight above lands here, including the right name in
                // different letter case.
                default:
                    // ERROR
                    tabl = new string[,] { };
                    // The message box blocks the calling thread until it is dismissed, and then
                    // the empty array is still returned rather than an exception thrown.
                    System.Windows.Forms.MessageBox.Show("Brak definicji tabeli: " + tabln);
                    break;
            }
            // For an unknown name this is a 0 by 0 array, so callers that loop over GetLength(0)
            // or Length / 3 run no iterations.
            return tabl;

        }
    }
}
