-- WIN_MGZ\mag_02\MGZ_02.DBC: magazyn, rejestr
CREATE TABLE magazyn (indeks INT, stan NUMERIC(12,3), stan_dp NUMERIC(12,3));
INSERT INTO magazyn VALUES (1, 4, 4), (2, 1, 0);

CREATE TABLE rejestr (rodzaj CHAR(2), dokument CHAR(20), data DATE, dokument_k CHAR(40), z_dnia DATE, num_ewid INT,
 time_rej DATETIME, wart_z NUMERIC(12,2), kontrahent INT);
INSERT INTO rejestr VALUES
 ('RW', 'RW/0001', date('now', '-8 days'), 'RWVWZZZCDZMW012343', date('now', '-8 days'), 1, datetime('now', '-8 days'), 80, 200);
