// Stand-in for the site service's store: a site is one JSON file "<host>.json" in the folder named
// by ASSEMBLE_SITES, else in "sites" beside this assembly. The grid rows and details that the site
// service client (AssembleClient.cs) answers are computed here from the site's elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using Assemble.Public.Data;
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;

namespace Assemble.Api
{
    /// <summary>
    /// A model version of the site: its properties and its elements (property id to value).
    /// </summary>
    internal class SiteModelVersion
    {
        public int Id { get; set; }
        public List<Property> Properties { get; set; } = new List<Property>();
        public List<Dictionary<string, string>> Elements { get; set; } = new List<Dictionary<string, string>>();
    }

    /// <summary>
    /// An element with the version it belongs to; Index is its place in the version's elements.
    /// </summary>
    internal class SiteElement
    {
        public int VersionId;
        public int Index;
        public Dictionary<string, string> Values;

        public string this[string propertyId] => Values.TryGetValue(propertyId, out string v) && v != null ? v : "";
    }

    /// <summary>
    /// A row of the grid tree with the elements under it.
    /// </summary>
    internal class SiteNode
    {
        public string Id;
        public int Level;
        public string RowType;
        public string Name;
        public List<SiteElement> Elements;
    }

    internal class Site
    {
        private const char _Sep = '\u001f';
        private static readonly object _Lock = new object();

        public string User { get; set; }
        public List<Project> Projects { get; set; } = new List<Project>();
        public List<FederatedView> Views { get; set; } = new List<FederatedView>();
        public List<SiteModelVersion> ModelVersions { get; set; } = new List<SiteModelVersion>();

        internal static string FileName(string host)
        {
            string folder = Environment.GetEnvironmentVariable("ASSEMBLE_SITES");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.GetDirectoryName(typeof(Site).Assembly.Location), "sites");
            }
            return Path.Combine(folder, host + ".json");
        }

        internal static Site Load(string host)
        {
            lock (_Lock)
            {
                return new JavaScriptSerializer().Deserialize<Site>(File.ReadAllText(FileName(host)));
            }
        }

        /// <summary>
        /// Writes the elements back; the rest of the file is kept as it was written.
        /// </summary>
        internal void Save(string host)
        {
            lock (_Lock)
            {
                var serializer = new JavaScriptSerializer();
                var raw = (Dictionary<string, object>)serializer.DeserializeObject(File.ReadAllText(FileName(host)));
                var versions = (IList)raw["ModelVersions"];
                for (int i = 0; i < versions.Count; i++)
                {
                    ((Dictionary<string, object>)versions[i])["Elements"] = ModelVersions[i].Elements;
                }
                File.WriteAllText(FileName(host), serializer.Serialize(raw));
            }
        }

        /// <summary>
        /// The grid tree of the versions' elements that pass the rules: a group row per distinct
        /// value of each grouping property, an item row per type, an instance row per element.
        /// </summary>
        internal List<SiteNode> Tree(int projectId, IEnumerable<int> versionIds, int? groupingId, RuleSet ruleSet)
        {
            List<string> groupBy = groupingId == null ? new List<string>()
                : Views.Where(v => v.ProjectId == projectId).Select(v => v.Grouping).First(g => g?.Id == groupingId).Properties;
            var elements = ModelVersions.Where(m => versionIds.Contains(m.Id))
                .SelectMany(m => m.Elements.Select((e, i) => new SiteElement() { VersionId = m.Id, Index = i, Values = e }))
                .Where(e => Passes(e, ruleSet)).ToList();
            var nodes = new List<SiteNode>();
            AddNodes(nodes, elements, groupBy, 0, "");
            return nodes;
        }

        private static void AddNodes(List<SiteNode> nodes, List<SiteElement> elements, List<string> groupBy, int level, string path)
        {
            if (level < groupBy.Count)
            {
                foreach (var g in elements.GroupBy(e => e[groupBy[level]]).OrderBy(g => g.Key, StringComparer.Ordinal))
                {
                    string p = path + _Sep + g.Key;
                    nodes.Add(new SiteNode() { Id = "group" + p, Level = level, RowType = "group", Name = g.Key, Elements = g.ToList() });
                    AddNodes(nodes, g.ToList(), groupBy, level + 1, p);
                }
                return;
            }
            foreach (var t in elements.GroupBy(e => string.Join(_Sep.ToString(), e["CategoryName"], e["FamilyName"], e["Type"])).OrderBy(t => t.Key, StringComparer.Ordinal))
            {
                nodes.Add(new SiteNode() { Id = "item" + path + _Sep + t.Key, Level = level, RowType = "item", Name = t.First()["Type"], Elements = t.ToList() });
                foreach (var e in t)
                {
                    nodes.Add(new SiteNode() { Id = $"instance:{e.VersionId}:{e.Index}", Level = level + 1, RowType = "instance", Name = e["AssembleName"], Elements = new List<SiteElement>() { e } });
                }
            }
        }

        /// <summary>
        /// Each rule of the element's version must hold: the value equals one of the conditions'
        /// values (as numbers for numeric rules), or, for an excluding rule, none of them.
        /// </summary>
        private static bool Passes(SiteElement e, RuleSet ruleSet)
        {
            return ruleSet?.Rules == null || ruleSet.Rules.Where(r => r.VersionId == e.VersionId)
                .All(r => r.Conditions.Any(c => SameValue(r.PropertyType, e[r.PropertyId], c.Value)) != r.IsExcluded);
        }

        private static bool SameValue(PropertyType type, string a, string b)
        {
            if (type == PropertyType.Numeric
                && double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
                && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
            {
                return x == y;
            }
            return a == b;
        }

        /// <summary>
        /// The elements under the rows named by the ids at their levels.
        /// </summary>
        internal static List<SiteElement> Selected(List<SiteNode> nodes, List<string> rowIds, List<int> rowLevels)
        {
            return nodes.Where(n => Enumerable.Range(0, rowIds.Count).Any(i => rowIds[i] == n.Id && rowLevels[i] == n.Level))
                .SelectMany(n => n.Elements).Distinct().ToList();
        }

        /// <summary>
        /// The grid row of a node: each column holds the value its elements share, else "".
        /// </summary>
        internal static Dictionary<string, string> Row(SiteNode n, List<FederatedColumn> columns)
        {
            var row = new Dictionary<string, string>();
            foreach (var c in columns)
            {
                row[c.Id] = Shared(n, e => e[c.Id]);
            }
            row["Id"] = n.Id;
            row["tree_level"] = n.Level.ToString();
            row["RowType"] = n.RowType;
            row["ModelVersionId"] = Shared(n, e => e.VersionId.ToString());
            row["AssembleName"] = n.Name;
            row["TakeoffQuantity"] = Shared(n, e => e["TakeoffQuantity"]);
            row["TakeoffUnitAbbreviation"] = Shared(n, e => e["TakeoffUnitAbbreviation"]);
            return row;
        }

        private static string Shared(SiteNode n, Func<SiteElement, string> value)
        {
            var values = n.Elements.Select(value).Distinct().ToList();
            return values.Count == 1 ? values[0] : "";
        }
    }
}
