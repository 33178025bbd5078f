namespace Talrotro.OfficeTools.FieldsSearchTool
{
    partial class ScenarioTab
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScenarioTab));
            this.listViewOverrides = new System.Windows.Forms.ListView();
            this.columnHeaderOverrides = new System.Windows.Forms.ColumnHeader();
            this.listViewReactives = new System.Windows.Forms.ListView();
            this.columnHeaderReactives = new System.Windows.Forms.ColumnHeader();
            this.treeViewScenarios = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // listViewOverrides
            // 
            this.listViewOverrides.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewOverrides.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderOverrides});
            this.listViewOverrides.ForeColor = System.Drawing.Color.Green;
            this.listViewOverrides.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(this.listViewOverrides, "listViewOverrides");
            this.listViewOverrides.Name = "listViewOverrides";
            this.listViewOverrides.ShowItemToolTips = true;
            this.listViewOverrides.UseCompatibleStateImageBehavior = false;
            this.listViewOverrides.View = System.Windows.Forms.View.Details;
            this.listViewOverrides.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewOverrides_MouseDoubleClick);
            this.listViewOverrides.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewOverrides_ItemSelectionChanged);
            // 
            // columnHeaderOverrides
            // 
            resources.ApplyResources(this.columnHeaderOverrides, "columnHeaderOverrides");
            // 
            // listViewReactives
            // 
            this.listViewReactives.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewReactives.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderReactives});
            this.listViewReactives.ForeColor = System.Drawing.Color.Red;
            this.listViewReactives.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            resources.ApplyResources(this.listViewReactives, "listViewReactives");
            this.listViewReactives.Name = "listViewReactives";
            this.listViewReactives.ShowItemToolTips = true;
            this.listViewReactives.UseCompatibleStateImageBehavior = false;
            this.listViewReactives.View = System.Windows.Forms.View.Details;
            this.listViewReactives.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewReactives_MouseDoubleClick);
            this.listViewReactives.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewReactives_ItemSelectionChanged);
            // 
            // columnHeaderReactives
            // 
            resources.ApplyResources(this.columnHeaderReactives, "columnHeaderReactives");
            // 
            // treeViewScenarios
            // 
            this.treeViewScenarios.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewScenarios.HideSelection = false;
            resources.ApplyResources(this.treeViewScenarios, "treeViewScenarios");
            this.treeViewScenarios.Name = "treeViewScenarios";
            this.treeViewScenarios.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewScenarios_AfterSelect);
            // 
            // ScenarioTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listViewOverrides);
            this.Controls.Add(this.listViewReactives);
            this.Controls.Add(this.treeViewScenarios);
            this.Name = "ScenarioTab";
            this.Load += new System.EventHandler(this.ScenarioTab_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListView listViewOverrides;
        private System.Windows.Forms.ListView listViewReactives;
        private System.Windows.Forms.TreeView treeViewScenarios;
        private System.Windows.Forms.ColumnHeader columnHeaderOverrides;
        private System.Windows.Forms.ColumnHeader columnHeaderReactives;
    }
}
