/*
 * Dialog for the SAP login and export choices: the password, the two dimensions, the
 * sub-administration option and the UMSKZ and BSTAT exclusions. The constructor fills each combo
 * box from its own copy of the dimension table and shows the saved exclusion settings. OK writes
 * everything except the password to Global and closes the dialog with DialogResult.OK.
 * SAPclass.SetDatabaseLocation then reads the password and chkDownloadSub through their public
 * fields. Each default checkbox disables the input it stands for.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MinimumDifference.Extensions;

namespace IxroFen
{
    public partial class frmSAP : Form
    {
        DataTable dtDimensions;

        /// <summary>
        /// Nr values of the cost center and business area rows in SAPclass's dimension list,
        /// preselected in the two combo boxes.
        /// </summary>
        const int DefaultDimensionCostCenter = 1;
        const int DefaultDimensionCostType = 5;

        public frmSAP(DataTable dtDimensions)
        {
            InitializeComponent();

            Helper.LocalizeForm(this, typeof(frmSAP));

            this.dtDimensions = dtDimensions;
            // Each combo box gets its own copy, so the two do not share one binding position and
            // can show different dimensions.
            cmbDimension1.DataSource = dtDimensions.Copy();
            cmbDimension1.SelectedValue = DefaultDimensionCostCenter;
            cmbDimension2.DataSource = dtDimensions.Copy();
            cmbDimension2.SelectedValue = DefaultDimensionCostType;

            // The sub-administration option opens disabled and unchecked.
            chkDownloadSub.Enabled = false;
            chkDownloadSub.Checked = false;
            chkDefaultDimensions.Checked = false;
            // The exclusions open as saved, so OK without changes keeps them.
            chkDefaultFieldStatusGroup.Checked = Global.SAPExcludeDefaultUMSKZ;
            chkDefaultStatusJournal.Checked = Global.SAPExcludeDefaultBSTAT;
            txtUMSKZ.Text = Global.SAPExcludeUMSKZ;
            txtBSTAT.Text = Global.SAPExcludeBSTAT;
            txtUMSKZ.Enabled = !chkDefaultFieldStatusGroup.Checked;
            txtBSTAT.Enabled = !chkDefaultStatusJournal.Checked;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // SelectedValue is the row's Nr, parsed from its text.
            Global.SAPDimension1 = int.Parse(cmbDimension1.SelectedValue.ToString());
            Global.SAPDimension2 = int.Parse(cmbDimension2.SelectedValue.ToString());
            Global.SAPDefaultDimensions = chkDefaultDimensions.Checked;
            Global.SAPExcludeDefaultUMSKZ = chkDefaultFieldStatusGroup.Checked;
            Global.SAPExcludeDefaultBSTAT = chkDefaultStatusJournal.Checked;
            Global.SAPExcludeUMSKZ = txtUMSKZ.Text;
            Global.SAPExcludeBSTAT = txtBSTAT.Text;
            // Setting DialogResult closes the modal dialog; Cancel closes through the DialogResult
            // set on its button.
            this.DialogResult = DialogResult.OK;
        }

        private void chkDefaultDimensions_Click(object sender, EventArgs e)
        {
            if (chkDefaultDimensions.Checked)
            {
                cmbDimension1.Enabled = false;
                cmbDimension2.Enabled = false;
            }
            else
            {
                cmbDimension1.Enabled = true;
                cmbDimension2.Enabled = true;
            }
        }

        private void chkDefaultFieldStatusGroup_Click(object sender, EventArgs e)
        {
            if (chkDefaultFieldStatusGroup.Checked)
            {
                txtUMSKZ.Enabled = false;
                // The shown text matches the default indicators SAPclass uses.
                txtUMSKZ.Text = "R,F";
            }
            else
            {
                txtUMSKZ.Enabled = true;
            }
        }

        /// <summary>
        /// With the default checked, the BSTAT text is cleared, and SAPclass then adds no BSTAT
        /// exclusions beyond its fixed range.
        /// </summary>
        private void chkDefaultStatusJournal_Click(object sender, EventArgs e)
        {
            if (chkDefaultStatusJournal.Checked)
            {
                txtBSTAT.Enabled = false;
                txtBSTAT.Text = "";
            }
            else
            {
                txtBSTAT.Enabled = true;
            }
        }
    }
}
