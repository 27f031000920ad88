-- WIN_MGZ\mag_01\MGZ_01.DBC: magazyn, rejestr (RW = wydanie na pojazd: dokument_k = znak + VIN)
CREATE TABLE magazyn (indeks INT, stan NUMERIC(12,3), stan_dp NUMERIC(12,3));
INSERT INTO magazyn VALUES (1, 5, 3), (2, 10, 10), (3, 0, 5), (4, 2, 4);

CREATE TABLE rejestr (rodzaj CHAR(2), dokument CHAR(20), data DATE, dokument_k CHAR(40), z_dnia DATE, num_ewid INT,
 time_rej DATETIME, wart_z NUMERIC(12,2), kontrahent INT);
INSERT INTO rejestr VALUES
 ('RW', 'RW/0001', date('now', '-20 days'), 'RTMBJG7NE5L0123451', date('now', '-20 days'), 1, datetime('now', '-20 days'), 350.50, 100),
 ('RW', 'RW/0002', date('now', '-12 days'), 'RTMBEG6NJ1LZ045672', date('now', '-12 days'), 2, datetime('now', '-12 days'), 120, 900),
 ('PZ', 'PZ/0001', date('now', '-30 days'), 'DOSTAWA', date('now', '-30 days'), 3, datetime('now', '-30 days'), 5000, 100);
