/*
 * Hands event handlers a Details object, a string-keyed property dictionary and a list of mapped
 * property strings, all three set only by the constructor.
 */
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace WelmeTec.Models
{
	public class WelmeTecModelPropertyEventArgs : System.EventArgs
	{
		public Dictionary<string, Property> PropIdToPropDict
		{
			get;
			private set;
		}
		public List<string> MappedProps
		{
			get;
			private set;
		}
		
		public Details Details
		{
			get;
			private set;
		}
		/// <summary>
		/// The arguments are stored as given, with no null checks.
		/// </summary>
		public WelmeTecModelPropertyEventArgs(Details details, Dictionary<string, Property> propIdToPropDict, List<string> mappedProps)
		{
			MappedProps = mappedProps;
			PropIdToPropDict = propIdToPropDict;
			Details = details;
		}

	}
}
