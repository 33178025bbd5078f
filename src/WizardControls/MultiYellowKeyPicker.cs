/*
 * Lays out two checked lists, asset classes above field types, each filled from a SortedList of
 * display text to search value with every entry checked. Setting a list copies it and rebuilds its
 * box; the Checked properties map the checked display texts back to their values. Any check change
 * raises MarketSectorsUpdated or FieldTypeUpdated, and SetAvailYellowKeysFieldTypesIfDiff replaces
 * both lists only when their contents changed.
 */
namespace WizardControls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.FieldsSearchTool.Properties;

    public delegate void MarketSectorsUpdatedEvent(object sender, EventArgs a);

    public delegate void FieldTypeUpdatedEvent(object sender, EventArgs a);

    /// <summary>
    /// Two check lists, the asset classes (yellow keys) and the field types (content filters), that
    /// filter a field search. Each list maps a display text to the value a search sends.
    /// </summary>
    public class MultiYellowKeyPicker : UserControl
    {
        private readonly CheckedListBox _yellowKeysList = new CheckedListBox();
        private readonly CheckedListBox _fieldTypesList = new CheckedListBox();
        private SortedList _availableYellowKeys = new SortedList();
        private SortedList _availableFieldTypes = new SortedList();

        public event MarketSectorsUpdatedEvent MarketSectorsUpdated;

        public event FieldTypeUpdatedEvent FieldTypeUpdated;

        public MultiYellowKeyPicker()
        {
            // The labels take their own height; the two lists split the rest 60 to 40.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4 };
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 60));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 40));
            layout.Controls.Add(new Label { Text = Resources.AssetClass, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            layout.Controls.Add(_yellowKeysList);
            layout.Controls.Add(new Label { Text = Resources.FieldType, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            layout.Controls.Add(_fieldTypesList);
            foreach (CheckedListBox list in new[] { _yellowKeysList, _fieldTypesList })
            {
                list.Dock = DockStyle.Fill;
                // CheckOnClick toggles an entry with one click rather than a select and then a
                // click; with IntegralHeight off the docked list fills its row exactly.
                list.CheckOnClick = true;
                list.IntegralHeight = false;
            }
            // ItemCheck fires before the box updates CheckedItems, so a handler that reads
            // CheckedYellowKeys at once still sees the state before the change.
            _yellowKeysList.ItemCheck += (sender, e) => MarketSectorsUpdated?.Invoke(this, EventArgs.Empty);
            _fieldTypesList.ItemCheck += (sender, e) => FieldTypeUpdated?.Invoke(this, EventArgs.Empty);
            Controls.Add(layout);
        }

        /// <summary>
        /// The asset classes offered, display text to value; null offers none.
        /// </summary>
        public SortedList AvailableYellowKeys
        {
            get { return _availableYellowKeys; }
            set { _availableYellowKeys = Fill(_yellowKeysList, value); }
        }

        /// <summary>
        /// The field types offered, display text to value; null offers none.
        /// </summary>
        public SortedList AvailableFieldTypes
        {
            get { return _availableFieldTypes; }
            set { _availableFieldTypes = Fill(_fieldTypesList, value); }
        }

        public SortedList CheckedYellowKeys => Checked(_yellowKeysList, _availableYellowKeys);

        public SortedList CheckedFieldTypes => Checked(_fieldTypesList, _availableFieldTypes);

        /// <summary>
        /// Offers the given lists, all checked, when they differ from those offered now.
        /// </summary>
        /// <returns>Whether they differed.</returns>
        public bool SetAvailYellowKeysFieldTypesIfDiff(SortedList fieldTypes, SortedList yellowKeys)
        {
            // Both lists must match for nothing to happen; on any difference both are refilled,
            // which checks every entry again and drops the user's unchecks.
            if (Same(fieldTypes, _availableFieldTypes) && Same(yellowKeys, _availableYellowKeys))
                return false;
            AvailableFieldTypes = fieldTypes;
            AvailableYellowKeys = yellowKeys;
            return true;
        }

        /// <summary>
        /// Checks every entry again.
        /// </summary>
        public void ResetFilters()
        {
            Fill(_yellowKeysList, _availableYellowKeys);
            Fill(_fieldTypesList, _availableFieldTypes);
        }

        private static SortedList Fill(CheckedListBox list, SortedList entries)
        {
            // The entries are copied so that later changes to the caller's list do not reach the
            // boxes; null becomes an empty list, so the getters never return null.
            entries = entries == null ? new SortedList() : new SortedList(entries);
            list.Items.Clear();
            foreach (DictionaryEntry entry in entries)
                list.Items.Add(entry.Key, true);
            return entries;
        }

        private static SortedList Checked(CheckedListBox list, SortedList available)
        {
            var checkedEntries = new SortedList();
            // CheckedItems holds the display texts; each is looked up in the stored copy to get
            // the value a search sends.
            foreach (object key in list.CheckedItems)
                checkedEntries.Add(key, available[key]);
            return checkedEntries;
        }

        private static bool Same(SortedList a, SortedList b)
        {
            // A null a counts as empty, while b is always a stored copy and never null; a null
            // list against an empty stored one is the same, so nothing is refilled.
            if ((a == null ? 0 : a.Count) != b.Count)
                return false;
            foreach (DictionaryEntry entry in b)
            {
                // Values are compared with object.Equals, so equal boxed values match; keys are
                // found by the SortedList's own comparer.
                if (!a.ContainsKey(entry.Key) || !Equals(a[entry.Key], entry.Value))
                    return false;
            }
            return true;
        }
    }
}
