using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace WelmeTec.Models
{
	/// <summary>
	/// Event for the WelmeTecModel for when the GridData is Changed
	/// </summary>
	public class WelmeTecModelGridEventArgs : System.EventArgs
	{
		public List<TreeData> TreeGridData
		{
			get;
			private set;
		}
		/// <summary>
		/// Setters are private, but callers can still add or remove entries in the shared
		/// dictionary.
		/// </summary>
		public Dictionary<string, Property> Properties
		{
			get;
			private set;
		}

		/// <summary>
		/// The list and dictionary are stored by reference, not copied, so changes the raiser makes
		/// later show up in handlers.
		/// </summary>
		public WelmeTecModelGridEventArgs(List<TreeData> tgd, Dictionary<string, Property> props)
		{
			TreeGridData = tgd;
			Properties = props;
		}
	}
}
