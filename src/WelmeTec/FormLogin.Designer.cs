namespace WelmeTec
{
    partial class FormLogin
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLogin));
            this.errorProviderURI = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderUserName = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderPassword = new System.Windows.Forms.ErrorProvider(this.components);
            this.buttonLogin = new System.Windows.Forms.Button();
            this.comboBoxURI = new System.Windows.Forms.ComboBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelURI = new System.Windows.Forms.Label();
            this.Signout = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderURI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPassword)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProviderURI
            // 
            this.errorProviderURI.ContainerControl = this;
            // 
            // errorProviderUserName
            // 
            this.errorProviderUserName.ContainerControl = this;
            // 
            // errorProviderPassword
            // 
            this.errorProviderPassword.ContainerControl = this;
            // 
            // buttonLogin
            // 
            this.buttonLogin.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonLogin.Enabled = false;
            this.buttonLogin.Location = new System.Drawing.Point(64, 69);
            this.buttonLogin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(418, 35);
            this.buttonLogin.TabIndex = 13;
            this.buttonLogin.Text = "Connect";
            this.buttonLogin.UseVisualStyleBackColor = true;
            this.buttonLogin.Click += new System.EventHandler(this.buttonLogin_Click);
            // 
            // comboBoxURI
            // 
            this.comboBoxURI.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.comboBoxURI.FormattingEnabled = true;
            this.comboBoxURI.Location = new System.Drawing.Point(64, 24);
            this.comboBoxURI.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboBoxURI.Name = "comboBoxURI";
            this.comboBoxURI.Size = new System.Drawing.Size(418, 28);
            this.comboBoxURI.TabIndex = 14;
            this.comboBoxURI.SelectedValueChanged += new System.EventHandler(this.comboBoxURI_SelectedValueChanged);
            this.comboBoxURI.TextChanged += new System.EventHandler(this.comboBoxURI_TextChanged);
            this.comboBoxURI.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxURI_Validating);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(370, 131);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(112, 35);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelURI
            // 
            this.labelURI.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelURI.AutoSize = true;
            this.labelURI.Location = new System.Drawing.Point(15, 27);
            this.labelURI.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelURI.Name = "labelURI";
            this.labelURI.Size = new System.Drawing.Size(41, 20);
            this.labelURI.TabIndex = 12;
            this.labelURI.Text = "Site:";
            // 
            // Signout
            // 
            this.Signout.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.Signout.Location = new System.Drawing.Point(250, 131);
            this.Signout.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Signout.Name = "Signout";
            this.Signout.Size = new System.Drawing.Size(112, 35);
            this.Signout.TabIndex = 15;
            this.Signout.Text = "Sign Out";
            this.Signout.UseVisualStyleBackColor = true;
            this.Signout.Click += new System.EventHandler(this.Signout_Click);
            // 
            // FormLogin
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.ClientSize = new System.Drawing.Size(503, 178);
            this.ControlBox = false;
            this.Controls.Add(this.Signout);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.comboBoxURI);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelURI);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Assemble Login";
            this.Load += new System.EventHandler(this.FormProjectConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderURI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPassword)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ErrorProvider errorProviderURI;
        private System.Windows.Forms.ErrorProvider errorProviderUserName;
        private System.Windows.Forms.ErrorProvider errorProviderPassword;
        private System.Windows.Forms.Button buttonLogin;
        private System.Windows.Forms.ComboBox comboBoxURI;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelURI;
        private System.Windows.Forms.Button Signout;
    }
}
