namespace Talrotro.OfficeTools.FieldsSearchTool
{
    partial class FieldsSearchTool
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldsSearchTool));
            this._applyButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._verticalRadioButton = new System.Windows.Forms.RadioButton();
            this._horizontalRadioButton = new System.Windows.Forms.RadioButton();
            this.ultraLabel1 = new System.Windows.Forms.Label();
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this._bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _applyButton
            // 
            resources.ApplyResources(this._applyButton, "_applyButton");
            this._applyButton.Name = "_applyButton";
            this._helpProvider.SetShowHelp(this._applyButton, ((bool)(resources.GetObject("_applyButton.ShowHelp"))));
            this._applyButton.Click += new System.EventHandler(this._applyButton_Click);
            // 
            // _closeButton
            // 
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.Name = "_closeButton";
            this._helpProvider.SetShowHelp(this._closeButton, ((bool)(resources.GetObject("_closeButton.ShowHelp"))));
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // _bottomPanel
            // 
            this._bottomPanel.BackColor = System.Drawing.Color.Transparent;
            this._bottomPanel.BackgroundImage = global::Talrotro.OfficeTools.FieldsSearchTool.Properties.Resources.SelectWizard_Background_Bottom;
            this._bottomPanel.Controls.Add(this._verticalRadioButton);
            this._bottomPanel.Controls.Add(this._horizontalRadioButton);
            this._bottomPanel.Controls.Add(this.ultraLabel1);
            this._bottomPanel.Controls.Add(this._closeButton);
            this._bottomPanel.Controls.Add(this._applyButton);
            resources.ApplyResources(this._bottomPanel, "_bottomPanel");
            this._bottomPanel.Name = "_bottomPanel";
            this._helpProvider.SetShowHelp(this._bottomPanel, ((bool)(resources.GetObject("_bottomPanel.ShowHelp"))));
            // 
            // _verticalRadioButton
            // 
            resources.ApplyResources(this._verticalRadioButton, "_verticalRadioButton");
            this._verticalRadioButton.Name = "_verticalRadioButton";
            this._helpProvider.SetShowHelp(this._verticalRadioButton, ((bool)(resources.GetObject("_verticalRadioButton.ShowHelp"))));
            this._verticalRadioButton.TabStop = true;
            this._verticalRadioButton.UseVisualStyleBackColor = true;
            // 
            // _horizontalRadioButton
            // 
            resources.ApplyResources(this._horizontalRadioButton, "_horizontalRadioButton");
            this._horizontalRadioButton.Name = "_horizontalRadioButton";
            this._helpProvider.SetShowHelp(this._horizontalRadioButton, ((bool)(resources.GetObject("_horizontalRadioButton.ShowHelp"))));
            this._horizontalRadioButton.TabStop = true;
            this._horizontalRadioButton.UseVisualStyleBackColor = true;
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            this.ultraLabel1.Name = "ultraLabel1";
            this._helpProvider.SetShowHelp(this.ultraLabel1, ((bool)(resources.GetObject("ultraLabel1.ShowHelp"))));
            // 
            // FieldsSearchTool
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._closeButton;
            this.Controls.Add(this._bottomPanel);
            this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "FieldsSearchTool";
            this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.FieldsSearchTool_Load);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.FieldsSearchTool_HelpButtonClicked);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FieldsSearchTool_FormClosed);
            this._bottomPanel.ResumeLayout(false);
            this._bottomPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
