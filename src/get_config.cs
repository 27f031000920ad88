/*
 * Loads a fixed set of appSettings entries from the application's configuration file into one
 * object of string properties, which the rest of the program reads. Everything happens in the
 * constructor, which copies each key once, so a new instance is needed to see later changes to the
 * file. Values stay as raw strings; any parsing into numbers, times or lists is left to callers.
 * Only Stop_23 has a default, and every other missing key comes back as null.
 */
using System.Configuration;

namespace CV_MONITOR
{
    /// <summary>
    /// An instance is a snapshot taken at construction; setters change only this object and never
    /// write back to the configuration file.
    /// </summary>
    public class get_config
    {
        
        /// <summary>
        /// Each backing field holds the raw text of the appSettings key that matches its property
        /// name, or null if that key is absent.
        /// </summary>
        private string conn_rodzaj;
        public string ConnRodzaj
        {
            get { return conn_rodzaj; }
            set { conn_rodzaj = value; }
        }

        private string conn_string;
        public string ConnString 
        {
            get { return conn_string; }
            set { conn_string = value; }
        }

        private string conn_server;
        public string ConnServer 
        {
            get { return conn_server; }
            set { conn_server = value; }
        }

        private string conn_baza;
        public string ConnBaza
        {
            get { return conn_baza; }
            set { conn_baza = value; }
        }

        private string conn_user;
        public string ConnUser 
        {
            get { return conn_user; }
            set { conn_user = value; }
        }

        /// <summary>
        /// Kept exactly as read from appSettings, with no transformation, alongside the other
        /// connection settings above.
        /// </summary>
        private string conn_pass;
        public string ConnPass 
        {
            get { return conn_pass; }
            set { conn_pass = value; }
        }

        private string odz_num;
        public string OdzNum
        {
            get { return odz_num; }
            set { odz_num = value; }
        }

        private string lista_mag;
        public string ListaMag
        {
            get { return lista_mag; }
            set { lista_mag = value; }
        }

        /// <summary>
        /// This field's name differs from its property; the key actually read is "ListaKST", so
        /// renaming either one does not change which setting is loaded.
        /// </summary>
        private string lista_magk;
        public string ListaKST
        {
            get { return lista_magk; }
            set { lista_magk = value; }
        }
        
        /// <summary>
        /// Field name lista_skt does not match its property SRV_KST; the constructor reads it from
        /// the key "SRV_KST".
        /// </summary>
        private string lista_skt;
        public string SRV_KST
        {
            get { return lista_skt; }
            set { lista_skt = value; }
        }

        /// <summary>
        /// Field name lista_mkt does not match its property MGZ_KST; the constructor reads it from
        /// the key "MGZ_KST".
        /// </summary>
        private string lista_mkt;
        public string MGZ_KST
        {
            get { return lista_mkt; }
            set { lista_mkt = value; }
        }
        
        /// <summary>
        /// The RepTime values are plain strings, so a missing key gives null and callers must
        /// convert and validate them before using them as numbers.
        /// </summary>
        private string rep_time_odb;
        public string RepTimeODB
        {
            get { return rep_time_odb; }
            set { rep_time_odb = value; }
        }

        private string rep_time_mgz;
        public string RepTimeMGZ
        {
            get { return rep_time_mgz; }
            set { rep_time_mgz = value; }
        }

        private string rep_time_srv;
        public string RepTimeSRV
        {
            get { return rep_time_srv; }
            set { rep_time_srv = value; }
        }

        private string rep_time_sps;
        public string RepTimeSPS
        {
            get { return rep_time_sps; }
            set { rep_time_sps = value; }
        }

        private string rep_time_kst;
        public string RepTimeKST
        {
            get { return rep_time_kst; }
            set { rep_time_kst = value; }
        }

        private string ms_count;
        public string MsCount
        {
            get { return ms_count; }
            set { ms_count = value; }
        }

        private string ms_all;
        public string MsAll
        {
            get { return ms_all; }
            set { ms_all = value; }
        }

        private string min_zlec;
        public string MinZlec
        {
            get { return min_zlec; }
            set { min_zlec = value; }
        }

        private string pth_mgz;
        public string PathMGZ
        {
            get { return pth_mgz; }
            set { pth_mgz = value; }
        }

        private string pth_srv;
        public string PathSRV
        {
            get { return pth_srv; }
            set { pth_srv = value; }
        }

        private string pth_sps;
        public string PathSPS
        {
            get { return pth_sps; }
            set { pth_sps = value; }
        }
        
        private string pth_ftr;
        public string PathFTR
        {
            get { return pth_ftr; }
            set { pth_ftr = value; }
        }

        /// <summary>
        /// Unlike every other field, this one is never left null by the constructor, because of the
        /// fallback applied there.
        /// </summary>
        private string stop_23;
        public string Stop_23
        {
            get { return stop_23; }
            set { stop_23 = value; }
        }

        /// <summary>
        /// Reads the keys in a fixed order, and each assignment is independent of the others. Only
        /// the last read is wrapped in try/catch, so an exception from any earlier read leaves the
        /// constructor.
        /// </summary>
        public get_config()
        {
            conn_rodzaj = ConfigurationManager.AppSettings["ConnRodzaj"];
            conn_string = ConfigurationManager.AppSettings["ConnString"];
            conn_server = ConfigurationManager.AppSettings["ConnServer"];
            conn_baza = ConfigurationManager.AppSettings["ConnBaza"];
            conn_user = ConfigurationManager.AppSettings["ConnUser"];
            conn_pass = ConfigurationManager.AppSettings["ConnPass"];

            odz_num = ConfigurationManager.AppSettings["OdzNum"];
            lista_mag = ConfigurationManager.AppSettings["ListaMag"];
            lista_magk = ConfigurationManager.AppSettings["ListaKST"];
            lista_skt = ConfigurationManager.AppSettings["SRV_KST"];
            lista_mkt = ConfigurationManager.AppSettings["MGZ_KST"];
            rep_time_odb = ConfigurationManager.AppSettings["RepTimeODB"];
            rep_time_mgz = ConfigurationManager.AppSettings["RepTimeMGZ"];
            rep_time_srv = ConfigurationManager.AppSettings["RepTimeSRV"];
            rep_time_sps = ConfigurationManager.AppSettings["RepTimeSPS"];
            rep_time_kst = ConfigurationManager.AppSettings["RepTimeKST"];
            ms_count = ConfigurationManager.AppSettings["MsCount"];
            ms_all = ConfigurationManager.AppSettings["MsAll"];
            min_zlec = ConfigurationManager.AppSettings["MinZlec"];
            pth_mgz = ConfigurationManager.AppSettings["PathMGZ"];
            pth_srv = ConfigurationManager.AppSettings["PathSRV"];
            pth_sps = ConfigurationManager.AppSettings["PathSPS"];
            pth_ftr = ConfigurationManager.AppSettings["PathFTR"];
            // The ?? covers a missing key, and the catch covers an exception during the read; both
            // give "TAK". An entry that is present keeps its value as written, even an empty one,
            // because ?? replaces only null.
            try { stop_23 = ConfigurationManager.AppSettings["Stop_23"] ?? "TAK"; }
            catch { stop_23 = "TAK"; }
        }
    }
}
