namespace Talrotro.OfficeTools.UIProcess
{
    /// <summary>
    /// Receives the cell values of an imported range.
    /// </summary>
    public delegate void RangeImportedHandler(string[] values);

    /// <summary>
    /// A view that hosts a range picker.
    /// </summary>
    public interface IRangePicker
    {
    }

    /// <summary>
    /// Reads the values of a range of the host's workbook.
    /// </summary>
    public interface IRangePickerSelector
    {
        /// <summary>
        /// The range's cell values, row by row; throws ArgumentException for an address that is
        /// not a range.
        /// </summary>
        string[] GetRangeValues(string range);
    }

    /// <summary>
    /// Reads ranges for a data wizard's view through the host's range controller.
    /// </summary>
    public class DataWizardRangeSelector : IRangePickerSelector
    {
        private readonly RangeController _rangeController;
        private readonly string _viewName;

        public DataWizardRangeSelector(RangeController rangeController, string viewName)
        {
            _rangeController = rangeController;
            _viewName = viewName;
        }

        public string[] GetRangeValues(string range)
        {
            return _rangeController.GetRangeValues(_viewName, range);
        }
    }
}
