// Stand-in for the site service's data types (Assemble.Public.Data and its sub-namespaces), which no
// registry serves: only the members that the program and the viewer use. The site service stand-in
// (AssembleClient.cs) fills them from a site file.
using System;
using System.Collections.Generic;
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Grid;

namespace Assemble.Public.Data
{
    public enum Operator { EqualTo }

    public enum PropertyType { Text, Numeric }

    public class Condition
    {
        public Operator Operator { get; set; }
        public string Value { get; set; }

        public Condition() { }

        public Condition(Operator op, string value)
        {
            Operator = op;
            Value = value;
        }
    }

    /// <summary>
    /// An element of the rule's model version passes when its value of PropertyId equals one of the
    /// conditions' values; IsExcluded turns that round.
    /// </summary>
    public class Rule
    {
        public string PropertyId { get; set; }
        public Condition[] Conditions { get; set; }
        public bool IsExcluded { get; set; }
        public int Count { get; set; }
        public PropertyType PropertyType { get; set; }
        public int VersionId { get; set; }

        public Rule() { }

        public Rule(string propertyId, Condition[] conditions)
        {
            PropertyId = propertyId;
            Conditions = conditions;
        }
    }

    public class RuleSet
    {
        public List<Rule> Rules { get; set; } = new List<Rule>();
    }
}

namespace Assemble.Public.Data.Projects
{
    public class Project
    {
        public int Id { get; set; }
        public string ProjectName { get; set; }
        public int OrganizationId { get; set; }
        public bool IsArchived { get; set; }
    }

    public class SelectedModel
    {
        public int ModelId { get; set; }
        public int ActiveVersionId { get; set; }
    }

    /// <summary>
    /// Properties holds the ids of the properties grouped by, outermost first.
    /// </summary>
    public class Grouping
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<string> Properties { get; set; } = new List<string>();
    }

    public class FederatedView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ProjectId { get; set; }
        public List<SelectedModel> SelectedModels { get; set; } = new List<SelectedModel>();
        public Grouping Grouping { get; set; }
        public RuleSet VisibilityRules { get; set; } = new RuleSet();
        public List<FederatedColumn> AdditionalColumns { get; set; } = new List<FederatedColumn>();
    }

    public class Property
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string DataType { get; set; }
        public string Unit { get; set; }
        public DetailsProperty.DetailsPropertySources Source { get; set; }

        // Read from the site file; the stand-in passes them on in the details.
        public string ParameterGroup { get; set; }
        public bool IsTypeProperty { get; set; }
        public bool IsAssemble { get; set; }
    }
}

namespace Assemble.Public.Data.Grid
{
    public class FederatedColumn
    {
        public string Id { get; set; }
        public string Type { get; set; }
    }

    public class GridDataRequest
    {
        public List<int> VersionIds { get; set; }
        public int? GroupingId { get; set; }
        public RuleSet RuleSet { get; set; }
        public List<FederatedColumn> AdditionalColumns { get; set; }
        public int ExpandLevel { get; set; }
    }

    public class GridDataSlim
    {
        public List<Dictionary<string, string>> Rows { get; set; } = new List<Dictionary<string, string>>();
    }
}

namespace Assemble.Public.Data.Details
{
    public class DetailsProperty
    {
        public enum DetailsPropertySources { BIM, Custom, assembleRevitComputed }

        public string Name { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public bool IsNumeric { get; set; }
        public bool IsAssemble { get; set; }
        public bool IsTypeProperty { get; set; }
        public bool MultipleValues { get; set; }
        public string ParameterGroup { get; set; }
        public DetailsPropertySources Source { get; set; }
    }

    public class Details
    {
        public List<DetailsProperty> Properties { get; set; } = new List<DetailsProperty>();
    }

    public class DetailsRequest
    {
        public int[] VersionIds { get; set; }
        public int? GroupingId { get; set; }
        public List<string> SelectedRowIds { get; set; }
        public List<int> SelectedRowLevels { get; set; }
    }

    public class DetailsUpdateRequest
    {
        public List<string> SelectedRowIds { get; set; }
        public List<int> SelectedRowLevels { get; set; }
        public HashSet<int> VersionIds { get; set; }
        public RuleSet VisibilityRuleSet { get; set; }
        public Dictionary<string, string> Updates { get; set; }
        public int? GroupingId { get; set; }
    }
}
