/*
 * List filter that keeps every group and hides properties whose value is null, empty or
 * whitespace.
 */
namespace WelmeTec
{
    using BrightIdeasSoftware;

    internal class PropertyUsedFilter : IModelFilter
    {
        public bool Filter(object modelObject)
        {
            if (modelObject is PropertyNameGroup) return true;
            return !string.IsNullOrWhiteSpace((modelObject as PropertyNameValue).PropertyValue);
        }
    }
}
