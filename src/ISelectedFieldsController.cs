using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.FieldsSearchTool
{
    /// <summary>
    /// Control panel to display selected field status.
    /// </summary>
    public interface ISelectedFieldsController
    {
        /// <summary>
        /// Field Controller status/control panel.
        /// </summary>
        System.Windows.Forms.Label Label { get; }

        /// <summary>
        /// Current control panel selection control.
        /// </summary>
        System.Windows.Forms.Control Control { get; }

        /// <summary>
        /// (set) Client sets the DataModel. Must inherit ISelectedFieldsModel.
        /// </summary>
        ISelectedFieldsModel Model { set; }

        /// <summary>
        /// Control that serves as a drop target.
        /// </summary>
        Control DropTarget { get; }

        /// <summary>
        /// Client sets the DataModel. Must inherit IChartsModel.
        /// </summary>
        IChartsModel ChartsModel { get; set; }

        /// <summary>
        /// Add field to the selected fields.
        /// </summary>
        /// <param name="field">Selected field like "PX_LAST". Field.FieldID defines the field.</param>
        void Add(IField field);

        /// <summary>
        /// Remove selected fields.
        /// </summary>
        void RemoveSelected();

        /// <summary>
        /// Remove all fields.
        /// </summary>
        void RemoveAll();
    }
}
