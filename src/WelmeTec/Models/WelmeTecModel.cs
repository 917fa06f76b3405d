/*
 * Holds the Assemble connection and the selected project and view. It loads the view's properties
 * and grid rows into a tree, and turns chosen objects into takeoff objects for the clipboard, drag
 * and drop, or exchange lookups. Calls follow a chain: SetClient, then SetProjectName or
 * SetProjectId, then SetViewName or SetViewId, then LoadView. Each step fills the fields the next
 * one reads and clears what later steps cached. LoadView fills PropIdToPropDict and the two tree
 * lookups that property display, takeoff building and status updates index into. Server calls go
 * through GetClient, run with Task.Run and blocked on with Result, and changes reach observers
 * registered through Attach.
 */
using WelmeTec.Models;
using pelriNex;
using Assemble;
using Assemble.Api;
using Assemble.Api.Auth;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using Assemble.Desktop.ViewerControl;
using Assemble.Public.Data;
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace WelmeTec.Models
{
    /// <summary>
    /// Stateful model behind the views. It is not built for concurrent callers, apart from
    /// LoadView's internal parallel property fetch and the semaphore around client creation and
    /// logout.
    /// </summary>
    internal class WelmeTecModel : IWelmeTecModel
    {
		#region Constants

		public const string _Id = "Id";
        /// <summary>
        /// Column id of the Assigned to Sage property. It is added to the grid request and updated
        /// only when the loaded model properties contain it.
        /// </summary>
        public const string _AssignedToSage = "Assigned_to_Sage_AssembleProperty";
		public const string _CategoryName = "CategoryName";
        private const string _FamilyName = "FamilyName";
        private const string _Type = "Type";
        private const string _TypeName = "TypeName";
        /// <summary>
        /// Id of the synthetic eTakeoff Type property. The model adds it itself to the property
        /// dictionary, to each row and to the details pane, instead of reading it from the server.
        /// </summary>
        public const string _eTakeoffTypeId = "TakeoffType";
        public const string _eTakeoffTypeName = "eTakeoff Type";
        private const string _RowType = "RowType";
        private const string _Group = "group";
        private const string _Item = "item";
        private const string _Instance = "instance";
        /// <summary>
        /// Row key holding the numeric depth of a grid row, parsed with int.Parse wherever it is
        /// read.
        /// </summary>
        public const string _TreeLevel = "tree_level";

        // the following for staticly constructed column collections
        // static because the columns never change
		private static List<FederatedColumn> _SourceIDColumns = new List<FederatedColumn>()
            {
                new FederatedColumn() { Id = "SourceId", Type="numeric"},
                new FederatedColumn() { Id = "SourceDocumentId", Type="numeric"}
            };
        /// <summary>
        /// Shared column list; it is only read and concatenated, never changed.
        /// </summary>
        private static List<FederatedColumn> _AssignedColumns = new List<FederatedColumn>()
        {
			new FederatedColumn() { Id=_AssignedToSage, Type="string"}
        };
		/// <summary>
		/// Columns that GeteTakeoffType reads from each row, so every grid request that later
		/// derives a takeoff type includes them.
		/// </summary>
		private static List<FederatedColumn> _TakeoffIDColumns = new List<FederatedColumn>()
            {
                new FederatedColumn() { Id = _CategoryName, Type="string"},
                new FederatedColumn() { Id = _FamilyName, Type="string"},
                new FederatedColumn() { Id = _Type, Type="string"},
                new FederatedColumn() { Id = _TypeName, Type="string"}
            };

        /// <summary>
        /// Server row keys may carry a suffix of up to three colons plus word characters after the
        /// name. Group 1 keeps only the name, so "Width:::avg" becomes "Width" while "Width" stays
        /// "Width". A key with other characters does not match and is rejected by CleanseRowData.
        /// </summary>
        private static Regex _AssemblePropertyNameRX = new Regex(@"^([\w-]+):{0,3}\w*$");
        

		#endregion

		#region Fields

		// instance members pertaining to the connection and selected data
		private AssembleClient _Client;
        /// <summary>
        /// Cached views of the current project. Null means not yet fetched, and GetViews fetches
        /// them on demand.
        /// </summary>
        private IEnumerable<FederatedView> _Views;
        private FederatedView _View;
        private IEnumerable<Project> _Projects;
        private Project _Project;
        /// <summary>
        /// Property id to property, case-insensitive. It is rebuilt by LoadView and read to get
        /// property types during cleansing, names and units for takeoff variables, and the SourceId
        /// property for filtered grid requests.
        /// </summary>
        private Dictionary<string, Property> PropIdToPropDict;
        /// <summary>
        /// Instance rows of the loaded view, keyed by AssembleId. Lookups here use the indexer, so
        /// ids outside the loaded view throw KeyNotFoundException.
        /// </summary>
        private Dictionary<AssembleId, TreeData> _SourceIDToTreeDataDict;
        /// <summary>
        /// The same instance rows keyed by the viewer id, so selections coming from the 3D viewer
        /// can be mapped back to rows.
        /// </summary>
        private Dictionary<string, TreeData> _HoopsIDToTreeDataDict;
        /// <summary>
        /// Takeoff type to the list of mapped property ids, loaded lazily from the project settings
        /// file or built by SetTakeoffMapping.
        /// </summary>
        private Dictionary<string, List<string>> _TakeoffTypeMappings;
        private WelmeTecPropertyHandler _WelmeTecPropertyHandler;

        /// <summary>
        /// Count of one, so only one client creation or logout runs at a time.
        /// </summary>
        private SemaphoreSlim _clientSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Set when a client is created, and compared against the current UTC time to decide
        /// whether the cached client can be reused.
        /// </summary>
        private DateTime _credentialExpirationDateUtc;

		#endregion

		#region Lifecycle

		public WelmeTecModel()
        {
            
        }

		#endregion

		#region Properties

		public FederatedView View
        {
            get { return _View; }
        }
        public IEnumerable<Project> Projects
        {
            get { return _Projects; }
        }
        public Project Project
        {
            get { return _Project; }
        }
        #endregion

        #region Event handling
#pragma warning disable 067
        private event WelmeTecGridHandler _WelmeTecGridHandler;
        private event WelmeTecColumnHandler _WelmeTecColumnHandler;
        private event WelmeTecProjectsHandler _WelmeTecProjectsHandler;
        private event WelmeTecProjectHandler _WelmeTecProjectHandler;
        private event WelmeTecViewsHandler _WelmeTecViewsHandler;
        private event WelmeTecViewHandler _WelmeTecViewHandler;
        /// <summary>
        /// Adds the observer's handlers to every event. Attaching the same observer twice makes it
        /// receive each notification twice. At least one observer must be attached before the model
        /// raises events, because they are invoked directly.
        /// </summary>
        public void Attach(IWelmeTecObserver observer)
        {
            _WelmeTecGridHandler +=
                new WelmeTecGridHandler(observer.GridDataChanged);
            _WelmeTecColumnHandler +=
                new WelmeTecColumnHandler(observer.ColumnsChanged);
            _WelmeTecPropertyHandler +=
                new WelmeTecPropertyHandler(observer.PropertiesChanged);
            _WelmeTecProjectsHandler +=
                new WelmeTecProjectsHandler(observer.ProjectsChanged);
            _WelmeTecProjectHandler +=
                new WelmeTecProjectHandler(observer.ProjectChanged);
            _WelmeTecViewsHandler +=
                new WelmeTecViewsHandler(observer.ViewsChanged);
            _WelmeTecViewHandler +=
                new WelmeTecViewHandler(observer.ViewChanged);
        }
#pragma warning restore 067
        #endregion

        #region Helpers

        /// <summary>
        /// Site URI and user name used for authorization. After a successful login Username is
        /// replaced by the e-mail of the credential.
        /// </summary>
        private string Site { get; set; }
        private string Username { get; set; }

		#endregion

        #region Visual Component (View) and PropertyList Accessors
        /// <summary>
        /// Returns the cached views, or fetches all views of the current project and raises the
        /// views event. With no project selected, _Project is passed to the call as null.
        /// </summary>
        internal IEnumerable<FederatedView> GetViews()
        {
            if(_Views != null)
            {
                return _Views;
            }
            // The async call is started on a pool thread and then blocked on, so its continuations
            // do not need the calling thread, which may be the UI thread, to resume.
            _Views = Task.Run(() => GetClient().Result.Projects.GetAllViewsAsync(_Project)).Result;
            _WelmeTecViewsHandler(this, new WelmeTecModelViewsEventArgs(_Views, View));
            return _Views;
        }

        public void SetViewName(string viewName, LoginParams loginParams)
        {
            if (_Views == null)
            {
                throw new WelmeTecException("Views not set.");
            }

            // Matches names case-insensitively under the current culture.
            _View = _Views.SingleOrDefault(v => string.Equals(v.Name, viewName, StringComparison.CurrentCultureIgnoreCase));

            // The list entry is replaced by the single-view result fetched by id. Later steps read
            // SelectedModels, Grouping, VisibilityRules and AdditionalColumns from that result.
            _View = Task.Run(() => GetClient().Result.Views.GetOneAsync(_View.Id.ToString())).Result;
            PostSetView(loginParams);
        }
        /// <summary>
        /// Same as SetViewName but selects by id. Single throws when no view, or more than one
        /// view, has the id.
        /// </summary>
        public void SetViewId(int viewId, LoginParams loginParams)
        {
            if (_Views == null)
            {
                throw new WelmeTecException("Views not set.");
            }

            _View = _Views.Single(v => v.Id == viewId);

			_View = Task.Run(() => GetClient().Result.Views.GetOneAsync(_View.Id.ToString())).Result;
            PostSetView(loginParams);
        }
        /// <summary>
        /// Drops caches built for the previous view before observers hear of the change. LoadView
        /// then rebuilds the property and tree lookups, and GetTakeoffTypeMappings reloads the
        /// mappings. Finally the chosen project and view are stored with the login parameters.
        /// </summary>
        private void PostSetView(LoginParams loginParams)
        {
            PropIdToPropDict = null;
            _SourceIDToTreeDataDict = null;
            _HoopsIDToTreeDataDict = null;
            _TakeoffTypeMappings = null;
            _WelmeTecViewHandler(this, new WelmeTecModelViewsEventArgs(_Views, _View));
            ProjectSettings.SetProjectSetting(new ProjectSetting(loginParams, _Project.Id, _Project.ProjectName, _View.Id, _View.Name));
        }

        /// <summary>
        /// Loads the selected view in a fixed order. Properties come first, because cleansing needs
        /// their types. Rows are then fetched and cleansed, the column event fires, rows are built
        /// into a tree, the grid event fires, and the viewer control receives the model ids of all
        /// instances.
        /// </summary>
        public void LoadView(HoopsViewControl hoopsViewControl)
        {
            PropIdToPropDict = new Dictionary<string, Property>(StringComparer.OrdinalIgnoreCase);
            // Fetches properties for up to ten model versions at once. The lock is needed because
            // Dictionary is not thread-safe. A property id present in several models keeps
            // whichever version was written last.
            Parallel.ForEach(_View.SelectedModels, new ParallelOptions() { MaxDegreeOfParallelism = 10 },
                modelVersion =>
                {
					var ps = Task.Run(() => GetClient().Result.ModelVersions.GetPropertiesAsync(modelVersion.ActiveVersionId)).Result;
					lock (PropIdToPropDict)
					{
						ps.ToList().ForEach(p => PropIdToPropDict[p.Id] = p);
					}
				});
			// Registers the synthetic takeoff type so it has a name and type like a real property.
			PropIdToPropDict[_eTakeoffTypeId] = new Property() { DataType="string", Id = _eTakeoffTypeId, Name=_eTakeoffTypeName, Source= DetailsProperty.DetailsPropertySources.assembleRevitComputed, Type="string"};

			var columns = _View.AdditionalColumns.Concat(_SourceIDColumns).Concat(_TakeoffIDColumns).ToList();

			// have to handle differently in case user removed PE
			if (PropIdToPropDict.TryGetValue(_AssignedToSage, out var assignedToSageProp))
			{
				columns.Add(new FederatedColumn() { Id = assignedToSageProp.Id, Type="string" });
			}

			// ExpandLevel opens the tree down to instance rows. With no grouping it is 1. With a
			// grouping of two properties it is 2 + 2 = 4.
			var gridDataRequest = new GridDataRequest()
			{
				VersionIds = _View.SelectedModels.Select(x => x.ActiveVersionId).ToList(),
				GroupingId = _View.Grouping?.Id,
				RuleSet = _View.VisibilityRules,
				AdditionalColumns = columns,
				ExpandLevel = _View.Grouping == null ? 1 : _View.Grouping.Properties.Count + 2
			};

			var v = Task.Run(() => GetClient().Result.Data.GetGridDataAsync(_View.ProjectId, gridDataRequest)).Result;
            CleanseGridData(v);
            _WelmeTecColumnHandler(this, new WelmeTecModelColumnEventArgs(_View.AdditionalColumns, PropIdToPropDict));
            List<TreeData> tableGridData = new List<TreeData>();
            List<TreeNode> currentNodes = new List<TreeNode>();
            HashSet<string> modelIds = new HashSet<string>();
            _SourceIDToTreeDataDict = new Dictionary<AssembleId, TreeData>();
            _HoopsIDToTreeDataDict = new Dictionary<string, TreeData>();
            // Rows arrive in tree order, so each row's parent is the last node seen one level up.
            foreach (Dictionary<string, string> r in v.Rows)
            {
                GetTreeGrid(tableGridData, currentNodes, modelIds, r);
            }
            _WelmeTecGridHandler(this, new WelmeTecModelGridEventArgs(tableGridData, PropIdToPropDict));
            hoopsViewControl.LoadView(GetClient().Result, _View, modelIds);
        }
        
        /// <summary>
        /// Builds the grid tree from one row and records instances in both lookups. currentNodes
        /// holds the latest node seen at each depth. Example: rows at levels 0 group, 1 item, 2
        /// instance make a root group, an item under it, and an instance under the item. An
        /// instance reads the node one level up, so it belongs at level 1 or deeper. Dictionary.Add
        /// throws if the same AssembleId or viewer id occurs twice.
        /// </summary>
        private void GetTreeGrid(List<TreeData> tgdl, List<TreeNode> currentNodes, HashSet<string> modelIds, Dictionary<string, string> r)
        {
            // The row gains its computed takeoff type first, so TreeData and later lookups in
            // GetAddColIds and GetAllUnusedTakeoffObjects can read it.
            r[_eTakeoffTypeId] = GeteTakeoffType(r);
            int treeLevel = int.Parse(r[_TreeLevel]);
            while (currentNodes.Count < (treeLevel + 1)) currentNodes.Add(null);
            if (r[_RowType] == _Group || r[_RowType] == _Item)
            {
                if (treeLevel == 0)
                {
                    TreeNode tn = new TreeNode(r, null);
                    currentNodes[treeLevel] = tn;
                    tgdl.Add(tn);
                    return;
                }
            }
            if (r[_RowType] == _Group || r[_RowType] == _Item)
            {
                TreeNode tn = new TreeNode(r, currentNodes.ElementAt(treeLevel - 1));
                currentNodes.ElementAt(treeLevel - 1).AddChild(tn);
                currentNodes[treeLevel] = tn;
                return;
            }
            if (r[_RowType] == _Instance)
            {
                TreeData tn = new TreeData(r, currentNodes.ElementAt(treeLevel - 1), _View);
                _HoopsIDToTreeDataDict.Add(tn.AssembleId.HoopViewerId, tn);
                _SourceIDToTreeDataDict.Add(tn.AssembleId, tn);
                currentNodes.ElementAt(treeLevel - 1).AddChild(tn);
                modelIds.Add(tn.AssembleId.HoopViewerId);
                return;
            }
            throw new WelmeTecException("Unexpected rowtype group/item/instance/treelevel combination encountered.");
        }

        /// <summary>
        /// Replaces every row with its cleansed copy. PropIdToPropDict must already be filled,
        /// because value cleansing looks property types up there.
        /// </summary>
        private void CleanseGridData(GridDataSlim gd)
        {
            List<Dictionary<string, string>> cleanRows = new List<Dictionary<string, string>>();
            gd.Rows.ForEach(r => cleanRows.Add(CleanseRowData(r)));
            gd.Rows = cleanRows;
        }

        /// <summary>
        /// Copies a row with suffixes stripped from its keys and numeric values normalised. Two
        /// keys that reduce to the same name keep the value enumerated last. A key outside the
        /// expected pattern aborts the whole load with WelmeTecException.
        /// </summary>
        internal Dictionary<string, string> CleanseRowData(Dictionary<string, string> row)
        {
            Dictionary<string, string> cleanRow = new Dictionary<string, string>();
            foreach (var k in row)
            {
                if (!_AssemblePropertyNameRX.IsMatch(k.Key))
                {
                    throw new WelmeTecException("Unexpected Assemble Property Name Detected");
                }
                string nk = _AssemblePropertyNameRX.Replace(k.Key, "$1");
                string nv = k.Value;
                cleanRow[nk] = CleansePropertyValue(nk, nv);
            }
            return cleanRow;
        }

        /// <summary>
        /// Only values of properties typed "numeric" change. Example: "12" and "3.0" pass through
        /// unchanged, since the first parses as int and the second has no fraction. "3.14159265" is
        /// passed to Utilites.ToSignificantDigits with 6 digits. Parsing uses the current culture.
        /// Null values, unknown properties and non-numeric text are returned as they are.
        /// </summary>
        private string CleansePropertyValue(string propName, string propValue)
        {
            if (propValue == null)
            {
                return propValue;
            }
            if (!PropIdToPropDict.TryGetValue(propName, out Property prop))
            {
                return propValue;
            }
            if (prop.Type != "numeric")
            {
                return propValue;
            }
            // Values starting with the text of int.MinValue are shown as "<MV>" instead of the
            // number.
            if (propValue.StartsWith("-2147483648"))
            {
                return "<MV>";
            }
            if (int.TryParse(propValue, out int intValue))
            {
                return propValue;
            }
            if (double.TryParse(propValue, out double doubleValue))
            {
                if (doubleValue % 1d == 0d)
                {
                    return propValue;
                }
                return Utilites.ToSignificantDigits(doubleValue, 6);
            }
            return propValue;
        }


        /// <summary>
        /// Both lookups use the indexer, so an id not in the loaded view throws
        /// KeyNotFoundException.
        /// </summary>
        public TreeData GetTreeData(AssembleId id)
        {
            return _SourceIDToTreeDataDict[id];
        }

        public TreeData GetTreeData(string hoopsViewerId)
        {
            return _HoopsIDToTreeDataDict[hoopsViewerId];
        }

        /// <summary>
        /// Builds one details request from the selected rows, using each row's model version, row
        /// id and tree level as parallel lists. The returned details get the computed takeoff type
        /// as an extra property. Mapped properties are looked up only when the selection shares one
        /// takeoff type, so mixed selections send null.
        /// </summary>
        public void ShowProperties(HashSet<AssembleId> selectedIDs)
        {
            List<int> vids = new List<int>();
            List<string> tgids = new List<string>();
            List<int> tglevels = new List<int>();

            foreach (AssembleId o in selectedIDs)
            {
                TreeData tgd = _SourceIDToTreeDataDict[o];
                vids.Add((int)o.ModelVersionId);
                tgids.Add(tgd.Row[_Id]);
                tglevels.Add(int.Parse(tgd.Row[_TreeLevel]));
            }
            DetailsRequest detailsRequest = new DetailsRequest()
            {
                VersionIds = vids.ToArray(),
                GroupingId = _View.Grouping?.Id,
                SelectedRowIds = tgids,
                SelectedRowLevels = tglevels
            };

            var details = Task.Run(() => GetClient().Result.Data.GetGridRowProperties(_View.ProjectId, detailsRequest)).Result;
            string ett = GeteTakeoffType(details, out bool multipleValues);
            List<string> mappedProps = null;
            if (!multipleValues)
            {
                GetTakeoffTypeMappings()?.TryGetValue(ett, out mappedProps);
            }
            details.Properties.Add(new DetailsProperty()
            {
                Name = _eTakeoffTypeId,
                Label = _eTakeoffTypeName,
                Value = ett,
                IsAssemble = true,
                IsNumeric = false,
                MultipleValues = multipleValues,
                ParameterGroup = "General"
            });
            _WelmeTecPropertyHandler(this, new WelmeTecModelPropertyEventArgs(details, PropIdToPropDict, mappedProps));
        }

        /// <summary>
        /// Type is taken as the property pane takes it; a TypeName column fills in for a blank
        /// Type.
        /// </summary>
        private static string GeteTakeoffType(Dictionary<string, string> r)
        {
            string cname = r[_CategoryName];
            string fname = r[_FamilyName];
            string type = r[_Type];

            // Because they presumably have a badly modeled content
            if (string.IsNullOrWhiteSpace(type) && r.ContainsKey(_TypeName))
            {
                type = r[_TypeName];
            }
            return GeteTakeoffType(cname, fname, type);
        }
        /// <summary>
        /// The category is always kept, even when blank. Blank family or type parts are skipped, so
        /// "Walls" plus type "Generic" gives "Walls:::Generic".
        /// </summary>
        private static string GeteTakeoffType(string categoryName, string familyName, string type)
        {
            string retVal = categoryName;
            if (!string.IsNullOrWhiteSpace(familyName))
            {
                retVal += ":::" + familyName;
            }
            if (!string.IsNullOrWhiteSpace(type))
            {
                retVal += ":::" + type;
            }
            return retVal;
        }
        /// <summary>
        /// Details version: Single throws unless there is exactly one CategoryName and one
        /// FamilyName property. TypeName is used only when no Type property exists at all, unlike
        /// the row version, which also falls back on a blank Type.
        /// </summary>
        private static string GeteTakeoffType(Details details, out bool multipleValues)
        {
            var catProp = details.Properties.Single(dp => dp.Name == _CategoryName);
            var famProp = details.Properties.Single(dp => dp.Name == _FamilyName);
            var typeProp = details.Properties.SingleOrDefault(dp => dp.Name == _Type) ?? details.Properties.SingleOrDefault(dp => dp.Name == _TypeName);

			multipleValues = catProp?.MultipleValues == true || famProp?.MultipleValues == true || typeProp?.MultipleValues == true;
            return GeteTakeoffType(catProp.Value, famProp?.Value, typeProp?.Value);
        }

        /// <summary>
        /// Returns the cached mappings, or reads them from the project's JSON settings file. Null,
        /// meaning no mappings, is returned without caching when there is no project or no file, so
        /// later calls check the file again. MaxJsonLength is raised because the serializer rejects
        /// long input by default.
        /// </summary>
        public Dictionary<string, List<string>> GetTakeoffTypeMappings()
        {
            if (_TakeoffTypeMappings != null)
            {
                return _TakeoffTypeMappings;
            }
            string fileName = GetSettingsFileName();
            if (fileName == null || !File.Exists(fileName))
            {
                return null;
            }
            var serializer = new JavaScriptSerializer();
			serializer.MaxJsonLength = int.MaxValue;
			return _TakeoffTypeMappings = serializer.Deserialize<Dictionary<string, List<string>>>(File.ReadAllText(fileName));
        }

		/// <summary>
		/// Replaces the whole property list for one takeoff type. With a project, the full
		/// dictionary is rewritten to the settings file in the same JSON form
		/// GetTakeoffTypeMappings reads. Without a project, the change lives only in memory until
		/// Reset or a new view.
		/// </summary>
		public void SetTakeoffMapping(string takeoffType, List<PropertyNameValue> mappings)
		{
			if (GetTakeoffTypeMappings() == null)
            {
                _TakeoffTypeMappings = new Dictionary<string, List<string>>();
            }
            List<string> mps = new List<string>();
            mappings.ForEach(m => mps.Add(m.PropertyId));
			_TakeoffTypeMappings[takeoffType] = mps;
            if (_Project == null)
            {
                // project null means we have non project specific eTakeoff mapping
                return;
            }
            // else save to our settings file
            File.WriteAllText(GetSettingsFileName(), new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }.Serialize(_TakeoffTypeMappings));
        }

		/// <summary>
		/// Creates the data folder if needed and names the file after organization and project.
		/// Organization 7 with project 42 gives "7-42.set" inside Program.DataLocation.
		/// </summary>
		private string GetSettingsFileName()
        {
            if (_Project == null)
            {
                // no settings file needed for non project specific eTakeoff mapping
                return null;
            }
            string appFiles = Program.DataLocation;
            if (!Directory.Exists(appFiles))
            {
                Directory.CreateDirectory(appFiles);
            }
            return $@"{appFiles}\{_Project.OrganizationId}-{_Project.Id}.set";
        }
        #endregion

        #region Project Accessors
        /// <summary>
        /// When projects were loaded through GetProjects, only non-archived ones are searched.
        /// Otherwise the full list, archived included, is fetched here. Single throws unless
        /// exactly one name matches, case-insensitively.
        /// </summary>
        public void SetProjectName(string projectName)
        {
            if (_Projects == null)
            {
                _Projects = Task.Run(() => GetClient().Result.Projects.GetAllAsync()).Result;
            }
            _Project = _Projects.Single(p => string.Equals(p.ProjectName, projectName, StringComparison.CurrentCultureIgnoreCase));
            PostSetProject();
        }
        public void SetProjectId(int projectId)
        {
            if (_Projects == null)
            {
				_Projects = Task.Run(() => GetClient().Result.Projects.GetAllAsync()).Result;
			}
            _Project = _Projects.Single(p => p.Id == projectId);
            PostSetProject();
        }
        /// <summary>
        /// Notifies observers, then drops the old views and fetches the new project's views, which
        /// raises the views event. The view stays unset until SetViewName or SetViewId.
        /// </summary>
        private void PostSetProject()
        {
            _WelmeTecProjectHandler.Invoke(this, new WelmeTecModelProjectsEventArgs(_Projects, _Project));
            _Views = null;
            _View = null;
            GetViews(); // Kick off the change that triggers the observer
        }
        /// <summary>
        /// Fetches projects once and hides archived ones. The Where is kept unevaluated over the
        /// fetched list.
        /// </summary>
        internal IEnumerable<Project> GetProjects()
        {
            if(_Projects != null)
            {
                return _Projects;
            }
			_Projects = Task.Run(() => GetClient().Result.Projects.GetAllAsync()).Result.Where(p => !p.IsArchived);

			_WelmeTecProjectsHandler.Invoke(this, new WelmeTecModelProjectsEventArgs(_Projects, null));
            return _Projects;
        }
        #endregion

        #region Copy To Takeoff Accessors
        // This method copies given objects to clipboard in special sagetakeoff format
        public void CopyToCliboard(IList selectedObjects)
        {
            List<AssembleTakeoffObject> atos = GetAssembleTakeoffObjects(selectedObjects, null, null);
            DataObject dataObj = new DataObject();
            dataObj.SetData("InsightTakeoffData", new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }.Serialize(atos));
            Clipboard.SetDataObject(dataObj);
        }

        /// <summary>
        /// Keeps only items whose exact runtime type is TreeData. Group and item nodes of derived
        /// types are skipped. The remaining ids are then fetched fresh from the server.
        /// </summary>
        private List<AssembleTakeoffObject> GetAssembleTakeoffObjects(IList selectedObjects, HashSet<string> unMappedeTakeoffTypes, HashSet<string> invalidProperties)
        {
            HashSet<AssembleId> obids = new HashSet<AssembleId>();
            foreach (var o in selectedObjects)
            {
                if (o.GetType() == typeof(TreeData))
                {
                    obids.Add((o as TreeData).AssembleId);
                }
            }
            HashSet<string> addColIds = GetAddColIds(obids);
            return GetAssembleTakeoffObjects(obids, addColIds, unMappedeTakeoffTypes, invalidProperties);            
        }

        // this method gets takeoff object models for a given set of object ids
        // it assumes the object ids exist in the hashset SourceIDToTreeDataDict
        private List<AssembleTakeoffObject> GetAssembleTakeoffObjects(HashSet<AssembleId> obids, HashSet<string> addColIds, HashSet<string> unMappedeTakeoffTypes, HashSet<string> invalidProperties)
        {
            // Fetches fresh rows for just these objects, then derives each row's takeoff type
            // before conversion, because the conversion keys on it. Rows with unmapped types come
            // back null when a collector is given and are left out.
            var v = GetGridData(obids, addColIds);
            v.Rows.ForEach(r => r[_eTakeoffTypeId] = GeteTakeoffType(r));
            List<AssembleTakeoffObject> assembleTakeoffObjects = new List<AssembleTakeoffObject>();
            foreach (Dictionary<string, string> r in v.Rows)
            {
                AssembleTakeoffObject a = GetAssembleTakeoffObject(r, unMappedeTakeoffTypes, invalidProperties);
                if (a != null)
                {
                    assembleTakeoffObjects.Add(a);
                }
            }
            return assembleTakeoffObjects;
        }

        // This method gets grid data for given object ids from the bridge api server

        private GridDataSlim GetGridData(HashSet<AssembleId> obids, HashSet<string> addColIDs)
        {
            // The same SourceId conditions are applied to every selected model. A source id from
            // one model can therefore also match an object in another model, which the AssembleId
            // filter at the end removes. Requires LoadView to have run, since the SourceId
            // property is read with the indexer.
            List<Rule> rules = new List<Rule>();
            List<Condition> conds = new List<Condition>();
            obids.ToList().ForEach(o => conds.Add(new Condition(Operator.EqualTo, o.SourceId.ToString())));
            Property p = PropIdToPropDict["SourceId"];
            _View.SelectedModels.ForEach(m => rules.Add(new Rule(p.Id, conds.ToArray())
            {
                IsExcluded = false,
                Count = 0,
                PropertyType = p.Type == "numeric" ? PropertyType.Numeric : PropertyType.Text,
                VersionId = m.ActiveVersionId
            }));
            // Adds the mapped variable columns, skipping ids that are no longer known properties.
            List<FederatedColumn> federatedColumns = _TakeoffIDColumns.Concat(_SourceIDColumns).ToList();
            foreach (string pid in addColIDs)
            {
                if (PropIdToPropDict.TryGetValue(pid, out Property fp))
                {
                    federatedColumns.Add(new FederatedColumn() { Id = pid, Type = fp.Type });
                }
            }

            var gridDataRequest = new GridDataRequest()
            {
                VersionIds = _View.SelectedModels.Select(v => v.ActiveVersionId).ToList(),
                ExpandLevel = _View.Grouping == null ? 1 : _View.Grouping.Properties.Count + 2,
                AdditionalColumns = federatedColumns,
                RuleSet = new RuleSet()
                {
                    Rules = rules
                },
                GroupingId = _View.Grouping?.Id
            };
            var v = Task.Run(() => GetClient().Result.Data.GetGridDataAsync(_View.ProjectId, gridDataRequest)).Result;
            CleanseGridData(v);
            // Only instance rows are objects. Group rows from the grouping are dropped first, then
            // rows whose full AssembleId was not requested.
            v.Rows.RemoveAll(r => r[_RowType] != _Instance);
            v.Rows.RemoveAll(r => !obids.Contains(new AssembleId(r, _View)));
            return v;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Converts an object row of the Assemble grid data into an Assemble Takeoff Object
        /// </summary>
        /// <param name="row">object row in Assemble grid data</param>
        /// <param name="unMappedeTakeoffTypes">
        /// A set of unmapped eTakeoff types that the method will use to populate.
        /// By passing this set, the method can process all object ids without worrying
        /// about exception while collecting all the object ids which complete the exchange.
        /// 
        /// AssembleTakeoffObject will be null for a given id
        /// </param>
        /// <param name="inValidProperties">
        /// A set that collects the takeoff type and property id pairs whose property is unknown
        /// </param>
        private AssembleTakeoffObject GetAssembleTakeoffObject(Dictionary<string, string> row, HashSet<string> unMappedeTakeoffTypes, HashSet<string> inValidProperties)
        {
            // The takeoff type is passed for two constructor arguments, and the object starts with
            // an empty variable list.
            AssembleTakeoffObject a = new AssembleTakeoffObject(new AssembleId(row, _View).ToString(), _Project.Id.ToString(), _Project.ProjectName, row[_eTakeoffTypeId], row[_eTakeoffTypeId])
            {
                TakeoffVariableCollection = new List<AssembleTakeoffVariable>()
            };
            List<string> tVars = null;
            // An unknown type, or no mappings at all, counts as unmapped.
            if (!(GetTakeoffTypeMappings()?.TryGetValue(row[_eTakeoffTypeId], out tVars) ?? false))
            {
                if (unMappedeTakeoffTypes != null)
                {
                    unMappedeTakeoffTypes.Add(row[_eTakeoffTypeId]);
                    return null;
                }
                throw new WelmeTecException("Takeoff Type mapping " + row[_eTakeoffTypeId] + " not found. Please remap.");
            }
            foreach (string tv in tVars)
            {
                if (PropIdToPropDict.TryGetValue(tv, out var prop))
                {
                    // The value comes from the row column fetched through GetAddColIds, with the
                    // property's display name and unit.
                    a.TakeoffVariableCollection.Add(new AssembleTakeoffVariable(tv, row[tv], prop.Name, prop.Unit));
                }
                else
                {
                    // A mapped variable that is no longer a known property is recorded as
                    // "type->propertyId" when a collector is given, and left out of the object.
                    inValidProperties?.Add(row[_eTakeoffTypeId] + "->" + tv);
                }
            }
            return a;
        }

        // This method calls bridge serive to get Assemble table grid data for a given sent of object ids
        // It then returns a mapping of object id to Assemble Takeoff Object associated wiht that object id
        internal Dictionary<string, AssembleTakeoffObject> CacheTakeoffObjects(ICollection<string> tkoTypeIdCollection, HashSet<string> unMappedeTakeoffTypes, HashSet<string> invalidProperties)
        {
            HashSet<AssembleId> obids = new HashSet<AssembleId>();
            foreach (var tktypeid in tkoTypeIdCollection)
            {
                obids.Add(new AssembleId(tktypeid));
            }
            HashSet<string> addColIds = GetAddColIds(obids);
            List<AssembleTakeoffObject> atos = GetAssembleTakeoffObjects(obids, addColIds, unMappedeTakeoffTypes, invalidProperties);
            return atos.ToDictionary(atoo => atoo.Id);
        }

        // This methods calcualtes what additional columns are needed to grab all of the necessary Takeoff Variables
        // For a given object id
        private HashSet<string> GetAddColIds(HashSet<AssembleId> oids)
        {
            HashSet<string> retVal = new HashSet<string>();
            foreach (AssembleId o in oids)
            {
                if (_SourceIDToTreeDataDict.TryGetValue(o, out TreeData td))
                {
                    List<string> vars = null;
                    if (GetTakeoffTypeMappings()?.TryGetValue(td.Row[_eTakeoffTypeId], out vars) ?? false)
                    {
                        retVal.UnionWith(vars);
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Takes loaded objects whose takeoff type is in the list and removes those already used.
        /// An empty result returns at once without a server call.
        /// </summary>
        public List<AssembleTakeoffObject> GetAllUnusedTakeoffObjects(List<String> tkoTypeIdCollection, HashSet<AssembleId> tkoIdCollection, String tkoProjectId, HashSet<string> unMappedeTakeoffTypes, HashSet<string> invalidProperties)
        {
            HashSet<AssembleId> oids = new HashSet<AssembleId>();
            var l = _SourceIDToTreeDataDict.Values.ToList().Where(td => tkoTypeIdCollection.Contains(td.Row[_eTakeoffTypeId])).ToList();
            l.ForEach(td => oids.Add(td.AssembleId));
            oids.ExceptWith(tkoIdCollection);
            if (oids.Count() == 0)
            {
                return new List<AssembleTakeoffObject>();
            }
            HashSet<string> addColIds = GetAddColIds(oids);
            return GetAssembleTakeoffObjects(oids, addColIds, unMappedeTakeoffTypes, invalidProperties);
        }
        #endregion

        #region Clean up

        /// <summary>
        /// Disposes the client and drops it.
        /// </summary>
        public void Reset()
        {
            _Client?.Dispose();
            _Client = null;
            _Projects = null;
            _Project = null;
            _Views = null;
            _View = null;
            PropIdToPropDict = null;
            _SourceIDToTreeDataDict = null;
            _HoopsIDToTreeDataDict = null;
            _TakeoffTypeMappings = null;
        }
        /// <summary>
        /// Disposes the semaphore and client but does not clear the cached project and view state.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _clientSemaphore.Dispose();
                _Client?.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region From Bridge Api (Test)

        /// <summary>
        /// Clears all previous state, stores the login target, creates the client and loads
        /// projects. Loading projects raises the projects event, so an observer must be attached
        /// first.
        /// </summary>
        public void SetClient(LoginParams loginParams)
        {
            Reset();
            Site = loginParams.URI;
            Username = loginParams.UserName;
            _Client = GetClient().Result;
            GetProjects();
        }

        /// <summary>
        /// Reuses the client while its credential has more than 30 seconds left. With 45 seconds
        /// left it is reused, and with 25 it is disposed and rebuilt. A new credential comes from
        /// the site's authority, and the client is built from it. Null is returned when
        /// authorization gives no credential or no e-mail.
        /// </summary>
        protected async Task<AssembleClient> GetClient(bool autoLogin = false)
        {
            if (_Client != null)
            {
                if (_credentialExpirationDateUtc.Subtract(DateTime.UtcNow).TotalSeconds > 30d)
                {
                    return _Client;
                }
                _Client.Dispose();
                _Client = null;
            }
            try
            {
                await _clientSemaphore.WaitAsync();
                string authServer = Task.Run(() => AssembleCredentials.GetAuthority(Site)).Result;
                UserCredential uc = Task.Run(() => AssembleCredentials.Authorize(authServer, "eTakeoff", Site, Username, autoLogin)).Result;
                if (uc != null && !String.IsNullOrEmpty(uc.Email))
                {
                    _credentialExpirationDateUtc = uc.ExpirationDateUtc;
                    uc.SiteUri = new Uri(Site);
                    Username = uc.Email;
                    return _Client = new AssembleClient(uc);
                }
                return null;
            }
            finally
            {
                _clientSemaphore.Release();
            }
        }
        /// <summary>
        /// Does nothing without a site and user. Otherwise it signs out at the authority, clears
        /// the user name and drops the client, so the next GetClient must authorize again.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                await _clientSemaphore.WaitAsync();
                if (String.IsNullOrEmpty(Site) || String.IsNullOrEmpty(Username))
                {
                    return;
                }
                string authServer = Task.Run(() => AssembleCredentials.GetAuthority(Site)).Result;
                _ = Task.Run(() => AssembleCredentials.LogoutAsync(authServer, "eTakeoff", Site, Username)).Result;
                Username = string.Empty;
                _Client?.Dispose();
                _Client = null;
            }
            finally
            {
                _clientSemaphore.Release();
            }
        }

        /// <summary>
        /// This method takes the selected takeoff objects and generate a json that
        /// is then used by the drag and drop source
        /// </summary>
        public IDataObject GetDragDropData(IList selectedObjects)
        {
            List<AssembleTakeoffObject> atos = GetAssembleTakeoffObjects(selectedObjects, null, null);
            DataObject dataObj = new DataObject();
            dataObj.SetData(@"InsightTakeoffData", new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }.Serialize(atos));
            return dataObj;
        }

        // Per eXchange operation
        public void UpdateUsedComplete(HashSet<AssembleId> _UsedObjects, HashSet<AssembleId> _UnusedObjects)
        {
            HashSet<AssembleId> all = new HashSet<AssembleId>();
            if (_UsedObjects != null)
            {
                all.UnionWith(_UsedObjects);
            }
            if (_UnusedObjects != null)
            {
                all.UnionWith(_UnusedObjects);
            }
            if (all.Count == 0)
            {
                throw new WelmeTecException("Unexpected call to update Assigned To Sage property for zero objects");
            }

			if (_UsedObjects != null)
			{
				UpdateAssignedToSageStatus(_UsedObjects, true);
			}
			if (_UnusedObjects != null)
			{
				UpdateAssignedToSageStatus(_UnusedObjects, false);
			}

		}
        /// <summary>
        /// The local Assigned flag is set for every object before the server is asked. If the
        /// loaded models lack the Assigned to Sage property, only the local flags change. Row ids
        /// and levels are parallel lists, while version ids are de-duplicated. Ids outside the
        /// loaded view throw KeyNotFoundException.
        /// </summary>
        private void UpdateAssignedToSageStatus(HashSet<AssembleId> oids, bool status)
        {
			List<string> ids = new List<string>();
			HashSet<int> versionIds = new HashSet<int>();
			List<int> rowLevels = new List<int>();
			foreach (var oid in oids)
			{
				var obj = _SourceIDToTreeDataDict[oid];
				ids.Add(obj.Id);
				rowLevels.Add(int.Parse(obj.TreeLevel));
				versionIds.Add((int)obj.AssembleId.ModelVersionId);
				obj.Assigned = status;
			}
			if (!PropIdToPropDict.TryGetValue(_AssignedToSage, out var assignedToSageProp))
			{
				return;
			}
			_ = Task.Run(() => GetClient().Result.Data.Update(_Project.Id, new DetailsUpdateRequest()
			{
				SelectedRowIds = ids,
				SelectedRowLevels = rowLevels,
				VersionIds = versionIds,
				VisibilityRuleSet = _View.VisibilityRules,
				Updates = new Dictionary<string, string>()
				{
					{assignedToSageProp.Id, status ? "Yes" : "No" }
				},
				GroupingId = _View.Grouping?.Id
			})).Result;
		}

		// This method clears exchange used stamping for all ids in the web service
		public void ClearAssignmentToSageStatus()
        {
            UpdateUsedComplete(null, new HashSet<AssembleId>(_SourceIDToTreeDataDict.Keys.ToList()));
        }

        /// <summary>
        /// Parses the id strings and keeps only those present in the loaded view.
        /// </summary>
        public HashSet<AssembleId> GetValidUnusedIDs(List<string> tkoIdCollection)
        {
            HashSet<AssembleId> valididIDs = new HashSet<AssembleId>(tkoIdCollection.Select(o => new AssembleId(o)));
            valididIDs.IntersectWith(_SourceIDToTreeDataDict.Keys);
            return valididIDs;
        }


        #endregion
    }
}
