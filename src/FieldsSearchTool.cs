/*
 * Hosts a FieldSelectionControl in a tool form. When the form loads, it builds the content-filter
 * and yellow-key lists the control uses. Apply turns the selected fields into mnemonics, puts
 * "Horizontal" or "Vertical" first, and sends the list to the client through AsyncInvokeAction.
 * The form paints its own tiled background in two bands, and it releases those brushes when it
 * closes.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Talrotro.Api.FieldsProxy;
    using Talrotro.Api.Metadata;
    using Talrotro.OfficeTools.CLRHost;
    using Talrotro.OfficeTools.DataModel;
    using Talrotro.OfficeTools.FieldsSearchTool.Properties;
    using Talrotro.OfficeTools.Help;

    public partial class FieldsSearchTool : ToolBase, IAsyncInvokeReturn
    {
        #region Private Fields

        private Button _closeButton;
        private Button _applyButton;
        private Panel _bottomPanel;
        private Label ultraLabel1;
        private HelpProvider _helpProvider;
        private readonly string _helpKeyword;
        private RadioButton _verticalRadioButton;
        private RadioButton _horizontalRadioButton;
        private TextureBrush backBrushTop;
        private TextureBrush backBrushBottom;
        /// <summary>
        /// Created in the constructor instead of by InitializeComponent, and added to Controls
        /// there.
        /// </summary>
        private FieldSelectionControl _fieldsSearchView;

        #endregion

        #region Constructors

        public FieldsSearchTool()
        {
            InitializeComponent();

            // Set after InitializeComponent so it overrides any font the form's resources applied.
            Font=new Font("Microsoft Sans Serif", 8.25F);

            _horizontalRadioButton.Checked = true;

            _fieldsSearchView = new FieldSelectionControl(true);
            _fieldsSearchView.Name = "_fieldsSearchView";
            _fieldsSearchView.TabIndex = 0;
            _fieldsSearchView.BackColor = Color.Transparent;
            _fieldsSearchView.Visible = true;
            Controls.Add(_fieldsSearchView);

            _helpProvider.HelpNamespace = LocalizationOperations.HelpFileName;
            // Read once here and reused whenever the help button is clicked.
            _helpKeyword = _helpProvider.GetHelpKeyword(this);

            backBrushTop = new TextureBrush(Talrotro.OfficeTools.FieldsSearchTool.Properties.Resources.Background_Top,
                System.Drawing.Drawing2D.WrapMode.Tile);
            backBrushBottom = new TextureBrush(
             Talrotro.OfficeTools.FieldsSearchTool.Properties.Resources.SelectWizard_Background_Bottom,
                System.Drawing.Drawing2D.WrapMode.Tile);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tiles the top image over the client area above the bottom panel and the bottom image
        /// over the panel. For example, a 400-high client with a 60-high panel gives a 340-high top
        /// band. Both fills are clipped to the invalidated rectangle. Until the brushes exist,
        /// default painting is used.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (backBrushTop != null)
            {
                Rectangle rectOthers = this.ClientRectangle;

                rectOthers.Height -= _bottomPanel.Height;

                e.Graphics.FillRectangle(backBrushTop, Rectangle.Intersect(e.ClipRectangle, rectOthers));
                e.Graphics.FillRectangle(backBrushBottom, Rectangle.Intersect(e.ClipRectangle, _bottomPanel.Bounds));

            }
            else
                base.OnPaintBackground(e);
        }
        #endregion

        #region IAsyncInvokeReturn Members

        /// <summary>
        /// Required by IAsyncInvokeReturn; the tool sends results but expects no reply.
        /// </summary>
        public void AsyncInvokeActionReturned(string[] parameters)
        {
            //no function used for this tool
        }

        #endregion

        /// <summary>
        /// Does nothing when no field is selected. Otherwise the orientation goes first, e.g.
        /// ["Vertical", mnemonic1, mnemonic2].
        /// </summary>
        private void _applyButton_Click(object sender, EventArgs e)
        {
            var selectedFields = _fieldsSearchView.SelectedFields;
            if (selectedFields.Length > 0)
            {
                var selectedFieldsReturn = FieldList.BuildMnemonicList(selectedFields);
                string type;
                if (_horizontalRadioButton.Checked)
                {
                    type = "Horizontal";

                }
                else
                {
                    type = "Vertical";
                }
                selectedFieldsReturn.Insert(0, type);
                _client.AsyncInvokeAction(this, selectedFieldsReturn.ToArray());
            }
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Each SortedList maps a display text to the same text and keeps entries ordered by key.
        /// Add throws on a repeated key, so the yellow-key names must be distinct.
        /// </summary>
        private void FieldsSearchTool_Load(object sender, EventArgs e)
        {

            // Filters
            var contentFilterDisplayMap = new System.Collections.SortedList();
            contentFilterDisplayMap.Add(ContentFilter.ADVANCEDSEARCH.ToString(),
                                        ContentFilter.ADVANCEDSEARCH.ToString());
            contentFilterDisplayMap.Add(ContentFilter.BQUANT.ToString(),
                                        ContentFilter.BQUANT.ToString());
            contentFilterDisplayMap.Add(ContentFilter.BQL.ToString(),
                                        ContentFilter.BQL.ToString());
            contentFilterDisplayMap.Add(ContentFilter.CALC.ToString(),
                                        ContentFilter.CALC.ToString());

            // The length check keeps a single-element _parameters from being indexed past its end.
            // The two extra filters are added only when the second parameter is "3".
            if (_parameters.Length > 1 && _parameters[1] == "3")
            {
                contentFilterDisplayMap.Add(ContentFilter.BGURUIND.ToString(),
                                        ContentFilter.BGURUIND.ToString());
                contentFilterDisplayMap.Add(ContentFilter.BGURUTOP.ToString(),
                                        ContentFilter.BGURUTOP.ToString());
            }

            // Yellow Keys
            var ykDisplayMap = new System.Collections.SortedList();
            foreach (string yellowKey in YellowKeyListAdapter.ToStringArray(YellowKeyListAdapter.AllStandard))
            {
                ykDisplayMap.Add(yellowKey, yellowKey);
            }

            // Starts the control with an empty field array, then resets its filter UI from the
            // same two maps.
            _fieldsSearchView.GetBusinessModel(contentFilterDisplayMap, ykDisplayMap, new IField[0]);
            _fieldsSearchView.ResetUI(contentFilterDisplayMap, ykDisplayMap);
            _fieldsSearchView.NumberOfFieldTypesShown = 2; // Overrides / Reactives
        }

        private void FieldsSearchTool_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            TalrotroHelp.TalrotroHelpInstance.ShowHelp(_helpProvider.HelpNamespace, _helpKeyword);
            // Cancelling stops the form's default help-button handling after the help topic is
            // shown.
            e.Cancel = true;
        }

        /// <summary>
        /// Releases the two texture brushes created in the constructor.
        /// </summary>
        private void FieldsSearchTool_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (backBrushTop != null)
            {
                backBrushTop.Dispose();
            }
            if (backBrushBottom != null)
            {
                backBrushBottom.Dispose();
            }
        }

    }
}
