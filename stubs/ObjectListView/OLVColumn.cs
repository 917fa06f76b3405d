// Stands in for the ObjectListView library's OLVColumn.
namespace BrightIdeasSoftware
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A column whose cells come from the row's model.
    /// </summary>
    public class OLVColumn : ColumnHeader
    {
        /// <summary>
        /// Name of the model property shown when there is no AspectGetter.
        /// </summary>
        public string AspectName { get; set; }

        /// <summary>
        /// Gives the cell's value for a model.
        /// </summary>
        public Func<object, object> AspectGetter { get; set; }

        /// <summary>
        /// Gives the Image of the row's first cell, or null.
        /// </summary>
        public Func<object, object> ImageGetter { get; set; }
    }
}
