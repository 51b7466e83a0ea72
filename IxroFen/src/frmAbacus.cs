/*
 * Edits the four Abacus connection settings held in Global: the constructor copies server name,
 * database location, user ID and password into text boxes, and only the OK handler writes them
 * back. Cancel closes without copying, so Global keeps its earlier values. The OK and Cancel
 * buttons sit on panel1, which this class uses but does not declare.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace IxroFen {
    /// <summary>
    /// Summary description for frmAbacus.
    /// </summary>
    public class frmAbacus : frmForm {
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtServerName;
        private System.Windows.Forms.TextBox txtUID;
        private System.Windows.Forms.TextBox txtPWD;
        private System.Windows.Forms.TextBox txtServerDSN;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        public frmAbacus() {
            // InitializeComponent must run first, because the text boxes are null until it creates
            // them.
            InitializeComponent();
            // Settings:
            txtServerName.Text = Global.AbacusServerName;
            txtServerDSN.Text = Global.AbacusServerDSN;
            txtUID.Text = Global.AbacusUID;
            txtPWD.Text = Global.AbacusPWD;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Nothing in this class assigns components, so it stays null and the check skips
                // the call.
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
            groupBox3 = new System.Windows.Forms.GroupBox();
            txtPWD = new System.Windows.Forms.TextBox();
            txtUID = new System.Windows.Forms.TextBox();
            txtServerDSN = new System.Windows.Forms.TextBox();
            txtServerName = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            cmdOK = new System.Windows.Forms.Button();
            cmdCancel = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(cmdOK);
            panel1.Controls.Add(cmdCancel);
            panel1.Location = new System.Drawing.Point(0, 134);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(432, 48);
            panel1.Controls.SetChildIndex(this.cmdCancel, 0);
            panel1.Controls.SetChildIndex(this.cmdOK, 0);
            // 
            // groupBox3
            // 
            groupBox3.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            groupBox3.Controls.Add(txtPWD);
            groupBox3.Controls.Add(txtUID);
            groupBox3.Controls.Add(txtServerDSN);
            groupBox3.Controls.Add(txtServerName);
            groupBox3.Controls.Add(label4);
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(label2);
            groupBox3.Controls.Add(label1);
            groupBox3.Location = new System.Drawing.Point(8, 8);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(416, 120);
            groupBox3.TabIndex = 53;
            groupBox3.TabStop = false;
            // 
            // txtPWD
            // 
            txtPWD.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            txtPWD.Location = new System.Drawing.Point(104, 92);
            txtPWD.Name = "txtPWD";
            txtPWD.PasswordChar = '*';
            txtPWD.Size = new System.Drawing.Size(152, 20);
            txtPWD.TabIndex = 7;
            txtPWD.Text = "";
            // 
            // txtUID
            // 
            txtUID.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            txtUID.Location = new System.Drawing.Point(104, 68);
            txtUID.Name = "txtUID";
            txtUID.Size = new System.Drawing.Size(152, 20);
            txtUID.TabIndex = 6;
            txtUID.Text = "";
            // 
            // txtServerDSN
            // 
            txtServerDSN.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            txtServerDSN.Location = new System.Drawing.Point(104, 44);
            txtServerDSN.Name = "txtServerDSN";
            txtServerDSN.Size = new System.Drawing.Size(304, 20);
            txtServerDSN.TabIndex = 5;
            txtServerDSN.Text = "";
            // 
            // txtServerName
            // 
            txtServerName.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            txtServerName.Location = new System.Drawing.Point(104, 20);
            txtServerName.Name = "txtServerName";
            txtServerName.Size = new System.Drawing.Size(304, 20);
            txtServerName.TabIndex = 4;
            txtServerName.Text = "";
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(8, 96);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(104, 16);
            label4.TabIndex = 3;
            label4.Text = "Password:";
            // 
            // label3
            // 
            label3.Location = new System.Drawing.Point(8, 72);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(104, 16);
            label3.TabIndex = 2;
            label3.Text = "User ID:";
            // 
            // label2
            // 
            label2.BackColor = System.Drawing.Color.LightSteelBlue;
            label2.Location = new System.Drawing.Point(8, 48);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(104, 16);
            label2.TabIndex = 1;
            label2.Text = "Database location:";
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(8, 24);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(104, 16);
            label1.TabIndex = 0;
            label1.Text = "Server name:";
            // 
            // cmdOK
            // 
            cmdOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
            cmdOK.FlatStyle = FlatStyle.System;
            cmdOK.Location = new System.Drawing.Point(8, 11);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(92, 27);
            cmdOK.TabIndex = 30;
            cmdOK.Text = "OK";
            cmdOK.Click += new System.EventHandler(cmdOK_Click);
            // 
            // cmdCancel
            // 
            cmdCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.FlatStyle = FlatStyle.System;
            cmdCancel.Location = new System.Drawing.Point(112, 11);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(92, 27);
            cmdCancel.TabIndex = 31;
            cmdCancel.Text = "Cancel";
            cmdCancel.Click += new System.EventHandler(cmdCancel_Click);
            // 
            // frmAbacus
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(432, 182);
            this.Controls.Add(groupBox3);
            this.Name = "frmAbacus";
            this.Text = "Abacus database location";
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            panel1.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// All four values are stored without validation, so empty text replaces the stored
        /// setting. The caller then sees DialogResult.OK.
        /// </summary>
        private void cmdOK_Click(object sender, System.EventArgs e) {
            Global.AbacusServerName = txtServerName.Text;
            Global.AbacusServerDSN = txtServerDSN.Text;
            Global.AbacusUID = txtUID.Text;
            Global.AbacusPWD = txtPWD.Text;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Global is not touched. The designer also gives cmdCancel DialogResult.Cancel.
        /// </summary>
        private void cmdCancel_Click(object sender, System.EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
