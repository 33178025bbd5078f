namespace WizardControls
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Talrotro.OfficeTools.DataModel;

    /// <summary>
    /// Gives the model whose fields a list shows, at the time it is asked.
    /// </summary>
    public delegate ISelectedFieldsModel GetModelDelegate();

    /// <summary>
    /// A list whose items can be dragged to another place in it.
    /// </summary>
    public interface IReorderDropTarget
    {
        /// <summary>
        /// The list control.
        /// </summary>
        Control Control { get; }

        /// <summary>
        /// Raised when the user starts dragging an item; the event's Item is the item's index.
        /// </summary>
        event ItemDragEventHandler ItemDrag;

        /// <summary>
        /// The index an item dropped at the client point goes to.
        /// </summary>
        int IndexAt(Point clientPoint);

        Rectangle ItemBounds(int index);

        void MoveItem(int sourceIndex, int targetIndex);
    }

    /// <summary>
    /// A ListView as a reorder drop target.
    /// </summary>
    public class ListViewDropTarget : IReorderDropTarget
    {
        private readonly ListView _listView;

        public ListViewDropTarget(ListView listView)
        {
            _listView = listView;
            _listView.ItemDrag += (sender, e) => ItemDrag?.Invoke(sender, new ItemDragEventArgs(e.Button, ((ListViewItem)e.Item).Index));
        }

        public Control Control => _listView;

        public event ItemDragEventHandler ItemDrag;

        public int IndexAt(Point clientPoint)
        {
            ListViewItem item = _listView.GetItemAt(clientPoint.X, clientPoint.Y);
            return item != null ? item.Index : _listView.Items.Count - 1;
        }

        public Rectangle ItemBounds(int index)
        {
            return _listView.Items[index].Bounds;
        }

        public void MoveItem(int sourceIndex, int targetIndex)
        {
            ListViewItem item = _listView.Items[sourceIndex];
            _listView.Items.RemoveAt(sourceIndex);
            _listView.Items.Insert(targetIndex, item);
            item.Selected = true;
        }
    }

    /// <summary>
    /// Moves an item of a list, and its field in the list's model.
    /// </summary>
    public class ReorderTracker
    {
        private readonly GetModelDelegate _getModel;

        public ReorderTracker(IReorderDropTarget underlying, GetModelDelegate getModel)
        {
            Target = underlying;
            _getModel = getModel;
        }

        public IReorderDropTarget Target { get; }

        public virtual void MoveItem(int sourceIndex, int targetIndex)
        {
            if (sourceIndex == targetIndex)
                return;
            Target.MoveItem(sourceIndex, targetIndex);

            ISelectedFieldsModel model = _getModel();
            var fields = new List<IField>(model.Fields);
            IField field = fields[sourceIndex];
            fields.RemoveAt(sourceIndex);
            fields.Insert(targetIndex, field);
            model.Remove(model.Fields);
            foreach (IField each in fields)
                model.Add(each);
        }
    }

    /// <summary>
    /// Drags the items of a tracker's list within it: a line marks where the item goes, and the
    /// drop moves it there. Only its own drags are taken; other data dropped on the list is left
    /// to the list's other handlers.
    /// </summary>
    public class DragDropManager
    {
        private readonly ReorderTracker _tracker;
        private int _markedIndex = -1;

        public DragDropManager(ReorderTracker tracker)
        {
            _tracker = tracker;
            Control control = tracker.Target.Control;
            tracker.Target.ItemDrag += (sender, e) => control.DoDragDrop(new DraggedItem((int)e.Item), DragDropEffects.Move);
            control.DragOver += Control_DragOver;
            control.DragDrop += Control_DragDrop;
            control.DragLeave += (sender, e) => ClearMark();
        }

        /// <summary>
        /// The width of the widest item, which the drop line spans.
        /// </summary>
        public int LongestNodeLength { get; set; }

        private void Control_DragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(DraggedItem)))
                return;
            e.Effect = DragDropEffects.Move;
            int index = _tracker.Target.IndexAt(_tracker.Target.Control.PointToClient(new Point(e.X, e.Y)));
            if (index == _markedIndex || index < 0)
                return;
            ClearMark();
            _markedIndex = index;
            Rectangle bounds = _tracker.Target.ItemBounds(index);
            using (Graphics graphics = _tracker.Target.Control.CreateGraphics())
                graphics.DrawLine(SystemPens.Highlight, bounds.Left, bounds.Top, bounds.Left + LongestNodeLength, bounds.Top);
        }

        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(DraggedItem)))
                return;
            ClearMark();
            var dragged = (DraggedItem)e.Data.GetData(typeof(DraggedItem));
            int index = _tracker.Target.IndexAt(_tracker.Target.Control.PointToClient(new Point(e.X, e.Y)));
            if (index >= 0)
                _tracker.MoveItem(dragged.Index, index);
        }

        private void ClearMark()
        {
            if (_markedIndex >= 0)
                _tracker.Target.Control.Invalidate();
            _markedIndex = -1;
        }

        private class DraggedItem
        {
            public DraggedItem(int index)
            {
                Index = index;
            }

            public int Index { get; }
        }
    }
}
