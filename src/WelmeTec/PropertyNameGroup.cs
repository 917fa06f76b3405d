/*
 * Grouping node for a property list: a PropertyNameValue whose name is the group title and which
 * holds child entries.
 */
namespace WelmeTec
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class PropertyNameGroup : PropertyNameValue
    {
        /// <summary>
        /// Standard group titles passed to the constructor.
        /// </summary>
        internal static string _AssemblePropertyGroup = "Assemble";
        internal static string _ModelPropertyGroup = "Model";
        internal static string _QuantityPropertyGroup = "Quantity";
        internal static string _NumericPropertyGroup = "Numeric";
        internal static string _TypePropertyGroup = "Type";
        internal static string _MiscPropertyGroup = "Misc.";

        public List<PropertyNameValue> Children { get; }

        /// <summary>
        /// Id and value are empty strings, so only the name identifies the group.
        /// </summary>
        public PropertyNameGroup(string assemblePropertyGroupName) : base("", assemblePropertyGroupName, "")
        {
            Children = new List<PropertyNameValue>();
        }
    }
}
