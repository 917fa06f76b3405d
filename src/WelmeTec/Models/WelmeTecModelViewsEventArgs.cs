/*
 * Passes a collection of federated views plus one single view to event handlers, and both are
 * fixed once constructed.
 */
using System.Collections.Generic;
using Assemble.Public.Data.Projects;


namespace WelmeTec.Models
{
	public class WelmeTecModelViewsEventArgs : System.EventArgs
	{
   
		public FederatedView View
		{
			get;
			private set;
		}

		public IEnumerable<FederatedView> Views
		{
			get;
			private set;
		}

		public WelmeTecModelViewsEventArgs(IEnumerable<FederatedView> views, FederatedView view)
		{
			Views = views;
			this.View = view;
		}
	}
}
