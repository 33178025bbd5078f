/*
 * These xUnit tests drive FieldSelectionControl the way host wizards use it: importing mnemonics
 * from a spreadsheet range, and a chart mode that keeps fields separately for each security of a
 * chart model. Each test builds the control through Wizard. Wizard writes a four-line sheet, runs
 * an optional hook, and then on Load calls GetBusinessModel, ResetUI and InitializeController in
 * that order. Tests then work the control's private child controls by their field names. They
 * check the chart model through the compact Items string and the visible field list through Shown.
 * Field lookups finish later, so results are awaited with WaitFor or WaitForTree.
 */
namespace Talrotro.OfficeTools.FieldsSearchTool.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Talrotro.Api.FieldsProxy;
    using Talrotro.OfficeTools.DataModel;
    using Talrotro.OfficeTools.DataModel.Charts;
    using Talrotro.OfficeTools.UIProcess;
    using Talrotro.Util.Api.DataTypes;
    using WizardControls;
    using Xunit;
    using Period = Talrotro.OfficeTools.DataModel.Charts.MultiSecurityNoSpreadRatioChartsModel.Period;

    /// <summary>
    /// FieldSelectionControl as the other wizards host it: spreadsheet import and chart mode.
    /// </summary>
    public class WizardTests : UiTest
    {
        /// <summary>
        /// Items keeps only the first word of a security's display name, so Bond shows up there as
        /// T.
        /// </summary>
        private static readonly Security Ibm = new Security("IBM US Equity", "IBM");
        private static readonly Security Vod = new Security("VOD LN Equity", "VOD");
        private static readonly Security Bond = new Security("T 2 05/15/34 Govt", "T 2 34");
        private static readonly Security EurUsd = new Security("EURUSD Curncy", "EURUSD");

        [Fact]
        public void ImportAddsRangeFieldsWithoutHeaderAndLooksThemUp()
        {
            FieldSelectionControl view = Wizard();
            Import(view, "A1:A4");
            // The A1:A4 range holds four cells. The "Fields" header is dropped and the lowercase
            // entries come back upper-cased in sheet order.
            Assert.Equal(new[] { "PX_LAST", "PX_OPEN", "VOLUME" }, view.SelectedFields.Select(f => f.Mnemonic));
            // Fields are added before their lookup completes, so this polls until every entry has
            // been replaced by a looked-up FieldInfoField.
            WaitFor(() => view.SelectedFields.All(f => f is FieldInfoField));
            // Index 1 is PX_OPEN, the second imported field.
            Assert.Equal("Open Price", view.SelectedFields[1].Description);
        }

        [Fact]
        public void InvalidRangeShowsErrorAndAddsNothing()
        {
            FieldSelectionControl view = Wizard();
            Import(view, "hello");
            // "hello" does not parse as a range, so the picker carries a non-empty error.
            Assert.NotEqual("", ((ErrorProvider)Get(view, "_errorProvider")).GetError(Find<RangePicker>(view, "_rangePicker")));
            Assert.Empty(view.SelectedFields);
        }

        [Fact]
        public void SwitchingSourceBackShowsFieldsPanel()
        {
            FieldSelectionControl view = Wizard();
            var source = Find<ComboBox>(view, "_fieldsSourceDropList");
            // Index 1 is the spreadsheet source, the same choice Import makes.
            source.SelectedIndex = 1;
            Assert.True(Find<Panel>(view, "_spreadsheetPanel").Visible);
            source.SelectedIndex = 0;
            Assert.True(Find<TalrotroFieldsControl>(view, "talrotroFieldsControl").Visible);
            Assert.False(Find<Panel>(view, "_spreadsheetPanel").Visible);
        }

        [Fact]
        public void MultipleSecurityChartKeepsFieldsPerSecurity()
        {
            // The third item pairs two securities. The combo joins their names with "|", but Items
            // shows only the first, T.
            var chart = Chart(new MultipleSecurityChartsModel(), Item(Ibm), Item(Vod), new MultiSecurityDefinitionItem(Bond, EurUsd));
            FieldSelectionControl view = Wizard(chart);
            Assert.Equal(new[] { "IBM", "VOD", "T 2 34|EURUSD" }, Securities(view));

            // With assign-to-all still on, one add reaches every item in the chart.
            Add(view, "PX_LAST");
            Assert.Equal("IBM:PX_LAST VOD:PX_LAST T:PX_LAST", Items(chart));
            Find<CheckBox>(view, "checkBoxAssignToAll").Checked = false;
            // Index 1 is VOD; from now on adds touch only the shown security.
            Choose(view, 1);
            Add(view, "PX_OPEN");
            Assert.Equal("IBM:PX_LAST VOD:PX_LAST,PX_OPEN T:PX_LAST", Items(chart));
            Choose(view, 0);
            Assert.Equal("PX_LAST", Shown(view));
            Choose(view, 1);
            Assert.Equal("PX_LAST,PX_OPEN", Shown(view));

            // Remove all clears every item, not just the shown VOD, even with assign-to-all off.
            Find<Button>(view, "_removeAllButton").PerformClick();
            Assert.Equal("IBM: VOD: T:", Items(chart));
            Choose(view, 0);
            Assert.Equal("", Shown(view));
        }

        [Fact]
        public void AddPastTwentyDataLinesShowsErrorAndAddsNothing()
        {
            var chart = Chart(new MultipleSecurityChartsModel(), Item(Ibm), Item(Vod));
            FieldSelectionControl view = Wizard(chart);
            // Eleven fields on two securities would need 22 data lines. The count stops at 20 and
            // CPN, the eleventh field, is not added.
            Add(view, "PX_LAST", "PX_OPEN", "PX_HIGH", "PX_LOW", "PX_BID", "PX_ASK", "PX_MID", "VOLUME", "VWAP", "PX_SETTLE", "CPN");
            Assert.Equal(20, chart.MultiSecurityDefinitionItems.FieldsCount);
            Assert.DoesNotContain("CPN", Shown(view));
            var combo = Find<ComboBox>(view, "comboBoxSecurityItems");
            // The limit error sits on the tree control's own error provider, attached to the
            // security combo, not on the view's _errorProvider.
            var errors = (ErrorProvider)Get(Find<SelectedFieldsTreeControl>(view, "selectedFieldsTreeControl1"), "_errorProvider");
            Assert.Equal("Exceeded maximum number of datalines (20).", errors.GetError(combo));
            // Clearing the fields also clears the limit error.
            Find<Button>(view, "_removeAllButton").PerformClick();
            Assert.Equal("", errors.GetError(combo));
        }

        [Fact]
        public void RemoveTrimsTheChartItemsOfTheShownSecurityOrOfAll()
        {
            var chart = Chart(new MultipleSecurityChartsModel(), Item(Ibm), Item(Vod));
            FieldSelectionControl view = Wizard(chart);
            Add(view, "PX_LAST", "PX_OPEN", "VOLUME");
            // Assign-to-all is on, so VOLUME is removed from both items.
            Remove(view, "VOLUME");
            Assert.Equal("IBM:PX_LAST,PX_OPEN VOD:PX_LAST,PX_OPEN", Items(chart));
            Find<CheckBox>(view, "checkBoxAssignToAll").Checked = false;
            // With assign-to-all off, only the shown security, IBM at index 0, loses PX_OPEN.
            Remove(view, "PX_OPEN");
            Assert.Equal("IBM:PX_LAST VOD:PX_LAST,PX_OPEN", Items(chart));
            // In single-field mode the removal still trims only IBM, leaving its list and the
            // shown list empty while VOD keeps both fields.
            view.SingleFieldSelectionMode = true;
            Remove(view, "PX_LAST");
            Assert.Equal("", Shown(view));
            Assert.Equal("IBM: VOD:PX_LAST,PX_OPEN", Items(chart));
        }

        [Fact]
        public void NoSpreadChartLoadsEachSecurityFieldsAndLinksImportRange()
        {
            // A chart model with no items gives an empty security combo.
            Assert.Empty(Securities(Wizard(new MultiSecurityNoSpreadRatioChartsModel())));
            var chart = Chart(new MultiSecurityNoSpreadRatioChartsModel(), Item(Ibm, "PX_LAST", "VOLUME"), Item(Vod, "PX_LAST", "VOLUME"));
            // The first item's fields are passed as the initial selection, so IBM's list shows
            // them at start.
            FieldSelectionControl view = Wizard(chart, chart.MultiSecurityDefinitionItems[0].Fields.ToArray());
            Assert.Equal(new[] { "IBM", "VOD" }, Securities(view));
            Assert.Equal("PX_LAST,VOLUME", Shown(view));
            Find<CheckBox>(view, "checkBoxAssignToAll").Checked = false;
            Choose(view, 1);
            Assert.Equal("PX_LAST,VOLUME", Shown(view));

            // With VOD shown and assign-to-all off, only VOD gains the one missing field, PX_OPEN.
            // PX_LAST and VOLUME are not added twice, and the range text is stored on the chart.
            Import(view, "A1:A4");
            Assert.Equal("IBM:PX_LAST,VOLUME VOD:PX_LAST,VOLUME,PX_OPEN", Items(chart));
            Assert.Equal("A1:A4", chart.FieldLinkedCellRange);
        }

        [Fact]
        public void LongPeriodSetsCustomizationIdSentOnMultipleSecuritiesPathWithRealTime()
        {
            // Each chart period is paired with the ChartsCustomizationId it should set; M6 sets
            // none.
            foreach (var (period, id) in new[] { (Period.M6, null), (Period.Y1, "MultipleSecurityChartIntraday"), (Period.CUSTOM_RANGE_TICK_DAYS, "MultipleSecurityChartTick") })
            {
                // The control is never shown; GetBusinessModel alone sets the id.
                using (var unshown = new FieldSelectionControl(false))
                {
                    unshown.GetBusinessModel(ContentFilters(), YellowKeys(), new IField[0], NoSpread(period));
                    Assert.Equal(id, Find<TalrotroFieldsControl>(unshown, "talrotroFieldsControl").ChartsCustomizationId);
                }
            }

            // The wizard's own lists offer no "RealTime" field type, so with them no id is sent.
            var specs = new List<BaseSearchSpecification>();
            // A copy of the wizard lists plus a "RealTime" entry, the case where an id is sent.
            SortedList withRealTime = ContentFilters();
            withRealTime.Add("RealTime", ContentFilter.ADVANCEDSEARCH.ToString());
            FieldSelectionControl view = Wizard(NoSpread(Period.CUSTOM_RANGE_TICK_DAYS), null, withRealTime, v =>
            {
                v.WizardPath = TalrotroFieldsControl.WIZARD_PATH.MutipleSecuritiesChart;
                // Each search spec is recorded as it starts, whether it arrives as a category
                // search or a fields search. The hook runs in Wizard before Load, so it catches
                // the first search.
                RecordSearches(v, spec => specs.Add((spec as CategorySearchSpecification)?.BaseSearchSpec ?? ((FieldsSearchSpecification)spec).BaseSearchSpec));
            });
            // First search: multiple-securities path, RealTime offered, tick period, so the tick
            // id is sent.
            Assert.Equal("MultipleSecurityChartTick", specs.Last().customizationId);
            // Without RealTime in the filters, the next search carries no id.
            view.SetNewFilters(ContentFilters(), YellowKeys());
            WaitForTree(view);
            Assert.Null(specs.Last().customizationId);
            // On the single-security path no id is sent even when RealTime is back in the filters.
            view.WizardPath = TalrotroFieldsControl.WIZARD_PATH.SingleSecurityChart;
            view.SetNewFilters(withRealTime, YellowKeys());
            WaitForTree(view);
            Assert.Null(specs.Last().customizationId);
            // One search from setup and one for each SetNewFilters call.
            Assert.Equal(3, specs.Count);
        }

        [Fact]
        public void TwoSecurityChartListsBothNamesAndKeepsEachOnesFields()
        {
            var chart = new TwoSecuritySpreadRatioModel(Ibm, Vod);
            FieldSelectionControl view = Wizard(chart);
            // This model lists each security by its full name, unlike the multiple-security chart.
            Assert.Equal(new[] { "IBM US Equity", "VOD LN Equity" }, Securities(view));
            Find<CheckBox>(view, "checkBoxAssignToAll").Checked = false;
            Choose(view, 1);
            Add(view, "PX_LAST");
            // IBM stays empty because the field went only to the chosen VOD.
            Assert.Equal("IBM: VOD:PX_LAST", Items(chart));
        }

        /// <summary>
        /// The control set up as a wizard does, with filter lists built as FieldsSearchTool_Load
        /// builds them and a sheet holding Fields, px_last, px_open, volume in A1:A4.
        /// </summary>
        private FieldSelectionControl Wizard(IChartsModel chart = null, IField[] fields = null, SortedList contentFilter = null, Action<FieldSelectionControl> before = null)
        {
            // The sheet is rewritten on every call, so each test reads the same four cells
            // regardless of earlier tests.
            Directory.CreateDirectory(FavoritesDir);
            string sheet = Path.Combine(FavoritesDir, "sheet.csv");
            File.WriteAllLines(sheet, new[] { "Fields", "px_last", "px_open", "volume" });
            var view = new FieldSelectionControl(false);
            // The hook runs before any setup, so anything it installs sees the lookups that setup
            // starts.
            before?.Invoke(view);
            contentFilter = contentFilter ?? ContentFilters();
            // Set up once the control has its window, as FieldsSearchTool_Load does, so that the
            // answers to the lookups this starts are marshalled to the UI thread.
            view.Load += (sender, e) =>
            {
                // The chart overload is used only when a chart is given; fields default to an
                // empty array.
                if (chart == null)
                    view.GetBusinessModel(contentFilter, YellowKeys(), fields ?? new IField[0]);
                else
                    view.GetBusinessModel(contentFilter, YellowKeys(), fields ?? new IField[0], chart);
                // ResetUI and the range controller follow GetBusinessModel, matching the order
                // FieldsSearchTool_Load uses.
                view.ResetUI(contentFilter, YellowKeys());
                view.InitializeController(new RangeController(sheet), "view");
            };
            return Host(view);
        }

        /// <summary>
        /// A no-spread chart with a single IBM item and the given period, used for the
        /// customization-id checks.
        /// </summary>
        private static MultiSecurityNoSpreadRatioChartsModel NoSpread(Period period) =>
            Chart(new MultiSecurityNoSpreadRatioChartsModel { ChartPeriod = period }, Item(Ibm));

        private static MultiSecurityDefinitionItem Item(Security security, params string[] mnemonics)
        {
            var item = new MultiSecurityDefinitionItem(security);
            item.AddFields(Fields(mnemonics));
            return item;
        }

        /// <summary>
        /// Wraps each mnemonic as a field that has not yet been looked up.
        /// </summary>
        private static IField[] Fields(string[] mnemonics) => mnemonics.Select(m => (IField)new MnemonicOnlyField(m)).ToArray();

        /// <summary>
        /// Generic so callers keep the concrete model type for later asserts, such as
        /// FieldLinkedCellRange.
        /// </summary>
        private static T Chart<T>(T chart, params MultiSecurityDefinitionItem[] items) where T : IMultiSecurityDefinitionItemsModel
        {
            chart.MultiSecurityDefinitionItems.AddRange(items);
            return chart;
        }

        private static void Import(FieldSelectionControl view, string range)
        {
            // Index 1 switches the source to the spreadsheet panel before the range is set and
            // imported.
            Find<ComboBox>(view, "_fieldsSourceDropList").SelectedIndex = 1;
            Find<RangePicker>(view, "_rangePicker").Range = range;
            Find<Button>(view, "_importButton").PerformClick();
        }

        /// <summary>
        /// Adds the fields as the Add button does once it has picked them.
        /// </summary>
        private static void Add(FieldSelectionControl view, params string[] mnemonics)
        {
            // NotifyAddFields is invoked by name, skipping the field picker UI.
            Call(Find<TalrotroFieldsControl>(view, "talrotroFieldsControl"), "NotifyAddFields", new object[] { Fields(mnemonics) });
        }

        private static void Remove(FieldSelectionControl view, string mnemonic)
        {
            // Selects exactly the item named by the mnemonic and deselects all others before
            // Remove is pressed.
            foreach (ListViewItem item in Find<ListView>(view, "treeControl").Items)
                item.Selected = item.Name == mnemonic;
            Find<Button>(view, "_removeButton").PerformClick();
        }

        private static void Choose(FieldSelectionControl view, int index)
        {
            var combo = Find<ComboBox>(view, "comboBoxSecurityItems");
            combo.SelectedIndex = index;
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
            // handler is called directly, as a user pick would trigger it.
            Call(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        /// <summary>
        /// The list item names joined with commas; this is an empty string when the list is empty.
        /// </summary>
        private static string Shown(FieldSelectionControl view) =>
            string.Join(",", Find<ListView>(view, "treeControl").Items.Cast<ListViewItem>().Select(i => i.Name));

        private static IEnumerable<string> Securities(FieldSelectionControl view) =>
            Find<ComboBox>(view, "comboBoxSecurityItems").Items.Cast<string>();

        /// <summary>
        /// Each chart item as "first word of its security:its mnemonics".
        /// </summary>
        private static string Items(IMultiSecurityDefinitionItemsModel chart) => string.Join(" ", chart.MultiSecurityDefinitionItems.Select(i =>
            i.Security1.DisplayName.Split(' ')[0] + ":" + string.Join(",", i.Fields.Select(f => f.Mnemonic))));
    }
}
