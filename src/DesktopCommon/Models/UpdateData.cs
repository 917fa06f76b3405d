/*
 * Holds element ids and property value sets and reduces updates to the values that actually
 * change. AssembleUpdate is a case-insensitive property-to-value map whose Equals and GetHashCode
 * let it act as a dictionary key, so rows needing identical changes share one entry.
 * GetDeltaUpdates compares each target row against its update and regroups rows by the differing
 * values only, and SplitUpdates then cuts each group into batches of at most 1000 ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assemble.Public.Data.Projects;
using Assemble.Desktop.Login.Models;

namespace Assemble.Desktop.Common.Models
{
    /// <summary>
    /// Structure containing an AssembleId & Tree Level.
    /// </summary>
    internal class AssembleUpdateId
    {
        /// <summary>
        /// Column names read by the row constructor, which throws KeyNotFoundException when one is
        /// absent and FormatException when tree_level or ModelVersionId is not an integer.
        /// </summary>
        internal const string _Id = "Id";
        private const string _modelVersionId = "ModelVersionId";
        private const string _treeLevel = "tree_level";

        public string Id { get; }

        public int TreeLevel { get; }

        public int ModelVersionId { get; }

        public AssembleUpdateId(string id, string treeLevel, string modelVersionId)
        {
            Id = id;
            TreeLevel = int.Parse(treeLevel);
            ModelVersionId = int.Parse(modelVersionId);
        }

        public AssembleUpdateId(Dictionary<string, string> row)
        {
            Id = row[_Id];
            TreeLevel = int.Parse(row[_treeLevel]);
            ModelVersionId = int.Parse(row[_modelVersionId]);
        }
    }

    /// <summary>
    /// Identity is ModelId, SourceId and SourceDocumentId; ModelVersionId is carried but ignored by
    /// Equals and GetHashCode, so one element seen through two model versions compares equal.
    /// </summary>
    public class AssembleId
    {
        public long SourceId
        {
            get; private set;
        }

        public long ModelId
        {
            get; private set;
        }

        public long SourceDocumentId
        {
            get; private set;
        }

        public long ModelVersionId
        {
            get; private set;
        }
        public const string _ModelVersionId = "ModelVersionId";
        public const string _ModelId = "modelId";
        public const string _SourceId = "SourceId";
        public const string _SourceDocumentId = "SourceDocumentId";

        /// <summary>
        /// Uses the version, not the model: version 12, source 5, document 7 gives "12-5-7".
        /// </summary>
        public string HoopViewerId => $"{ModelVersionId}-{SourceId}-{SourceDocumentId}";

        public AssembleId(long modelVersionId, long modelId, long sourceDocumentId, long sourceId)
        {
            ModelVersionId = modelVersionId;
            ModelId = modelId;
            SourceDocumentId = sourceDocumentId;
            SourceId = sourceId;
        }

        /// <summary>
        /// Reads the ModelId:SourceId:SourceDocumentId form that ToString writes; "3:5:7" gives
        /// ModelId 3, SourceId 5, SourceDocumentId 7, and null or any other shape throws
        /// AssembleDesktopException.
        /// </summary>
        public AssembleId(string guid)
        {
            var match = _AssembleIdRX.Match(guid??"");
            if (!match.Success)
            {
                throw new AssembleDesktopException("Invalid Id " + guid + " encountered.");
            }
            ModelId = long.Parse(match.Groups[1].Value);
            SourceId = long.Parse(match.Groups[2].Value);
            SourceDocumentId = long.Parse(match.Groups[3].Value);
        }

        /// <summary>
        /// Static version-to-model lookup shared by every row-built instance; it is rebuilt only
        /// when a different view object is passed, and rebuilding throws if two selected models
        /// share an ActiveVersionId.
        /// </summary>
        private static FederatedView _view = null;
        private static Dictionary<long, long> _modelVersionIdToModelIdDict = null;
        private static System.Text.RegularExpressions.Regex _AssembleIdRX = new System.Text.RegularExpressions.Regex(@"^(-?\d+):(-?\d+):(-?\d+)$");

        public AssembleId(Dictionary<string, string> row, FederatedView view)
        {
            if (_view == null || _view != view) //Initialize
            {
                _view = view;
                _modelVersionIdToModelIdDict = new Dictionary<long, long>();
                _view.SelectedModels.ForEach(m =>
                {
                    _modelVersionIdToModelIdDict.Add(m.ActiveVersionId, m.ModelId);
                });
            }

            ModelVersionId = long.Parse(row[_ModelVersionId]);
            ModelId = _modelVersionIdToModelIdDict[ModelVersionId];
            if (row[_SourceDocumentId] == null)
            {
                throw new AssembleDesktopException("SourceDocumentID cannot be null");
            }
            SourceDocumentId = long.Parse(row[_SourceDocumentId]);
            SourceId = long.Parse(row[_SourceId]);

        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + ModelId.GetHashCode();
            hash = hash * 31 + SourceId.GetHashCode();
            hash = hash * 31 + SourceDocumentId.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj.GetType() != typeof(AssembleId))
            {
                return false;
            }
            AssembleId other = obj as AssembleId;

            return ModelId == other.ModelId && SourceDocumentId == other.SourceDocumentId && SourceId == other.SourceId;
        }

        public override string ToString()
        {
            return $"{ModelId}:{SourceId}:{SourceDocumentId}";
        }
    }
    /// <summary>
    /// Structure containing a Dictionary of Assemble Update Property and corresponding value.
    /// </summary>
    internal class AssembleUpdate
    {
        /// <summary>
        /// Keys compare case-insensitively, so "Name" and "name" are one property; values compare
        /// case-sensitively.
        /// </summary>
        private Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> Updates => _values;

        public AssembleUpdate()
        {
        }

        public void Add(string key, string value)
        {
            // Clearing the cached hash keeps GetHashCode consistent as the map grows; Add throws
            // on a key already present in any casing.
            _hashCode = null; //Reset.
            _values.Add(key, value);
        }

        int? _hashCode = null;
        public override int GetHashCode()
        {
            // An empty update has no hash by rule; GetDeltaUpdate returns null rather than an
            // empty update, so its results always hold at least one entry.
            if (_values.Count == 0)
            {
                throw new AssembleDesktopException("AssembleUpdate cannot contain zero updates.");
            }
            if (_hashCode != null)
            {
                return (int)_hashCode;
            }

            _hashCode = 0;
            foreach (var kvp in _values)
            {
                // Keys match case-insensitively, so their hash ignores case too.
                int keyHash = StringComparer.OrdinalIgnoreCase.GetHashCode(kvp.Key);
                int valueHash = kvp.Value != null ? kvp.Value.GetHashCode() : 0;
                // XOR makes the result independent of enumeration order; rotating the key hash
                // stops a key and value with equal hashes from cancelling to zero.
                _hashCode ^= ShiftAndWrap(keyHash, 2) ^ valueHash;
            }
            return _hashCode ?? 0;
        }

        /// <summary>
        /// Rotates left, so bits pushed out re-enter on the right: for 0x80000001 and 2, number
        /// &lt;&lt; 2 is 0x4, number &gt;&gt; 30 is 0x2, result 0x6.
        /// </summary>
        private int ShiftAndWrap(int value, int positions)
        {
            positions &= 0x1F;
            uint number = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            uint wrapped = number >> (32 - positions);
            return BitConverter.ToInt32(BitConverter.GetBytes((number << positions) | wrapped), 0);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            AssembleUpdate asmblUpdt = obj as AssembleUpdate;
            if (asmblUpdt == null)
            {
                return false;
            }

            if (_values.Count != asmblUpdt._values.Count)
            {
                return false;
            }


            foreach (string propId in _values.Keys)
            {
                if (!asmblUpdt._values.ContainsKey(propId))
                {
                    return false;
                }
            }

            foreach (string propId in _values.Keys)
            {
                // Two nulls count as equal, a null against a non-null fails, and otherwise values
                // compare ordinally and case-sensitively.
                if (_values[propId] != null || asmblUpdt._values[propId] != null)
                {
                    if ((_values[propId] == null && asmblUpdt._values[propId] != null))
                    {
                        return false;
                    }
                    else
                    {
                        if (!_values[propId].Equals(asmblUpdt._values[propId]))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps only entries whose value differs from the row, or returns null when nothing
        /// differs or the row is null; {A:"1",B:"2"} against A "1", B "3" gives {B:"2"}. Every key
        /// must exist in both dictionaries.
        /// </summary>
        internal AssembleUpdate GetDeltaUpdate(Dictionary<string, string> compareValues, Dictionary<string, Property> propIdToPropDict)
        {
            if (compareValues == null)
            {
                return null;
            }
            foreach (var x in _values.Keys)
            {
                if (!compareValues.ContainsKey(x))
                {
                    throw new AssembleDesktopException("Error filtering updates. AssembleUpdate.Key " + x + " not found in CompareData.");
                }
            }
            AssembleUpdate filtered = null;
            foreach (var asmKey in _values.Keys)
            {
                var value = _values[asmKey];
                var compareValue = compareValues[asmKey];
                if (!IsSame(value, compareValue, propIdToPropDict[asmKey]))
                {
                    // Lazy initialize
                    if (filtered == null)
                    {
                        filtered = new AssembleUpdate();
                    }
                    filtered.Add(asmKey, value);
                }
            }
            return filtered;
        }

        private bool IsSame(string value, string compareValue, Property prop)
        {
            // Null, empty and whitespace-only values all count as blank, so clearing an already
            // empty field is not a change.
            if(string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(compareValue))
            {
                return true;
            }
            if(value == null || compareValue == null)
            {
                return false;
            }
            // Dates compare as parsed DateTime values, so two spellings of the same moment count
            // as unchanged; unparseable text throws FormatException.
            if (PropertyDataType.GetDataType(prop) == DataType.Date)
            {
                DateTime dateVal = DateTime.Parse(value);
                DateTime dateCompareVal = DateTime.Parse(compareValue);
                return dateVal == dateCompareVal;
            }
            else
            {
                return value.Equals(compareValue);
            }
        }
    }
    internal class AssembleUpdates
    {
        /// <summary>
        /// Each id is checked against its own row, so ids sharing an update may split: if only X
        /// differs in B and only Y in A, X goes under {B} and Y under {A}; matching ids are
        /// dropped.
        /// </summary>
        internal static Dictionary<AssembleUpdate, List<AssembleUpdateId>> GetDeltaUpdates(Dictionary<AssembleUpdate, List<AssembleUpdateId>> updates, Dictionary<string, Dictionary<string, string>> assmblIdToRowDict, Dictionary<string, Property> propIdToPropDict)
        {
            Dictionary<AssembleUpdate, List<AssembleUpdateId>> filtered = new Dictionary<AssembleUpdate, List<AssembleUpdateId>>();
            foreach (KeyValuePair<AssembleUpdate, List<AssembleUpdateId>> f in updates)
            {

                foreach (var x in f.Value)
                {
                    var compareValues = assmblIdToRowDict[x.Id];
                    var deltaUpdate = f.Key.GetDeltaUpdate(compareValues, propIdToPropDict);
                    if (deltaUpdate != null)
                    {
                        List<AssembleUpdateId> list;
                        // Relies on AssembleUpdate value equality, so equal deltas computed for
                        // different ids merge into one list.
                        if (filtered.TryGetValue(deltaUpdate, out list))
                        {
                            list.Add(x);
                        }
                        else
                        {
                            filtered[deltaUpdate] = new List<AssembleUpdateId> { x };
                        }
                    }
                }
            }
            return filtered;
        }
        /// <summary>
        /// Batches each group's ids into runs of at most 1000, repeating the same update object per
        /// batch; 2500 ids give 1000, 1000 and 500.
        /// </summary>
        internal static IEnumerable<Tuple<AssembleUpdate, List<AssembleUpdateId>>> SplitUpdates(Dictionary<AssembleUpdate, List<AssembleUpdateId>> updates)
        {
            List<Tuple<AssembleUpdate, List<AssembleUpdateId>>> splitUpdates = new List<Tuple<AssembleUpdate, List<AssembleUpdateId>>>();
            foreach (KeyValuePair<AssembleUpdate, List<AssembleUpdateId>> f in updates)
            {
                splitUpdates.AddRange(SplitUpdate(f.Key, f.Value, 1000));
            }
            return splitUpdates;
        }
        /// <summary>
        /// Runs lazily as an iterator; an empty list yields nothing, and nSize must be positive for
        /// the loop to advance.
        /// </summary>
        internal static IEnumerable<Tuple<AssembleUpdate, List<AssembleUpdateId>>> SplitUpdate(AssembleUpdate update, List<AssembleUpdateId> updateIds, int nSize)
        {
            for (int i = 0; i < updateIds.Count; i += nSize)
            {
                yield return new Tuple<AssembleUpdate, List<AssembleUpdateId>>(update, updateIds.GetRange(i, Math.Min(nSize, updateIds.Count - i)));
            }
        }
    }
}
