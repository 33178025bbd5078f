/*
 * Builds a fixed dialog whose combo offers the model's list names and also takes typed text. Each
 * text change reruns UpdateState, which enables OK only for a non-blank trimmed name and switches
 * the label between the texts for an existing list and a new one; the caller reads
 * SelectedFavorite after OK.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.DataModel;
    using Talrotro.OfficeTools.FieldsSearchTool.Properties;

    /// <summary>
    /// Asks for the favourite list to save the selected fields to: a new name, or one of the
    /// model's lists. OK needs a name.
    /// </summary>
    public class FavoriteFieldsDialog : Form
    {
        private readonly FavoriteFieldsModel _model;
        private readonly Label _label = new Label { AutoSize = true, Left = 12, Top = 12 };
        private readonly ComboBox _nameCombo = new ComboBox { Left = 12, Top = 36, Width = 296 };
        private readonly Button _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 152, Top = 72 };
        private readonly Button _cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 233, Top = 72 };

        public FavoriteFieldsDialog(FavoriteFieldsModel model, int numberOfFields)
        {
            _model = model;
            Text = string.Format("Add {0} field(s) to Favorites", numberOfFields);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(320, 108);
            // The names are copied once here, so a list added to the model while the dialog is
            // open is not offered, though UpdateState still checks the model itself.
            _nameCombo.Items.AddRange(model.CategoryNames.Cast<object>().ToArray());
            _nameCombo.TextChanged += (sender, e) => UpdateState();
            Controls.AddRange(new Control[] { _label, _nameCombo, _okButton, _cancelButton });
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
            // Run once here so that the empty combo starts with OK disabled and the label set.
            UpdateState();
        }

        /// <summary>
        /// The name of the list to save to.
        /// </summary>
        public string SelectedFavorite => _nameCombo.Text.Trim();

        private void UpdateState()
        {
            _okButton.Enabled = SelectedFavorite.Length > 0;
            // The names are the keys of the model's dictionary, so the match is case-sensitive:
            // "bonds" typed against a list "Bonds" counts as a new list.
            _label.Text = _model.CategoryNames.Contains(SelectedFavorite)
                ? Resources.FormatLabelSelectedFavorite
                : Resources.FormatLabelNewFavorite;
        }
    }
}
