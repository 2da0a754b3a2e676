using Storing.Collections;

namespace BradaLix
{
	/// <summary>
	/// Sets up where the player's tables are kept.
	/// </summary>
	public static class PlayerData
	{
		public static void Setup()
		{
			VirtualCollection.folder = Utils.persistentDataPath;
		}
	}
}
