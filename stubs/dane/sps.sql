-- WIN_SPS\SPS.DBC: pojazdy, rejestr dokumentów, dok_cent, rej_kost, ewidencja jazd
CREATE TABLE pojazdy (pozycja INT, nr_podw CHAR(20), nr_komis INT, marka CHAR(30), model CHAR(40), wersja CHAR(40), status CHAR(3),
 data_zak DATE, data_spr DATE, klasa CHAR(3), inf_dod CHAR(250));
INSERT INTO pojazdy VALUES
 (1, 'TMBJG7NE5L0123451', 2026001, 'Skoda', 'Octavia', '1.5 TSI Style', 'MAG', date('now', '-60 days'), NULL, 'C', 'kolor szary'),
 (2, 'TMBEG6NJ1LZ045672', 2026002, 'Skoda', 'Fabia', '1.0 MPI Ambition', 'SPR', date('now', '-50 days'), date('now', '-15 days'), 'B', ''),
 (3, 'WVWZZZCDZMW012343', 2026003, 'Volkswagen', 'Golf', '2.0 TDI Life', 'MAG', date('now', '-40 days'), NULL, 'C', ''),
 (4, 'TMBJJ7NE8L01234', 2026004, 'Skoda', 'Kodiaq', '2.0 TDI', 'MAG', date('now', '-30 days'), NULL, 'D', 'VIN za krótki'),
 (5, 'TMBAG7NE0K0099995', 2023005, 'Skoda', 'Superb', '2.0 TSI', 'SPR', date('now', '-1200 days'), date('now', '-1100 days'), 'D', '');

CREATE TABLE rejestr (rodzaj CHAR(2), data DATE, dokument_k CHAR(40), z_dnia DATE, wart_r NUMERIC(12,2), time_rej DATETIME,
 transakcja CHAR(15), typ_zak CHAR(6), typ_spr CHAR(6), pozycja INT);
INSERT INTO rejestr VALUES
 ('PZ', date('now', '-60 days'), 'PZ/001/26', date('now', '-60 days'), 85000, datetime('now', '-60 days'), 'S00000000000001', 'ZAK', '', 1),
 ('PZ', date('now', '-50 days'), 'PZ/002/26', date('now', '-50 days'), 52000, datetime('now', '-50 days'), 'S00000000000002', 'ZAK', '', 2),
 ('FV', date('now', '-15 days'), 'FV/015/26', date('now', '-15 days'), 61000, datetime('now', '-15 days'), 'S00000000000003', '', 'DET', 2),
 ('PZ', date('now', '-40 days'), 'PZ/003/26', date('now', '-40 days'), 99000, datetime('now', '-40 days'), 'S00000000000004', 'ZAK', '', 3),
 ('PZ', date('now', '-30 days'), 'PZ/004/26', date('now', '-30 days'), 150000, datetime('now', '-30 days'), 'S00000000000005', 'ZAK', '', 4),
 ('KP', date('now', '-14 days'), 'KP/001/26', date('now', '-14 days'), 1000, datetime('now', '-14 days'), 'S00000000000006', '', '', 2);

CREATE TABLE dok_cent (pozycja INT, dok_id INT, data DATE, vin CHAR(20), rodzaj CHAR(2), dokument CHAR(40), transakcja CHAR(15),
 wartosc NUMERIC(12,2), oddzial NUMERIC(1), typ_zak CHAR(6), typ_spr CHAR(6));
INSERT INTO dok_cent VALUES (1, 0, date('now', '-100 days'), 'TMBJG7NE5L0123451', 'ZC', 'ZC/009/25', 'L00000000000001', 1200, 1, '', '');

CREATE TABLE rej_kost (pozycja INT, data DATE, dokument CHAR(40), opis_1 CHAR(100), opis_2 CHAR(100), kwota NUMERIC(12,2),
 transakcja CHAR(15), oddzial NUMERIC(1), kategoria CHAR(10), indeks INT, rodzaj CHAR(2), num_koszt INT, blokada CHAR(1), id INT);
INSERT INTO rej_kost VALUES (1, date('now', '-90 days'), 'KOSZT/RECZNY', 'Koszt wpisany ręcznie', '', 100, 'L00000000000002', 1, '', 0, '', 0, '', 0);

CREATE TABLE ewidencja (time_rej DATETIME, user_rej CHAR(4), prac_rej INT, pozycja INT, nr_rej CHAR(20), vin CHAR(20), data DATE, data_po DATE,
 cel_wyj CHAR(200), trasa_od CHAR(200), trasa_do CHAR(250), licznik INT, ilosc_km INT, licznik_po INT, paliwo INT, paliwo_po INT,
 typ_kier CHAR(1), kod_kier INT, kier_opis CHAR(200), time_upd DATETIME, user_upd CHAR(4), prac_upd INT, uwagi CHAR(200));
INSERT INTO ewidencja VALUES
 (datetime('now', '-9 days'), 'ADM', 1, 1, 'WX 1234A', 'TMBJG7NE5L0123451', date('now', '-9 days'), date('now', '-9 days'), 'jazda próbna', 'salon', 'Piaseczno', 120, 25, 145, 50, 45, 'K', 7, 'Jan Nowak', datetime('now', '-9 days'), 'ADM', 1, ''),
 (datetime('now', '-6 days'), 'ADM', 1, 2, 'WX 5678B', 'TMBEG6NJ1LZ045672', date('now', '-6 days'), date('now', '-5 days'), 'wydanie klientowi', 'salon', 'Radom', 300, 110, 410, 60, 40, 'P', 3, 'Adam Kierowca', datetime('now', '-5 days'), 'ADM', 1, 'dowóz'),
 (datetime('now', '-2 days'), 'ADM', 1, 1, 'WX 1234A', 'TMBJG7NE5L0123451', date('now', '-2 days'), NULL, 'serwis', 'salon', 'serwis', 145, 0, 0, 45, 0, 'P', 3, 'Adam Kierowca', datetime('now', '-2 days'), 'ADM', 1, '');
