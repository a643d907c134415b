// Stand-in for the Photon load-balancing codes (ExitGames.Client.Photon.LoadBalancing): operation, event, parameter and error codes
// as the client stand-in and the relay (Server/) use them.
namespace ExitGames.Client.Photon.LoadBalancing
{
	public static class OperationCode
	{
		public const byte Authenticate = 230;
		public const byte CreateGame = 227;
		public const byte JoinGame = 226;
		public const byte Leave = 254;
		public const byte RaiseEvent = 253;
		public const byte SetProperties = 252;
	}

	public static class EventCode
	{
		public const byte Join = 255;
		public const byte Leave = 254;
		public const byte PropertiesChanged = 253;
	}

	public static class ParameterCode
	{
		public const byte RoomName = 255;
		public const byte ActorNr = 254;
		public const byte TargetActorNr = 253;
		public const byte ActorList = 252;
		public const byte Properties = 251;
		public const byte PlayerProperties = 249;
		public const byte GameProperties = 248;
		public const byte ReceiverGroup = 246;
		public const byte Data = 245;
		public const byte CustomEventContent = 245;
		public const byte Code = 244;
		public const byte AppId = 224;
		public const byte Region = 210;
	}

	public static class ErrorCode
	{
		public const int Ok = 0;
		public const int GameIdAlreadyExists = 32766;
		public const int GameFull = 32765;
		public const int GameDoesNotExist = 32758;
	}

	/// <summary>The room property key (a byte) under which the relay keeps a room's player limit.</summary>
	public static class GamePropertyKey
	{
		public const byte MaxPlayers = 255;
	}

	public enum ReceiverGroup : byte
	{
		Others = 0,
		All = 1,
		MasterClient = 2
	}
}
