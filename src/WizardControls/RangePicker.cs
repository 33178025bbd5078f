namespace WizardControls
{
    using System;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.UIProcess;

    /// <summary>
    /// A box where the address of a range of the host's workbook is typed, such as A1:A10, and
    /// the import of that range's values.
    /// </summary>
    public class RangePicker : UserControl
    {
        private const string MSG_INVALID_RANGE = "Enter a range that holds values, such as A1:A10.";

        private readonly TextBox _rangeText = new TextBox { Dock = DockStyle.Fill };
        private IRangePickerSelector _selector;
        private ErrorProvider _errorProvider;

        public RangePicker()
        {
            Controls.Add(_rangeText);
            Height = _rangeText.Height;
        }

        public string Range
        {
            get { return _rangeText.Text; }
            set { _rangeText.Text = value; }
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get { return Range; }
            set { Range = Convert.ToString(value); }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        /// <summary>
        /// Keeps the selector that reads ranges and the view's error provider; the view that hosts
        /// the picker and its panel are not needed here.
        /// </summary>
        public void Init(IRangePickerSelector selector, IRangePicker host, Control parent, ErrorProvider errorProvider)
        {
            _selector = selector;
            _errorProvider = errorProvider;
        }

        /// <summary>
        /// Hands the range's values to the handler; an empty or invalid range shows an error on
        /// the picker instead.
        /// </summary>
        public void HostImportButton_Click(RangeImportedHandler handler)
        {
            _errorProvider.SetError(this, string.Empty);
            string[] values = null;
            try
            {
                if (Range.Trim().Length > 0)
                    values = _selector.GetRangeValues(Range);
            }
            catch (ArgumentException)
            {
            }
            if (values == null || Array.TrueForAll(values, value => value.Length == 0))
            {
                _errorProvider.SetError(this, MSG_INVALID_RANGE);
                return;
            }
            handler(values);
        }
    }
}
