// Stand-in for the site service client (Assemble.Api.AssembleClient), which no registry serves:
// the members the program calls, answered from the site file (Site.cs) of the credential's host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assemble.Api.Auth;
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;

namespace Assemble.Api.Auth
{
    public class UserCredential
    {
        public string Email { get; set; }
        public Uri SiteUri { get; set; }
        public DateTime ExpirationDateUtc { get; set; }
    }
}

namespace Assemble.Api
{
    /// <summary>
    /// Every call reads the site file again, so an update through one client shows in all.
    /// </summary>
    public class AssembleClient : IDisposable
    {
        public AssembleClient(UserCredential credential)
        {
            string host = credential.SiteUri.Host;
            Projects = new ProjectsClient(host);
            Views = new ViewsClient(host);
            ModelVersions = new ModelVersionsClient(host);
            Data = new DataClient(host);
        }

        public ProjectsClient Projects { get; }
        public ViewsClient Views { get; }
        public ModelVersionsClient ModelVersions { get; }
        public DataClient Data { get; }

        public void Dispose() { }
    }

    public class ProjectsClient
    {
        private readonly string _Host;

        internal ProjectsClient(string host) { _Host = host; }

        public Task<IEnumerable<Project>> GetAllAsync()
        {
            return Task.FromResult<IEnumerable<Project>>(Site.Load(_Host).Projects);
        }

        public Task<IEnumerable<FederatedView>> GetAllViewsAsync(Project project)
        {
            return Task.FromResult(Site.Load(_Host).Views.Where(v => v.ProjectId == project.Id));
        }
    }

    public class ViewsClient
    {
        private readonly string _Host;

        internal ViewsClient(string host) { _Host = host; }

        public Task<FederatedView> GetOneAsync(string id)
        {
            return Task.FromResult(Site.Load(_Host).Views.Single(v => v.Id == int.Parse(id)));
        }
    }

    public class ModelVersionsClient
    {
        private readonly string _Host;

        internal ModelVersionsClient(string host) { _Host = host; }

        public Task<IEnumerable<Property>> GetPropertiesAsync(int versionId)
        {
            return Task.FromResult<IEnumerable<Property>>(Site.Load(_Host).ModelVersions.Single(m => m.Id == versionId).Properties);
        }
    }

    public class DataClient
    {
        private readonly string _Host;

        internal DataClient(string host) { _Host = host; }

        /// <summary>
        /// The rows of the tree in tree order, down to ExpandLevel.
        /// </summary>
        public Task<GridDataSlim> GetGridDataAsync(int projectId, GridDataRequest request)
        {
            var nodes = Site.Load(_Host).Tree(projectId, request.VersionIds, request.GroupingId, request.RuleSet);
            return Task.FromResult(new GridDataSlim()
            {
                Rows = nodes.Where(n => n.Level <= request.ExpandLevel).Select(n => Site.Row(n, request.AdditionalColumns)).ToList()
            });
        }

        /// <summary>
        /// One entry per property of the selected rows' elements; where they differ, no value.
        /// </summary>
        public Task<Details> GetGridRowProperties(int projectId, DetailsRequest request)
        {
            Site site = Site.Load(_Host);
            var elements = Site.Selected(site.Tree(projectId, request.VersionIds, request.GroupingId, null), request.SelectedRowIds, request.SelectedRowLevels);
            var properties = site.ModelVersions.Where(m => elements.Any(e => e.VersionId == m.Id)).SelectMany(m => m.Properties)
                .GroupBy(p => p.Id).Select(g => g.First());
            var details = new Details();
            foreach (Property p in properties)
            {
                var values = elements.Select(e => e[p.Id]).Distinct().ToList();
                details.Properties.Add(new DetailsProperty()
                {
                    Name = p.Id,
                    Label = p.Name,
                    Value = values.Count == 1 ? values[0] : null,
                    MultipleValues = values.Count > 1,
                    IsNumeric = p.Type == "numeric",
                    IsAssemble = p.IsAssemble,
                    IsTypeProperty = p.IsTypeProperty,
                    Source = p.Source,
                    ParameterGroup = p.ParameterGroup
                });
            }
            return Task.FromResult(details);
        }

        /// <summary>
        /// Sets the values of the selected rows' elements and saves the site.
        /// </summary>
        public Task<bool> Update(int projectId, DetailsUpdateRequest request)
        {
            Site site = Site.Load(_Host);
            var elements = Site.Selected(site.Tree(projectId, request.VersionIds, request.GroupingId, request.VisibilityRuleSet), request.SelectedRowIds, request.SelectedRowLevels);
            foreach (var e in elements)
            {
                foreach (var u in request.Updates)
                {
                    e.Values[u.Key] = u.Value;
                }
            }
            site.Save(_Host);
            return Task.FromResult(true);
        }
    }
}
