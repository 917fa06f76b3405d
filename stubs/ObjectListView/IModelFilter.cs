// Stands in for the ObjectListView library's IModelFilter.
namespace BrightIdeasSoftware
{
    /// <summary>
    /// Decides which models a list shows.
    /// </summary>
    public interface IModelFilter
    {
        /// <summary>
        /// True when the model's row is shown.
        /// </summary>
        bool Filter(object modelObject);
    }
}
