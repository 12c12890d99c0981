// Stand-in for the Sfs2X.Requests of the SmartFox 2X client that the game sends: LoginRequest,
// LogoutRequest and ExtensionRequest. They only carry their values to the server stand-in
// (stubs/Server) through SmartFox.Send.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public interface IRequest
	{
	}

	public class LoginRequest : IRequest
	{
		public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
		{
			UserName = userName;
			Password = password;
			ZoneName = zoneName;
			Parameters = parameters;
		}

		internal string UserName { get; private set; }
		internal string Password { get; private set; }
		internal string ZoneName { get; private set; }
		internal ISFSObject Parameters { get; private set; }
	}

	public class LogoutRequest : IRequest
	{
	}

	public class ExtensionRequest : IRequest
	{
		public ExtensionRequest(string extCmd, ISFSObject parameters)
		{
			Command = extCmd;
			Parameters = parameters;
		}

		internal string Command { get; private set; }
		internal ISFSObject Parameters { get; private set; }
	}
}
