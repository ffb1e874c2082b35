/*
 * Byte-sized server game phases, from waiting for players to disposed.
 */
namespace WonkyShip.Shared
{
    public enum ServerGameState : byte
    {
        WaitForPlayers = 0,
        Running = 1,
        WaitForReady = 2,

        Disposed = 3
    }
}
