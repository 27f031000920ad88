#!/usr/bin/env bash
# ZASTĘPSTWO (stub): dane przykładowe lokalnych baz VFP oddziału dla zastępstwa VFPOLEDB (stubs/VFPOLEDB).
# W podanym folderze tworzy WIN_MGZ, WIN_SRV, WIN_SPS: każdy plik .DBC to baza SQLite ze skryptu stubs/dane/*.sql,
# oraz folder logu c:\cv_log (../shared/NOTES.md: folder c:/cv_log i dowiązania pod nazwami z "\").
# Użycie: bash stubs/dane.sh FOLDER
set -e
cel=${1:?podaj folder}
dane=$(cd "$(dirname "$0")/dane" && pwd)
mkdir -p "$cel"
cd "$cel"
rm -rf WIN_MGZ WIN_SRV WIN_SPS c: 'c:\cv_log' 'c:\cv_log\cv_log.txt'
mkdir -p WIN_MGZ/mag_01 WIN_MGZ/mag_02 WIN_SRV WIN_SPS c:/cv_log
sqlite3 WIN_MGZ/MGZ.DBC < "$dane/mgz.sql"
: > WIN_MGZ/ODDZIALY.DBF
for n in 01 02; do
    sqlite3 WIN_MGZ/mag_$n/MGZ_$n.DBC < "$dane/mag_$n.sql"
    ln -s mag_$n WIN_MGZ/MAG_$n
done
sqlite3 WIN_SRV/SRV.DBC < "$dane/srv.sql"
sqlite3 WIN_SPS/SPS.DBC < "$dane/sps.sql"
ln -s c:/cv_log 'c:\cv_log'
ln -s c:/cv_log/cv_log.txt 'c:\cv_log\cv_log.txt'
