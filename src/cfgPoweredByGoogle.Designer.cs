namespace addinNationalDirectories
{
    partial class cfgPoweredByGoogle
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
            this.picPoweredByGoogle = new System.Windows.Forms.PictureBox();
            this.lblDisclaimer = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picPoweredByGoogle)).BeginInit();
            this.SuspendLayout();
            // 
            // picPoweredByGoogle
            // 
            this.picPoweredByGoogle.Image = global::addinNationalDirectories.Properties.Resources.powered_by_google_on_white;
            this.picPoweredByGoogle.Location = new System.Drawing.Point(12, 12);
            this.picPoweredByGoogle.Name = "picPoweredByGoogle";
            this.picPoweredByGoogle.Size = new System.Drawing.Size(104, 16);
            this.picPoweredByGoogle.TabIndex = 0;
            this.picPoweredByGoogle.TabStop = false;
            // 
            // lblDisclaimer
            // 
            this.lblDisclaimer.Location = new System.Drawing.Point(12, 40);
            this.lblDisclaimer.Name = "lblDisclaimer";
            this.lblDisclaimer.Size = new System.Drawing.Size(360, 60);
            this.lblDisclaimer.TabIndex = 1;
            this.lblDisclaimer.Text = "The search results of this directory are third-party content provided by Google. " +
                "They are shown as Google returns them, and Google is responsible for them.";
            // 
            // cfgPoweredByGoogle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblDisclaimer);
            this.Controls.Add(this.picPoweredByGoogle);
            this.Name = "cfgPoweredByGoogle";
            this.Size = new System.Drawing.Size(384, 112);
            ((System.ComponentModel.ISupportInitialize)(this.picPoweredByGoogle)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox picPoweredByGoogle;
        private System.Windows.Forms.Label lblDisclaimer;
    }
}
