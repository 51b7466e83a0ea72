namespace IxroFen {
    partial class frmSAP {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IxroFen.frmSAP));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbDimension1 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbDimension2 = new System.Windows.Forms.ComboBox();
            this.chkDownloadSub = new System.Windows.Forms.CheckBox();
            this.chkDefaultDimensions = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkDefaultStatusJournal = new System.Windows.Forms.CheckBox();
            this.txtBSTAT = new System.Windows.Forms.TextBox();
            this.chkDefaultFieldStatusGroup = new System.Windows.Forms.CheckBox();
            this.txtUMSKZ = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cmbDimension1
            // 
            this.cmbDimension1.DisplayMember = "Name";
            this.cmbDimension1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbDimension1, "cmbDimension1");
            this.cmbDimension1.Name = "cmbDimension1";
            this.cmbDimension1.ValueMember = "Nr";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cmbDimension2
            // 
            this.cmbDimension2.DisplayMember = "Name";
            this.cmbDimension2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbDimension2, "cmbDimension2");
            this.cmbDimension2.Name = "cmbDimension2";
            this.cmbDimension2.ValueMember = "Nr";
            // 
            // chkDownloadSub
            // 
            resources.ApplyResources(this.chkDownloadSub, "chkDownloadSub");
            this.chkDownloadSub.Name = "chkDownloadSub";
            this.chkDownloadSub.UseVisualStyleBackColor = true;
            // 
            // chkDefaultDimensions
            // 
            resources.ApplyResources(this.chkDefaultDimensions, "chkDefaultDimensions");
            this.chkDefaultDimensions.Name = "chkDefaultDimensions";
            this.chkDefaultDimensions.UseVisualStyleBackColor = true;
            this.chkDefaultDimensions.Click += new System.EventHandler(this.chkDefaultDimensions_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.chkDefaultStatusJournal);
            this.panel1.Controls.Add(this.txtBSTAT);
            this.panel1.Controls.Add(this.chkDefaultFieldStatusGroup);
            this.panel1.Controls.Add(this.txtUMSKZ);
            this.panel1.Name = "panel1";
            // 
            // chkDefaultStatusJournal
            // 
            resources.ApplyResources(this.chkDefaultStatusJournal, "chkDefaultStatusJournal");
            this.chkDefaultStatusJournal.Name = "chkDefaultStatusJournal";
            this.chkDefaultStatusJournal.UseVisualStyleBackColor = true;
            this.chkDefaultStatusJournal.Click += new System.EventHandler(this.chkDefaultStatusJournal_Click);
            // 
            // txtBSTAT
            // 
            resources.ApplyResources(this.txtBSTAT, "txtBSTAT");
            this.txtBSTAT.Name = "txtBSTAT";
            // 
            // chkDefaultFieldStatusGroup
            // 
            resources.ApplyResources(this.chkDefaultFieldStatusGroup, "chkDefaultFieldStatusGroup");
            this.chkDefaultFieldStatusGroup.Name = "chkDefaultFieldStatusGroup";
            this.chkDefaultFieldStatusGroup.UseVisualStyleBackColor = true;
            this.chkDefaultFieldStatusGroup.Click += new System.EventHandler(this.chkDefaultFieldStatusGroup_Click);
            // 
            // txtUMSKZ
            // 
            resources.ApplyResources(this.txtUMSKZ, "txtUMSKZ");
            this.txtUMSKZ.Name = "txtUMSKZ";
            // 
            // frmSAP
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.chkDefaultDimensions);
            this.Controls.Add(this.chkDownloadSub);
            this.Controls.Add(this.cmbDimension2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbDimension1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSAP";
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbDimension1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbDimension2;
        public System.Windows.Forms.CheckBox chkDownloadSub;
        private System.Windows.Forms.CheckBox chkDefaultDimensions;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkDefaultFieldStatusGroup;
        private System.Windows.Forms.CheckBox chkDefaultStatusJournal;
        private System.Windows.Forms.TextBox txtUMSKZ;
        private System.Windows.Forms.TextBox txtBSTAT;

    }
}
