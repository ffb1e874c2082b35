/*
 * Photon enums for event receivers and property kinds, a gizmo shape enum, and a serialization
 * callback interface.
 */
namespace ExitGames.Client.Photon
{
	public enum ReceiverGroup : byte
	{
		Others = 0,
		All = 1,
		MasterClient = 2,
	}

	/// <summary>
	/// Each kind has its own bit, so GameAndActor is 1 | 2 = 3, both kinds at once.
	/// </summary>
	[System.Flags]
	public enum PropertyTypeFlag : byte
	{
		None = 0,
		Game = 1 << 0,
		Actor = 1 << 1,
		GameAndActor = Game | Actor,
	}
}

namespace ExitGames.Client.GUI
{
	public enum GizmoType
	{
		WireSphere,
		Sphere,
		WireCube,
		Cube,
	}
}

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
