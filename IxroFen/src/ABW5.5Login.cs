/*
 * Shows a modal logon dialog that gathers a data source, server, database name, login name and
 * password. The constructor lists the data-source subkeys found in the local-machine registry,
 * picks one, lets SetServerNames read that entry's server and database values, and then lets the
 * caller's own values override them. Picking another data source, or a server from the search
 * dialog, refills the fields. OK and Cancel close the form with the matching DialogResult for the
 * caller to check.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Forms;

namespace IxroFen {
    /// <summary>
    /// Summary description for frmABW55.
    /// </summary>
    public class frmABW55 : frmForm {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// These five input fields are public, so code outside the form can prefill them or read
        /// them once the dialog has closed.
        /// </summary>
        public System.Windows.Forms.ComboBox cmbConfiguration;
        public System.Windows.Forms.TextBox SelectedDbName;
        public System.Windows.Forms.TextBox SelectedDbServer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.TextBox txtLoginName;
        public System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnServerSearch;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Non-empty _ObjectServer and _Configuration override the registry values, while _UserName
        /// is copied into the login box whatever it holds.
        /// </summary>
        public frmABW55(string _ObjectServer, string _Configuration, string _UserName) {
            InitializeComponent();

            // Every subkey under Data Sources is one configured data source, and its name becomes
            // an entry in the drop-down.
            RegistryKey rkABWInstallDir = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Agresso\AGRESSO 5.5\Data Sources", false);
            string[] rsvarNames = null;

            // If the key is absent, OpenSubKey returns null and the call throws. The empty catch
            // leaves rsvarNames null, so the list stays empty and no server lookup runs.
            try {
                rsvarNames = rkABWInstallDir.GetSubKeyNames();
            } catch { }
            if (rsvarNames != null) {
                foreach (string str in rsvarNames) {
                    cmbConfiguration.Items.Add(str);
                }

                // With no configuration passed in, the first data source name is selected.
                // Otherwise the passed name is used.
                if (_Configuration == "" || _Configuration == null) {
                    // In a DropDownList combo, assigning Text selects the matching item, which can
                    // already fire SelectedIndexChanged and run SetServerNames before the explicit
                    // call below.
                    cmbConfiguration.Text = rsvarNames[0];
                } else {
                    cmbConfiguration.Text = _Configuration;
                }
                SetServerNames();

            }
            // These run after the registry lookup, so the caller's saved server and database replace
            // what SetServerNames filled in; empty ones leave it.
            txtLoginName.Text = _UserName;
            if (_ObjectServer != null && _ObjectServer != "") SelectedDbServer.Text = _ObjectServer;
            if (_Configuration != null && _Configuration != "") SelectedDbName.Text = _Configuration;
            // Moves the shared button panel, replacing the position set in InitializeComponent.
            panel1.Location = new Point(0, 144);
            // The password box is the one field never prefilled, so it gets the initial focus.
            txtPassword.Select();
        }

        /// <summary>
        /// Reads the DbDataSource and DbName values from the data source subkey that matches the
        /// current drop-down text.
        /// </summary>
        private void SetServerNames() {
            RegistryKey rkSubKeyInfo = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Agresso\AGRESSO 5.5\Data Sources\" + cmbConfiguration.Text);
            // A drop-down name with no matching subkey leaves both boxes as they were.
            if (rkSubKeyInfo == null) return;
            // The "" defaults keep a missing registry value from producing null, so the box is
            // simply cleared instead.
            SelectedDbServer.Text = rkSubKeyInfo.GetValue("DbDataSource", "").ToString();
            SelectedDbName.Text = rkSubKeyInfo.GetValue("DbName", "").ToString();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            groupBox1 = new System.Windows.Forms.GroupBox();
            txtPassword = new System.Windows.Forms.TextBox();
            txtLoginName = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            SelectedDbServer = new System.Windows.Forms.TextBox();
            cmbConfiguration = new System.Windows.Forms.ComboBox();
            SelectedDbName = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            cmdOK = new System.Windows.Forms.Button();
            cmdCancel = new System.Windows.Forms.Button();
            btnServerSearch = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(this.cmdCancel);
            panel1.Controls.Add(this.cmdOK);
            panel1.Location = new System.Drawing.Point(0, 220);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(358, 56);
            panel1.Controls.SetChildIndex(this.cmdOK, 0);
            panel1.Controls.SetChildIndex(this.cmdCancel, 0);
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(btnServerSearch);
            groupBox1.Controls.Add(txtPassword);
            groupBox1.Controls.Add(txtLoginName);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(SelectedDbServer);
            groupBox1.Controls.Add(cmbConfiguration);
            groupBox1.Controls.Add(SelectedDbName);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(label1);
            groupBox1.Location = new System.Drawing.Point(8, 8);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(340, 200);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(120, 160);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(180, 20);
            txtPassword.TabIndex = 6;
            txtPassword.Text = "";
            txtPassword.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // txtLoginName
            // 
            txtLoginName.Location = new System.Drawing.Point(120, 128);
            txtLoginName.Name = "txtLoginName";
            txtLoginName.Size = new System.Drawing.Size(180, 20);
            txtLoginName.TabIndex = 5;
            txtLoginName.Text = "";
            // 
            // label5
            // 
            label5.Location = new System.Drawing.Point(12, 164);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(68, 16);
            label5.TabIndex = 4;
            label5.Text = "Password";
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(12, 132);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(104, 16);
            label4.TabIndex = 3;
            label4.Text = "Login name";
            // 
            // SelectedDbServer
            // 
            SelectedDbServer.Location = new System.Drawing.Point(120, 56);
            SelectedDbServer.Name = "SelectedDbServer";
            SelectedDbServer.Size = new System.Drawing.Size(180, 20);
            SelectedDbServer.TabIndex = 1;
            SelectedDbServer.Text = "";
            // 
            // cmbConfiguration
            // 
            cmbConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbConfiguration.Location = new System.Drawing.Point(120, 24);
            cmbConfiguration.MaxDropDownItems = 99;
            cmbConfiguration.Name = "cmbConfiguration";
            cmbConfiguration.Size = new System.Drawing.Size(184, 21);
            cmbConfiguration.TabIndex = 0;
            cmbConfiguration.SelectedIndexChanged += new System.EventHandler(this.cmbConfiguration_SelectedIndexChanged);
            // 
            // SelectedDbName
            // 
            SelectedDbName.Location = new System.Drawing.Point(120, 88);
            SelectedDbName.Name = "SelectedDbName";
            SelectedDbName.Size = new System.Drawing.Size(180, 20);
            SelectedDbName.TabIndex = 2;
            SelectedDbName.Text = "";
            // 
            // label3
            // 
            label3.Location = new System.Drawing.Point(12, 24);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(100, 16);
            label3.TabIndex = 2;
            label3.Text = "ABW Datasource";
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(12, 92);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(100, 16);
            label2.TabIndex = 1;
            label2.Text = "Databasename";
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(12, 60);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(104, 16);
            label1.TabIndex = 0;
            label1.Text = "Server";
            // 
            // cmdOK
            // 
            cmdOK.FlatStyle = FlatStyle.System;
            cmdOK.Location = new System.Drawing.Point(9, 12);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(96, 34);
            cmdOK.TabIndex = 30;
            cmdOK.Text = "OK";
            cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            cmdCancel.FlatStyle = FlatStyle.System;
            cmdCancel.Location = new System.Drawing.Point(114, 12);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(96, 34);
            cmdCancel.TabIndex = 31;
            cmdCancel.Text = "Cancel";
            cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // btnServerSearch
            // 
            btnServerSearch.BackColor = System.Drawing.Color.White;
            btnServerSearch.Location = new System.Drawing.Point(308, 56);
            btnServerSearch.Name = "btnServerSearch";
            btnServerSearch.Size = new System.Drawing.Size(25, 20);
            btnServerSearch.TabIndex = 7;
            btnServerSearch.Text = "...";
            btnServerSearch.Click += new System.EventHandler(this.btnServerSearch_Click);
            // 
            // frmABW55
            // 
            this.AcceptButton = cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.ClientSize = new System.Drawing.Size(358, 276);
            this.ControlBox = false;
            this.Controls.Add(groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "frmABW55";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Agresso Business Word logon";
            this.Load += new System.EventHandler(this.frmABW55_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            panel1.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void frmABW55_Load(object sender, System.EventArgs e) {

            // Runs when the form loads, after the constructor has filled the fields. It writes a
            // log line, then hands the whole form to Global.TranslateControls.
            Global.LogFileWrite("Inloggen op Axapta");
            Global.TranslateControls(this);
        }

        /// <summary>
        /// No input is checked here: OK only sets the result, and the caller reads the public
        /// fields. Because cmdOK is the AcceptButton, pressing Enter does the same.
        /// </summary>
        private void cmdOK_Click(object sender, System.EventArgs e) {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// With ControlBox off there is no title-bar close button, so this is the dialog's visible
        /// way to back out. It logs the cancellation before closing.
        /// </summary>
        private void cmdCancel_Click(object sender, System.EventArgs e) {
            Global.LogFileWrite("Handmatig inloggen ge-annuleerd");
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Choosing another data source refills server and database name from that source's
        /// registry entry.
        /// </summary>
        private void cmbConfiguration_SelectedIndexChanged(object sender, System.EventArgs e) {
            SetServerNames();
        }

        private void textBox1_TextChanged(object sender, System.EventArgs e) {

        }

        private void btnServerSearch_Click(object sender, System.EventArgs e) {
            frmSQLServerList frm = new IxroFen.frmSQLServerList();

            // Any result other than Cancel takes the list's selected entry as the server name.
            // Focus then moves on to the database name.
            if (frm.ShowDialog() != DialogResult.Cancel) {
                SelectedDbServer.Select();
                SelectedDbServer.Text = frm.lbList.SelectedItem.ToString();
                SelectedDbName.Select();
            }
            frm.Close();
        }
    }
}
