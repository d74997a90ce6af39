namespace addinNationalDirectories
{
    partial class cfgND
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLocale = new System.Windows.Forms.Label();
            this.cboLocale = new System.Windows.Forms.ComboBox();
            this.lblAPIKey = new System.Windows.Forms.Label();
            this.txtAPIKey = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblLocale
            // 
            this.lblLocale.AutoSize = true;
            this.lblLocale.Location = new System.Drawing.Point(12, 15);
            this.lblLocale.Name = "lblLocale";
            this.lblLocale.Size = new System.Drawing.Size(39, 13);
            this.lblLocale.TabIndex = 0;
            this.lblLocale.Text = "Locale";
            // 
            // cboLocale
            // 
            this.cboLocale.FormattingEnabled = true;
            this.cboLocale.Items.AddRange(new object[] {
            "de-CH",
            "fr-CH",
            "it-CH",
            "fr-BE",
            "nl-BE",
            "sv-SE"});
            this.cboLocale.Location = new System.Drawing.Point(140, 12);
            this.cboLocale.Name = "cboLocale";
            this.cboLocale.Size = new System.Drawing.Size(120, 21);
            this.cboLocale.TabIndex = 1;
            // 
            // lblAPIKey
            // 
            this.lblAPIKey.AutoSize = true;
            this.lblAPIKey.Location = new System.Drawing.Point(12, 42);
            this.lblAPIKey.Name = "lblAPIKey";
            this.lblAPIKey.Size = new System.Drawing.Size(122, 13);
            this.lblAPIKey.TabIndex = 2;
            this.lblAPIKey.Text = "tel.search.ch API key";
            // 
            // txtAPIKey
            // 
            this.txtAPIKey.Location = new System.Drawing.Point(140, 39);
            this.txtAPIKey.Name = "txtAPIKey";
            this.txtAPIKey.Size = new System.Drawing.Size(230, 20);
            this.txtAPIKey.TabIndex = 3;
            // 
            // cfgND
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtAPIKey);
            this.Controls.Add(this.lblAPIKey);
            this.Controls.Add(this.cboLocale);
            this.Controls.Add(this.lblLocale);
            this.Name = "cfgND";
            this.Size = new System.Drawing.Size(384, 72);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblLocale;
        private System.Windows.Forms.ComboBox cboLocale;
        private System.Windows.Forms.Label lblAPIKey;
        private System.Windows.Forms.TextBox txtAPIKey;
    }
}
