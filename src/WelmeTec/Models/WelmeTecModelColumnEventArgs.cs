/*
 * Bundles a list of federated columns with a string-keyed property dictionary for event handlers,
 * and the private setters fix both once constructed.
 */
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace WelmeTec.Models
{
	public class WelmeTecModelColumnEventArgs : System.EventArgs
	{
		public Dictionary<string, Property> Properties
		{
			get;
			private set;
		}
		public List<FederatedColumn> Columns
		{
			get;
			private set;
		}

		/// <summary>
		/// Null arguments are stored without checks.
		/// </summary>
		public WelmeTecModelColumnEventArgs(List<FederatedColumn> cols, Dictionary<string, Property> props)
		{
			Columns = cols;
			Properties = props;
		}
	}
}
