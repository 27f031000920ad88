-- WIN_MGZ\MGZ.DBC: cennik, oddzialy, odbiorcy (dane przykładowe dla zastępstwa VFPOLEDB)
CREATE TABLE cennik (indeks INT, kod_prod CHAR(20), nazwa CHAR(50), jedn_miary CHAR(6), vat INT);
INSERT INTO cennik VALUES
 (1, 'FO-1001', 'Filtr oleju', 'szt', 23),
 (2, 'FP-2002', 'Filtr powietrza', 'szt', 23),
 (3, 'OL-5W30', 'Olej silnikowy 5W30', 'l', 23),
 (4, 'KL-3003', 'Klocki hamulcowe', 'kpl', 23),
 (5, '', 'Pozycja bez kodu', 'szt', 23);

CREATE TABLE oddzialy (indeks INT, kod_prod CHAR(20),
 odz_0_ks NUMERIC(12,2), odz_1_ks NUMERIC(12,2), odz_2_ks NUMERIC(12,2), odz_3_ks NUMERIC(12,2), odz_4_ks NUMERIC(12,2),
 odz_0_dp NUMERIC(12,2), odz_1_dp NUMERIC(12,2), odz_2_dp NUMERIC(12,2), odz_3_dp NUMERIC(12,2), odz_4_dp NUMERIC(12,2));
INSERT INTO oddzialy VALUES (1, 'FO-1001', 9, 9, 9, 9, 9, 0, 0, 0, 0, 0);

CREATE TABLE odbiorcy (kod INT, nazwa CHAR(20), nip CHAR(15), nazwa_1 CHAR(60), nazwa_2 CHAR(60), nazwa_3 CHAR(60), nazwa_4 CHAR(60),
 saldo NUMERIC(12,2), zalega NUMERIC(12,2), blokada CHAR(1));
INSERT INTO odbiorcy VALUES
 (101, 'AUTO-KOWALSKI', '123-456-78-90', 'Auto Kowalski Sp. z o.o.', 'ul. Polna 1', '00-001 Warszawa', '', 1500.50, 200, 'N'),
 (102, 'NOWAK JAN', '', 'Jan Nowak', 'ul. Leśna 2', '30-002 Kraków', '', 0, 0, 'N'),
 (103, 'TRANS-BUD', 'PL5260001234', 'Trans-Bud S.A.', 'ul. Długa 5', '80-003 Gdańsk', '', 12000, 3000, 'T');
