namespace WizardControls
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// A list bound to a table that shows each row in three lines: its title in bold, its
    /// annotation and its description.
    /// </summary>
    public class PreviewList : ListBox
    {
        private int _lastTopIndex = -1;

        public PreviewList()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Raised when scrolling changes the top row.
        /// </summary>
        public event EventHandler TopIndexChanged;

        public string DisplayTitleMember { get; set; }

        public string DisplayAnnotationMember { get; set; }

        public string DisplayDescriptionMember { get; set; }

        /// <summary>
        /// The last row in view.
        /// </summary>
        public int BottomIndex => Math.Min(Items.Count, TopIndex + ClientSize.Height / ItemHeight) - 1;

        /// <summary>
        /// Keeps the top row and the selection when the bound table changes, as when the next page
        /// of rows comes in; rebuilding the items would otherwise scroll back to the first row.
        /// </summary>
        protected override void SetItemsCore(IList value)
        {
            int top = TopIndex;
            int[] selected = SelectedIndices.Cast<int>().ToArray();
            base.SetItemsCore(value);
            foreach (int index in selected.Where(i => i < Items.Count && !GetSelected(i)))
                SetSelected(index, true);
            if (top < Items.Count)
                TopIndex = top;
            // Mono can leave the last row in view counted from the first row; a fresh layout
            // counts it again from the top row and repaints.
            BeginUpdate();
            EndUpdate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Drawing follows every scroll, so the top row is compared here; the event is raised
            // once the drawing is done.
            if (TopIndex != _lastTopIndex && IsHandleCreated)
            {
                _lastTopIndex = TopIndex;
                BeginInvoke(new Action(() => TopIndexChanged?.Invoke(this, EventArgs.Empty)));
            }

            e.DrawBackground();
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            var row = Items[e.Index] as DataRowView;
            Color color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
            Rectangle bounds = e.Bounds;
            int lineHeight = bounds.Height / 3;
            var flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
            using (var bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, CellText(row, DisplayTitleMember), bold, new Rectangle(bounds.X + 2, bounds.Y, bounds.Width - 4, lineHeight), color, flags);
            TextRenderer.DrawText(e.Graphics, CellText(row, DisplayAnnotationMember), Font, new Rectangle(bounds.X + 2, bounds.Y + lineHeight, bounds.Width - 4, lineHeight), (e.State & DrawItemState.Selected) != 0 ? color : SystemColors.GrayText, flags);
            TextRenderer.DrawText(e.Graphics, CellText(row, DisplayDescriptionMember).Replace('\n', ' '), Font, new Rectangle(bounds.X + 2, bounds.Y + 2 * lineHeight, bounds.Width - 4, lineHeight), color, flags);
            e.DrawFocusRectangle();
        }

        private static string CellText(DataRowView row, string member)
        {
            return row == null || string.IsNullOrEmpty(member) ? string.Empty : Convert.ToString(row[member]);
        }
    }
}
