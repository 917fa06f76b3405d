// Stands in for the ObjectListView library's FormatRowEventArgs.
namespace BrightIdeasSoftware
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// One shown row: its model and the item that shows it, ready to be coloured.
    /// </summary>
    public class FormatRowEventArgs : EventArgs
    {
        public object Model { get; internal set; }

        public ListViewItem Item { get; internal set; }
    }
}
