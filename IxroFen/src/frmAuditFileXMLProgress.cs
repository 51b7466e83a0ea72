/*
 * Dialog with no control box that shows counts while an XML audit file is read; the count labels
 * are public and start at "0", so other code can set their Text.
 */
namespace IxroFen
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class frmAuditFileXMLProgress : frmForm
    {
        private IContainer components = null;
        private PictureBox pictureBox1;
        private Label label1;
        private GroupBox groupBox3;
        public Label lblLedgerMutations;
        public Label lblCustomers;
        public Label lblGeneralLedger;
        public Label lblJournals;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label label6;
        public Label lblSuppliers;
        private Label label7;
        public Label lblCostCenter;
        private Label label8;
        public Label lblCostType;

        public frmAuditFileXMLProgress() {
            this.InitializeComponent();
            // panel1 comes from frmForm; its height is zeroed again after InitializeComponent so
            // it takes no space.
            panel1.Height = 0;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each SetChildIndex call moves a control to index 0, so groupBox3, moved last, ends up
        /// frontmost.
        /// </summary>
        private void InitializeComponent() {
            ResourceManager manager = new ResourceManager (typeof (frmAuditFileXMLProgress));

            pictureBox1 = new PictureBox ();
            label1 = new Label ();
            groupBox3 = new GroupBox ();
            lblSuppliers = new Label ();
            label6 = new Label ();
            lblLedgerMutations = new Label ();
            lblCustomers = new Label ();
            lblGeneralLedger = new Label ();
            lblJournals = new Label ();
            label5 = new Label ();
            label4 = new Label ();
            label3 = new Label ();
            label2 = new Label ();
            label7 = new Label ();
            lblCostCenter = new Label ();
            label8 = new Label ();
            lblCostType = new Label ();
            groupBox3.SuspendLayout ();
            base.SuspendLayout ();

            panel1.Location = new Point (0, 350);
            panel1.Name = "panel1";
            panel1.Size = new Size (408, 0);

            pictureBox1.BackColor = Color.White;
            pictureBox1.Image = (Image) manager.GetObject ("pictureBox1.Image");
            pictureBox1.Location = new Point (0x10, 0x10);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size (0x188, 0x38);
            pictureBox1.TabIndex = 0x36;
            pictureBox1.TabStop = false;

            label1.BackColor = Color.White;
            label1.Location = new Point (0x48, 0x20);
            label1.Name = "label1";
            label1.Size = new Size (0x138, 0x18);
            label1.TabIndex = 0x37;
            label1.Text = "Busy reading and analysing XML auditfile";

            groupBox3.Controls.Add (lblCostType);
            groupBox3.Controls.Add (label8);
            groupBox3.Controls.Add (lblCostCenter);
            groupBox3.Controls.Add (label7);
            groupBox3.Controls.Add (lblSuppliers);
            groupBox3.Controls.Add (label6);
            groupBox3.Controls.Add (lblLedgerMutations);
            groupBox3.Controls.Add (lblCustomers);
            groupBox3.Controls.Add (lblGeneralLedger);
            groupBox3.Controls.Add (lblJournals);
            groupBox3.Controls.Add (label5);
            groupBox3.Controls.Add (label4);
            groupBox3.Controls.Add (label3);
            groupBox3.Controls.Add (label2);
            groupBox3.Location = new Point (8, 80);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new Size (392, 232);
            groupBox3.TabIndex = 0x38;
            groupBox3.TabStop = false;
            groupBox3.Text = "Totals";

            lblSuppliers.BackColor = Color.White;
            lblSuppliers.Location = new Point (0xe8, 0x60);
            lblSuppliers.Name = "lblSuppliers";
            lblSuppliers.Size = new Size (0x40, 0x10);
            lblSuppliers.TabIndex = 0x49;
            lblSuppliers.Text = "0";

            label6.BackColor = Color.White;
            label6.Location = new Point (8, 0x60);
            label6.Name = "label6";
            label6.Size = new Size (200, 0x10);
            label6.TabIndex = 0x48;
            label6.Text = "Creditors:";

            lblLedgerMutations.BackColor = Color.White;
            lblLedgerMutations.Location = new Point (0xe8, 120);
            lblLedgerMutations.Name = "lblLedgerMutations";
            lblLedgerMutations.Size = new Size (0x40, 0x10);
            lblLedgerMutations.TabIndex = 0x47;
            lblLedgerMutations.Text = "0";

            lblCustomers.BackColor = Color.White;
            lblCustomers.Location = new Point (0xe8, 0x48);
            lblCustomers.Name = "lblCustomers";
            lblCustomers.Size = new Size (0x40, 0x10);
            lblCustomers.TabIndex = 70;
            lblCustomers.Text = "0";

            lblGeneralLedger.BackColor = Color.White;
            lblGeneralLedger.Location = new Point (0xe8, 0x30);
            lblGeneralLedger.Name = "lblGeneralLedger";
            lblGeneralLedger.Size = new Size (0x40, 0x10);
            lblGeneralLedger.TabIndex = 0x45;
            lblGeneralLedger.Text = "0";

            lblJournals.BackColor = Color.White;
            lblJournals.Location = new Point (0xe8, 0x18);
            lblJournals.Name = "lblJournals";
            lblJournals.Size = new Size (0x40, 0x10);
            lblJournals.TabIndex = 0x44;
            lblJournals.Text = "0";

            label5.BackColor = Color.White;
            label5.Location = new Point (8, 120);
            label5.Name = "label5";
            label5.Size = new Size (200, 0x10);
            label5.TabIndex = 0x43;
            label5.Text = "Ledger mutations:";

            label4.BackColor = Color.White;
            label4.Location = new Point (8, 48);
            label4.Name = "label4";
            label4.Size = new Size (200, 0x10);
            label4.TabIndex = 0x42;
            label4.Text = "General ledger:";

            label3.BackColor = Color.White;
            label3.Location = new Point (8, 0x48);
            label3.Name = "label3";
            label3.Size = new Size (200, 0x10);
            label3.TabIndex = 0x41;
            label3.Text = "Debtors:";

            label2.BackColor = Color.White;
            label2.Location = new Point (8, 0x18);
            label2.Name = "label2";
            label2.Size = new Size (200, 0x10);
            label2.TabIndex = 0x40;
            label2.Text = "Journals:";

            label7.BackColor = Color.White;
            label7.Location = new Point (8, 0x90);
            label7.Name = "label7";
            label7.Size = new Size (200, 0x10);
            label7.TabIndex = 0x4a;
            label7.Text = "Cost center:";

            lblCostCenter.BackColor = Color.White;
            lblCostCenter.Location = new Point (0xe8, 0x90);
            lblCostCenter.Name = "lblCostCenter";
            lblCostCenter.Size = new Size (0x40, 0x10);
            lblCostCenter.TabIndex = 0x4b;
            lblCostCenter.Text = "0";

            label8.BackColor = Color.White;
            label8.Location = new Point (8, 0xa8);
            label8.Name = "label8";
            label8.Size = new Size (200, 0x10);
            label8.TabIndex = 0x4c;
            label8.Text = "Cost type:";

            lblCostType.BackColor = Color.White;
            lblCostType.Location = new Point (0xe8, 0xa8);
            lblCostType.Name = "lblCostType";
            lblCostType.Size = new Size (0x40, 0x10);
            lblCostType.TabIndex = 0x4d;
            lblCostType.Text = "0";

            base.AutoScaleBaseSize = new Size (5, 13);
            base.BackColor = Color.White;
            base.ClientSize = new Size (0x198, 350);
            base.ControlBox = false;
            base.Controls.Add (this.groupBox3);
            base.Controls.Add (this.label1);
            base.Controls.Add (this.pictureBox1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "frmAuditFileXMLProgress";
            this.Text = "XML Audit file reading and parsing progress";
            base.Load += new EventHandler (this.frmAuditFileXMLProgress_Load);
            base.Controls.SetChildIndex (this.pictureBox1, 0);
            base.Controls.SetChildIndex (this.label1, 0);
            base.Controls.SetChildIndex (this.panel1, 0);
            base.Controls.SetChildIndex (this.groupBox3, 0);
            this.groupBox3.ResumeLayout (false);
            base.ResumeLayout (false);

        }

        /// <summary>
        /// Runs once all controls above exist, so the whole built form reaches
        /// Global.TranslateControls.
        /// </summary>
        private void frmAuditFileXMLProgress_Load(object sender, EventArgs e) => Global.TranslateControls(this);
    }
}
