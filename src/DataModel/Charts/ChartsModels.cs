namespace Talrotro.OfficeTools.DataModel.Charts
{
    using System.Collections.Generic;
    using System.Linq;
    using Talrotro.Util.Api.DataTypes;

    /// <summary>
    /// The chart a chart wizard is building, as the wizard hands it to the field selection.
    /// </summary>
    public interface IChartsModel
    {
    }

    /// <summary>
    /// A chart with fields per security (or per pair of securities).
    /// </summary>
    public interface IMultiSecurityDefinitionItemsModel : IChartsModel
    {
        MultiSecurityDefinitionItems MultiSecurityDefinitionItems { get; }
    }

    /// <summary>
    /// The standard chart periods; their numbers line up with MultiSecurityNoSpreadRatioChartsModel.Period.
    /// </summary>
    public enum ChartPeriod
    {
        PD1,
        PW1,
        PM1,
        PM3,
        PM6,
        PY1,
        PY5
    }

    /// <summary>
    /// One security, or pair of securities, of a chart and the fields drawn for it: one data line
    /// each.
    /// </summary>
    public class MultiSecurityDefinitionItem
    {
        public MultiSecurityDefinitionItem(Security security1, Security security2 = null)
        {
            Security1 = security1;
            Security2 = security2;
        }

        public Security Security1 { get; }

        public Security Security2 { get; }

        public List<IField> Fields { get; } = new List<IField>();

        public void AddField(IField field)
        {
            Fields.Add(field);
        }

        public void AddFields(IEnumerable<IField> fields)
        {
            Fields.AddRange(fields.ToList());
        }

        public void RemoveFields(IField[] fields)
        {
            foreach (IField field in fields)
                Fields.Remove(field);
        }

        public void ClearFields()
        {
            Fields.Clear();
        }
    }

    public class MultiSecurityDefinitionItems : List<MultiSecurityDefinitionItem>
    {
        /// <summary>
        /// The data lines of all items together.
        /// </summary>
        public int FieldsCount => this.Sum(item => item.Fields.Count);
    }

    public class MultipleSecurityChartsModel : IMultiSecurityDefinitionItemsModel
    {
        public MultiSecurityDefinitionItems MultiSecurityDefinitionItems { get; } = new MultiSecurityDefinitionItems();
    }

    /// <summary>
    /// The spread or ratio of two securities. The selection lists the pair of the first item and
    /// keeps each security's fields in the item at its place in that list, so the pair goes in the
    /// first item and the second security has an item of its own.
    /// </summary>
    public class TwoSecuritySpreadRatioModel : IMultiSecurityDefinitionItemsModel
    {
        public TwoSecuritySpreadRatioModel(Security security1, Security security2)
        {
            MultiSecurityDefinitionItems.Add(new MultiSecurityDefinitionItem(security1, security2));
            MultiSecurityDefinitionItems.Add(new MultiSecurityDefinitionItem(security2));
        }

        public MultiSecurityDefinitionItems MultiSecurityDefinitionItems { get; } = new MultiSecurityDefinitionItems();
    }

    public class MultiSecurityNoSpreadRatioChartsModel : IMultiSecurityDefinitionItemsModel
    {
        /// <summary>
        /// The chart periods; those past M6 (ChartPeriod.PM6), custom ranges among them, are
        /// longer than six months.
        /// </summary>
        public enum Period
        {
            D1,
            W1,
            M1,
            M3,
            M6,
            Y1,
            Y5,
            CUSTOM_RANGE_INTRADAY_DAYS,
            CUSTOM_RANGE_TICK_DAYS
        }

        public MultiSecurityDefinitionItems MultiSecurityDefinitionItems { get; } = new MultiSecurityDefinitionItems();

        public Period ChartPeriod { get; set; }

        /// <summary>
        /// The sheet range the chart's fields were imported from.
        /// </summary>
        public string FieldLinkedCellRange { get; set; }
    }
}
