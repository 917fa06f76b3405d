/*
 * Dialog for choosing a folder. The caller sets Location before showing it, Load copies that value
 * into the text box, and Browse or typing replaces it. Save is enabled only while the text is
 * non-empty. On Save the text is copied back to Location before the OK result closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace WelmeTec
{
    public partial class FormParametersLocationDialog : Form
    {
        public string Location { get; set; }


        public FormParametersLocationDialog()
        {
            InitializeComponent();
        }

        private void labelURI_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                locationtext.Text = folderBrowserDialog.SelectedPath;
                Location = locationtext.Text;
                ValidateLocation();
            }
        }

        /// <summary>
        /// An empty or null path disables Save, so the dialog can return OK only with some text.
        /// </summary>
        private void ValidateLocation()
        {
            if (string.IsNullOrEmpty(locationtext.Text))
                btnSave.Enabled = false;
            else
                btnSave.Enabled = true;
        }

        private void locationtext_TextChanged(object sender, EventArgs e)
        {
            ValidateLocation();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Location = locationtext.Text;
        }

        private void FormParametersLocationDialog_Load(object sender, EventArgs e)
        {
            locationtext.Text = Location;
        }
    }
}
