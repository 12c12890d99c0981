// Stand-in for Sfs2X.Core.BaseEvent and EventListenerDelegate of the SmartFox 2X client: an event
// the client queues and hands to its listeners in SmartFox.ProcessEvents, with its values in Params
// (a missing value reads as null).
using System.Collections;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		protected string type;
		protected Hashtable arguments;

		public BaseEvent(string type, Hashtable args)
		{
			this.type = type;
			arguments = args ?? new Hashtable();
		}

		public string Type
		{
			get { return type; }
		}

		public Hashtable Params
		{
			get { return arguments; }
		}

		public override string ToString()
		{
			return type;
		}
	}
}
