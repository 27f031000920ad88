namespace CV_MONITOR
{
    partial class F_main
    {
        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Kod wygenerowany przez Projektanta formularzy systemu Windows

        /// <summary>
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gb_ODB = new System.Windows.Forms.GroupBox();
            this.ch_ODB = new System.Windows.Forms.CheckBox();
            this.p_ao = new System.Windows.Forms.Label();
            this.pbo = new System.Windows.Forms.ProgressBar();
            this.p_to1 = new System.Windows.Forms.Label();
            this.p_to2 = new System.Windows.Forms.Label();
            this.gb_MGZ = new System.Windows.Forms.GroupBox();
            this.ch_MGZ = new System.Windows.Forms.CheckBox();
            this.p_am = new System.Windows.Forms.Label();
            this.pbm = new System.Windows.Forms.ProgressBar();
            this.p_tm1 = new System.Windows.Forms.Label();
            this.p_tm2 = new System.Windows.Forms.Label();
            this.gb_SRV = new System.Windows.Forms.GroupBox();
            this.ch_SRV = new System.Windows.Forms.CheckBox();
            this.p_as = new System.Windows.Forms.Label();
            this.pbs = new System.Windows.Forms.ProgressBar();
            this.p_ts1 = new System.Windows.Forms.Label();
            this.p_ts2 = new System.Windows.Forms.Label();
            this.gb_SPS = new System.Windows.Forms.GroupBox();
            this.ch_SPS = new System.Windows.Forms.CheckBox();
            this.p_aa = new System.Windows.Forms.Label();
            this.pba = new System.Windows.Forms.ProgressBar();
            this.p_ta1 = new System.Windows.Forms.Label();
            this.p_ta2 = new System.Windows.Forms.Label();
            this.gb_KST = new System.Windows.Forms.GroupBox();
            this.ch_KST = new System.Windows.Forms.CheckBox();
            this.p_ak = new System.Windows.Forms.Label();
            this.pbk = new System.Windows.Forms.ProgressBar();
            this.p_tk1 = new System.Windows.Forms.Label();
            this.p_tk2 = new System.Windows.Forms.Label();
            this.grid_k = new System.Windows.Forms.DataGridView();
            this.lab_fun = new System.Windows.Forms.Label();
            this.lab_info = new System.Windows.Forms.Label();
            this.pg0 = new System.Windows.Forms.ProgressBar();
            this.lab_time = new System.Windows.Forms.Label();
            this.bt_end = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.gb_ODB.SuspendLayout();
            this.gb_MGZ.SuspendLayout();
            this.gb_SRV.SuspendLayout();
            this.gb_SPS.SuspendLayout();
            this.gb_KST.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid_k)).BeginInit();
            this.SuspendLayout();
            //
            // gb_ODB
            //
            this.gb_ODB.Controls.Add(this.ch_ODB);
            this.gb_ODB.Controls.Add(this.p_ao);
            this.gb_ODB.Controls.Add(this.pbo);
            this.gb_ODB.Controls.Add(this.p_to1);
            this.gb_ODB.Controls.Add(this.p_to2);
            this.gb_ODB.Location = new System.Drawing.Point(8, 8);
            this.gb_ODB.Name = "gb_ODB";
            this.gb_ODB.Size = new System.Drawing.Size(964, 62);
            this.gb_ODB.TabIndex = 0;
            this.gb_ODB.TabStop = false;
            this.gb_ODB.Text = "ODBIORCY";
            //
            // ch_ODB
            //
            this.ch_ODB.Location = new System.Drawing.Point(10, 24);
            this.ch_ODB.Name = "ch_ODB";
            this.ch_ODB.Size = new System.Drawing.Size(90, 22);
            this.ch_ODB.Text = "ODB";
            //
            // p_ao
            //
            this.p_ao.Location = new System.Drawing.Point(106, 26);
            this.p_ao.Name = "p_ao";
            this.p_ao.Size = new System.Drawing.Size(440, 20);
            //
            // pbo
            //
            this.pbo.Location = new System.Drawing.Point(552, 24);
            this.pbo.Name = "pbo";
            this.pbo.Size = new System.Drawing.Size(170, 20);
            //
            // p_to1
            //
            this.p_to1.Location = new System.Drawing.Point(730, 16);
            this.p_to1.Name = "p_to1";
            this.p_to1.Size = new System.Drawing.Size(228, 18);
            //
            // p_to2
            //
            this.p_to2.Location = new System.Drawing.Point(730, 36);
            this.p_to2.Name = "p_to2";
            this.p_to2.Size = new System.Drawing.Size(228, 18);
            //
            // gb_MGZ
            //
            this.gb_MGZ.Controls.Add(this.ch_MGZ);
            this.gb_MGZ.Controls.Add(this.p_am);
            this.gb_MGZ.Controls.Add(this.pbm);
            this.gb_MGZ.Controls.Add(this.p_tm1);
            this.gb_MGZ.Controls.Add(this.p_tm2);
            this.gb_MGZ.Location = new System.Drawing.Point(8, 74);
            this.gb_MGZ.Name = "gb_MGZ";
            this.gb_MGZ.Size = new System.Drawing.Size(964, 62);
            this.gb_MGZ.TabIndex = 1;
            this.gb_MGZ.TabStop = false;
            this.gb_MGZ.Text = "MAGAZYN";
            //
            // ch_MGZ
            //
            this.ch_MGZ.Location = new System.Drawing.Point(10, 24);
            this.ch_MGZ.Name = "ch_MGZ";
            this.ch_MGZ.Size = new System.Drawing.Size(90, 22);
            this.ch_MGZ.Text = "MGZ";
            //
            // p_am
            //
            this.p_am.Location = new System.Drawing.Point(106, 26);
            this.p_am.Name = "p_am";
            this.p_am.Size = new System.Drawing.Size(440, 20);
            //
            // pbm
            //
            this.pbm.Location = new System.Drawing.Point(552, 24);
            this.pbm.Name = "pbm";
            this.pbm.Size = new System.Drawing.Size(170, 20);
            //
            // p_tm1
            //
            this.p_tm1.Location = new System.Drawing.Point(730, 16);
            this.p_tm1.Name = "p_tm1";
            this.p_tm1.Size = new System.Drawing.Size(228, 18);
            //
            // p_tm2
            //
            this.p_tm2.Location = new System.Drawing.Point(730, 36);
            this.p_tm2.Name = "p_tm2";
            this.p_tm2.Size = new System.Drawing.Size(228, 18);
            //
            // gb_SRV
            //
            this.gb_SRV.Controls.Add(this.ch_SRV);
            this.gb_SRV.Controls.Add(this.p_as);
            this.gb_SRV.Controls.Add(this.pbs);
            this.gb_SRV.Controls.Add(this.p_ts1);
            this.gb_SRV.Controls.Add(this.p_ts2);
            this.gb_SRV.Location = new System.Drawing.Point(8, 140);
            this.gb_SRV.Name = "gb_SRV";
            this.gb_SRV.Size = new System.Drawing.Size(964, 62);
            this.gb_SRV.TabIndex = 2;
            this.gb_SRV.TabStop = false;
            this.gb_SRV.Text = "SERWIS";
            //
            // ch_SRV
            //
            this.ch_SRV.Location = new System.Drawing.Point(10, 24);
            this.ch_SRV.Name = "ch_SRV";
            this.ch_SRV.Size = new System.Drawing.Size(90, 22);
            this.ch_SRV.Text = "SRV";
            //
            // p_as
            //
            this.p_as.Location = new System.Drawing.Point(106, 26);
            this.p_as.Name = "p_as";
            this.p_as.Size = new System.Drawing.Size(440, 20);
            //
            // pbs
            //
            this.pbs.Location = new System.Drawing.Point(552, 24);
            this.pbs.Name = "pbs";
            this.pbs.Size = new System.Drawing.Size(170, 20);
            //
            // p_ts1
            //
            this.p_ts1.Location = new System.Drawing.Point(730, 16);
            this.p_ts1.Name = "p_ts1";
            this.p_ts1.Size = new System.Drawing.Size(228, 18);
            //
            // p_ts2
            //
            this.p_ts2.Location = new System.Drawing.Point(730, 36);
            this.p_ts2.Name = "p_ts2";
            this.p_ts2.Size = new System.Drawing.Size(228, 18);
            //
            // gb_SPS
            //
            this.gb_SPS.Controls.Add(this.ch_SPS);
            this.gb_SPS.Controls.Add(this.p_aa);
            this.gb_SPS.Controls.Add(this.pba);
            this.gb_SPS.Controls.Add(this.p_ta1);
            this.gb_SPS.Controls.Add(this.p_ta2);
            this.gb_SPS.Location = new System.Drawing.Point(8, 206);
            this.gb_SPS.Name = "gb_SPS";
            this.gb_SPS.Size = new System.Drawing.Size(964, 62);
            this.gb_SPS.TabIndex = 3;
            this.gb_SPS.TabStop = false;
            this.gb_SPS.Text = "SALON";
            //
            // ch_SPS
            //
            this.ch_SPS.Location = new System.Drawing.Point(10, 24);
            this.ch_SPS.Name = "ch_SPS";
            this.ch_SPS.Size = new System.Drawing.Size(90, 22);
            this.ch_SPS.Text = "SPS";
            //
            // p_aa
            //
            this.p_aa.Location = new System.Drawing.Point(106, 26);
            this.p_aa.Name = "p_aa";
            this.p_aa.Size = new System.Drawing.Size(440, 20);
            //
            // pba
            //
            this.pba.Location = new System.Drawing.Point(552, 24);
            this.pba.Name = "pba";
            this.pba.Size = new System.Drawing.Size(170, 20);
            //
            // p_ta1
            //
            this.p_ta1.Location = new System.Drawing.Point(730, 16);
            this.p_ta1.Name = "p_ta1";
            this.p_ta1.Size = new System.Drawing.Size(228, 18);
            //
            // p_ta2
            //
            this.p_ta2.Location = new System.Drawing.Point(730, 36);
            this.p_ta2.Name = "p_ta2";
            this.p_ta2.Size = new System.Drawing.Size(228, 18);
            //
            // gb_KST
            //
            this.gb_KST.Controls.Add(this.ch_KST);
            this.gb_KST.Controls.Add(this.p_ak);
            this.gb_KST.Controls.Add(this.pbk);
            this.gb_KST.Controls.Add(this.p_tk1);
            this.gb_KST.Controls.Add(this.p_tk2);
            this.gb_KST.Location = new System.Drawing.Point(8, 272);
            this.gb_KST.Name = "gb_KST";
            this.gb_KST.Size = new System.Drawing.Size(964, 62);
            this.gb_KST.TabIndex = 4;
            this.gb_KST.TabStop = false;
            this.gb_KST.Text = "KOSZTY";
            //
            // ch_KST
            //
            this.ch_KST.Location = new System.Drawing.Point(10, 24);
            this.ch_KST.Name = "ch_KST";
            this.ch_KST.Size = new System.Drawing.Size(90, 22);
            this.ch_KST.Text = "KST";
            //
            // p_ak
            //
            this.p_ak.Location = new System.Drawing.Point(106, 26);
            this.p_ak.Name = "p_ak";
            this.p_ak.Size = new System.Drawing.Size(440, 20);
            //
            // pbk
            //
            this.pbk.Location = new System.Drawing.Point(552, 24);
            this.pbk.Name = "pbk";
            this.pbk.Size = new System.Drawing.Size(170, 20);
            //
            // p_tk1
            //
            this.p_tk1.Location = new System.Drawing.Point(730, 16);
            this.p_tk1.Name = "p_tk1";
            this.p_tk1.Size = new System.Drawing.Size(228, 18);
            //
            // p_tk2
            //
            this.p_tk2.Location = new System.Drawing.Point(730, 36);
            this.p_tk2.Name = "p_tk2";
            this.p_tk2.Size = new System.Drawing.Size(228, 18);
            //
            // grid_k
            //
            this.grid_k.AllowUserToAddRows = false;
            this.grid_k.AllowUserToDeleteRows = false;
            this.grid_k.Location = new System.Drawing.Point(8, 342);
            this.grid_k.Name = "grid_k";
            this.grid_k.Size = new System.Drawing.Size(964, 300);
            this.grid_k.TabIndex = 5;
            //
            // lab_fun
            //
            this.lab_fun.Location = new System.Drawing.Point(8, 654);
            this.lab_fun.Name = "lab_fun";
            this.lab_fun.Size = new System.Drawing.Size(220, 20);
            this.lab_fun.Visible = false;
            //
            // lab_info
            //
            this.lab_info.Location = new System.Drawing.Point(234, 654);
            this.lab_info.Name = "lab_info";
            this.lab_info.Size = new System.Drawing.Size(80, 20);
            //
            // pg0
            //
            this.pg0.Location = new System.Drawing.Point(320, 652);
            this.pg0.Name = "pg0";
            this.pg0.Size = new System.Drawing.Size(360, 20);
            //
            // lab_time
            //
            this.lab_time.Location = new System.Drawing.Point(690, 654);
            this.lab_time.Name = "lab_time";
            this.lab_time.Size = new System.Drawing.Size(170, 20);
            //
            // bt_end
            //
            this.bt_end.Location = new System.Drawing.Point(872, 648);
            this.bt_end.Name = "bt_end";
            this.bt_end.Size = new System.Drawing.Size(100, 28);
            this.bt_end.TabIndex = 6;
            this.bt_end.Text = "Koniec";
            this.bt_end.UseVisualStyleBackColor = true;
            this.bt_end.Click += new System.EventHandler(this.bt_end_Click);
            //
            // timer1
            //
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            //
            // F_main
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(980, 686);
            this.Controls.Add(this.gb_ODB);
            this.Controls.Add(this.gb_MGZ);
            this.Controls.Add(this.gb_SRV);
            this.Controls.Add(this.gb_SPS);
            this.Controls.Add(this.gb_KST);
            this.Controls.Add(this.grid_k);
            this.Controls.Add(this.lab_fun);
            this.Controls.Add(this.lab_info);
            this.Controls.Add(this.pg0);
            this.Controls.Add(this.lab_time);
            this.Controls.Add(this.bt_end);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "F_main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MONITOR WYMIANY";
            this.Shown += new System.EventHandler(this.F_main_Shown);
            this.gb_ODB.ResumeLayout(false);
            this.gb_MGZ.ResumeLayout(false);
            this.gb_SRV.ResumeLayout(false);
            this.gb_SPS.ResumeLayout(false);
            this.gb_KST.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid_k)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gb_ODB;
        private System.Windows.Forms.CheckBox ch_ODB;
        private System.Windows.Forms.Label p_ao;
        private System.Windows.Forms.ProgressBar pbo;
        private System.Windows.Forms.Label p_to1;
        private System.Windows.Forms.Label p_to2;
        private System.Windows.Forms.GroupBox gb_MGZ;
        private System.Windows.Forms.CheckBox ch_MGZ;
        private System.Windows.Forms.Label p_am;
        private System.Windows.Forms.ProgressBar pbm;
        private System.Windows.Forms.Label p_tm1;
        private System.Windows.Forms.Label p_tm2;
        private System.Windows.Forms.GroupBox gb_SRV;
        private System.Windows.Forms.CheckBox ch_SRV;
        private System.Windows.Forms.Label p_as;
        private System.Windows.Forms.ProgressBar pbs;
        private System.Windows.Forms.Label p_ts1;
        private System.Windows.Forms.Label p_ts2;
        private System.Windows.Forms.GroupBox gb_SPS;
        private System.Windows.Forms.CheckBox ch_SPS;
        private System.Windows.Forms.Label p_aa;
        private System.Windows.Forms.ProgressBar pba;
        private System.Windows.Forms.Label p_ta1;
        private System.Windows.Forms.Label p_ta2;
        private System.Windows.Forms.GroupBox gb_KST;
        private System.Windows.Forms.CheckBox ch_KST;
        private System.Windows.Forms.Label p_ak;
        private System.Windows.Forms.ProgressBar pbk;
        private System.Windows.Forms.Label p_tk1;
        private System.Windows.Forms.Label p_tk2;
        private System.Windows.Forms.DataGridView grid_k;
        private System.Windows.Forms.Label lab_fun;
        private System.Windows.Forms.Label lab_info;
        private System.Windows.Forms.ProgressBar pg0;
        private System.Windows.Forms.Label lab_time;
        private System.Windows.Forms.Button bt_end;
        private System.Windows.Forms.Timer timer1;
    }
}
