/// <summary>
/// Photon connection, matchmaking, lobby, authentication, logging and view-sync options. Values are
/// explicit where they must match a fixed numeric code.
/// </summary>
enum JoinType {
    CreateGame,
    JoinGame,
    JoinRandomGame,
    JoinOrCreateOnDemand
}

public enum CloudRegionCode
{
    /// <summary>
    /// Codes are fixed per member, so none stays 4 and au stays 5 whatever their order here.
    /// </summary>
    none = 4,
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5
}

[System.Flags]
public enum CloudRegionFlag
{
    eu = 1 << 0,
    us = 1 << 1,
    asia = 1 << 2,
    jp = 1 << 3,
    au = 1 << 4
}

public enum ConnectionState
{
    Disconnected = 0,

    Connecting = 1,

    Connected = 2,

    Disconnecting = 3,

    InitializingApplication = 4
}

public enum CustomAuthenticationType : byte
{
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    /// <summary>
    /// None takes 255, the largest byte value, keeping it apart from the low numbers used by real
    /// providers.
    /// </summary>
    None = 255
}

public enum LobbyType : byte
{
	Default = 0,
	/// <summary>
	/// There is no member with value 1; Default is 0 and SqlLobby is 2.
	/// </summary>
	SqlLobby = 2,
}

public enum MatchmakingMode : byte
{
	FillRoom = 0,

	SerialMatching = 1,

	RandomMatching = 2
}

public enum OwnershipOption
{
	Fixed,
	Takeover,
	Request
}

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}

public enum ServerConnection {
	MasterServer,
	GameServer,
	NameServer
}

public enum ViewSynchronization
{
	Off,

	ReliableDeltaCompressed,

	Unreliable,

	UnreliableOnChange
}

public enum OnSerializeTransform
{
	OnlyPosition,
	OnlyRotation,
	OnlyScale,
	PositionAndRotation,
	All
}

public enum OnSerializeRigidBody
{
	OnlyVelocity,
	OnlyAngularVelocity,
	All,
}
