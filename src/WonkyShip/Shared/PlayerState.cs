using System;

namespace WonkyShip.Shared
{
    /// <summary>
    /// The current actions that a player can take - not just input
    /// </summary>
    [Flags]
    public enum PlayerState : byte
    {
        /// <summary>
        /// One bit per state, so states combine; Ready | LeftInput = 5. The highest bit is 32,
        /// leaving two free bits in the byte.
        /// </summary>
        Ready = 1 << 0,
        NoInput = 1 << 1,
        LeftInput = 1 << 2, 
        RightInput = 1 << 3,
        Dead = 1 << 4,
        Disconnected = 1 << 5,
    }
}
