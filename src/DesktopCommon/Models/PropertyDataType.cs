/*
 * Maps a property's data-type text, ignoring case, onto the DataType enum used when comparing
 * values; "Quantity" and "numeric" both become Numeric.
 */
using System;
using System.Collections.Generic;
using Assemble.Public.Data.Projects;

namespace Assemble.Desktop.Common.Models
{
    enum DataType {
        String=0, Numeric, Date, Float
    }
    class PropertyDataType
    {
        private static Dictionary<String, DataType> _propToTypeMap = new Dictionary<String, DataType>(StringComparer.OrdinalIgnoreCase)
        {
            {"quantity", DataType.Numeric },
            {"numeric", DataType.Numeric },
            {"float", DataType.Float },
            {"string", DataType.String },
            {"date", DataType.Date }
        };
        internal static DataType GetDataType(Property prop)
        {
            DataType dt = DataType.String;
            // On a miss TryGetValue writes default(DataType), which is String, so any unknown name
            // yields String; a null name throws.
            _propToTypeMap.TryGetValue(prop.DataType, out dt);
            return dt;
        }
    }
}
