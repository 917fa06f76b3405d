using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace WelmeTec.Models
{
	/// <summary>
	/// Event for the WelmeTecModel for when the Projects are loaded
	/// </summary>
	public class WelmeTecModelProjectsEventArgs : System.EventArgs
	{
		public IEnumerable<Project> Projects
		{
			get;
			private set;
		}
		public Project Project
		{
			get;
			private set;
		}

		/// <summary>
		/// Project defaults to null, so handlers must allow for no selected project when only the
		/// loaded list is reported.
		/// </summary>
		public WelmeTecModelProjectsEventArgs(IEnumerable<Project> projects, Project project = null)
		{
			Projects = projects;
			Project = project;
		}
	}
}
