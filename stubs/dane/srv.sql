-- WIN_SRV\SRV.DBC: zlecenia z pozycjami, historia z innych oddziałów, faktury serwisowe
CREATE TABLE zlecenia (zlecenie INT, pozycja INT, data DATE, status CHAR(1), typ_zlec CHAR(1), nr_nadwoz CHAR(20), licznik INT,
 uwagi CHAR(200), stan_opis CHAR(200), uste CHAR(200));
INSERT INTO zlecenia VALUES
 (1001, 1, date('now', '-30 days'), 'Z', 'S', 'TMBJG7NE5L0123451', 15000, 'Przegląd okresowy', 'bez uwag', 'brak'),
 (1002, 2, date('now', '-20 days'), 'Z', 'G', 'TMBEG6NJ1LZ045672', 32000, 'Gwarancja', 'rysa na zderzaku', 'piszczą hamulce'),
 (1003, 4, date('now', '-10 days'), 'Z', 'S', 'TMBJJ7NE8L01234', 500, 'VIN za krótki', '', ''),
 (1004, 3, date('now', '-5 days'), 'N', 'S', 'WVWZZZCDZMW012343', 100, 'zlecenie nowe', '', ''),
 (900, 1, date('now', '-1000 days'), 'Z', 'S', 'TMBJG7NE5L0123451', 1000, 'stare zlecenie', '', '');

CREATE TABLE operacje (kod CHAR(10), opis_1 CHAR(60), opis_2 CHAR(60));
INSERT INTO operacje VALUES ('OP01', 'Wymiana oleju', 'silnik'), ('OP02', 'Wymiana klocków', 'oś przednia');

CREATE TABLE zlec_op (zlecenie INT, pozycja INT, kod CHAR(10), jednostki NUMERIC(8,2), wskaznik NUMERIC(8,2), jedn_miary CHAR(6));
INSERT INTO zlec_op VALUES (1001, 1, 'OP01', 1, 1, 'h'), (1002, 2, 'OP02', 2.5, 1, 'h');

CREATE TABLE zlec_dod (zlecenie INT, pozycja INT, opis_1 CHAR(60), opis_2 CHAR(60), jednostki NUMERIC(8,2), wskaznik NUMERIC(8,2), jedn_miary CHAR(6));
INSERT INTO zlec_dod VALUES (1001, 1, 'Utylizacja oleju', '', 1, 1, 'szt');

CREATE TABLE rezerw (zlecenie INT, pozycja INT, indeks INT, nazwa CHAR(50), kod_prod CHAR(20), ilosc NUMERIC(12,3));
INSERT INTO rezerw VALUES (1001, 1, 1, 'Filtr oleju', 'FO-1001', 1), (1001, 1, 3, 'Olej silnikowy 5W30', 'OL-5W30', 4.5);

CREATE TABLE hist_zl (hstz_id INT, vin CHAR(20), time_rej DATE, zlecenie INT, oddzial CHAR(1), typ_zlec CHAR(1), licznik INT,
 uwagi CHAR(200), stan CHAR(200), usterki CHAR(200));
CREATE TABLE hist_zp (hstz_id INT, hstp_id INT, opis CHAR(120));

CREATE TABLE main (pozycja INT, nr_nadwoz CHAR(20), nr_komis INT);
INSERT INTO main VALUES (1, 'TMBJG7NE5L0123451', 2026001), (2, 'TMBEG6NJ1LZ045672', 2026002), (3, 'WVWZZZCDZMW012343', 2026003);

CREATE TABLE faktury (faktura INT, rok INT, opis CHAR(20), typ_zlec CHAR(1), zlecenie INT, kod_sp INT, data DATE, num_ewid INT,
 wart_r_24 NUMERIC(12,2), wart_r_23 NUMERIC(12,2), wart_r_22 NUMERIC(12,2), wart_r_9 NUMERIC(12,2), wart_r_8 NUMERIC(12,2),
 wart_r_7 NUMERIC(12,2), wart_r_0 NUMERIC(12,2), wart_r_zw NUMERIC(12,2), wart_r_np NUMERIC(12,2), wart_r_obc NUMERIC(12,2),
 wart_m_24 NUMERIC(12,2), wart_m_23 NUMERIC(12,2), wart_m_22 NUMERIC(12,2), wart_m_9 NUMERIC(12,2), wart_m_8 NUMERIC(12,2),
 wart_m_7 NUMERIC(12,2), wart_m_0 NUMERIC(12,2), wart_m_zw NUMERIC(12,2), wart_m_np NUMERIC(12,2), pozycja INT, rodzaj CHAR(1));
INSERT INTO faktury VALUES
 (501, 26, 'FS', 'S', 1001, 100, date('now', '-29 days'), 11, 0, 300, 0, 0, 0, 0, 0, 0, 0, 50, 0, 120, 0, 0, 0, 0, 0, 0, 0, 1, 'D'),
 (502, 26, 'FS', 'G', 1002, 900, date('now', '-19 days'), 12, 0, 200, 0, 0, 0, 0, 0, 0, 0, 0, 0, 80, 0, 0, 0, 0, 0, 0, 0, 2, 'D'),
 (503, 26, 'FS', 'S', 1005, 200, date('now', '-4 days'), 13, 0, 150, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 3, 'D');
