/*
 * Carries one message string to event handlers, set only through the constructor.
 */
namespace WelmeTec.Models
{
	public class WelmeTecModeleTakeOffEventArgs : System.EventArgs
	{
		public string Message
		{
			get;
			private set;
		}

		public WelmeTecModeleTakeOffEventArgs(string message)
		{
			Message = message;
		}
    
	}
}
