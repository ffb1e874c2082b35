/*
 * Shared game constants: asteroid spawn rate, player cap and network identifier.
 */
namespace WonkyShip.Shared
{
    public static class Constants
    {
        public const float asteroidSpawnRate = 5.0f;
		public const int maxPlayers = 3;

		public const string netAppIdentifier = "wonkyship";
    }
}
