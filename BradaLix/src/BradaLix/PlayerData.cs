using Storing.Collections;
using BradaLix.Collections;
using BradaLix.UI;

namespace BradaLix
{
	/// <summary>
	/// Sets up where the player's tables are kept, then applies what they hold to the game.
	/// </summary>
	public static class PlayerData
	{
		public static void Setup()
		{
			VirtualCollection.folder = Utils.persistentDataPath;
			Localization.OnLanguageChange += UserInterface.instance.OnLanguageChange;
			Localization.Load();
			UserInterface.instance.SetSteering(Human.steering);
			Brain.muted = !Human.sounds;
			Environment.Create(Environments.instance.GetEquipped("."));
			Machine.Create(Machines.instance.GetEquipped("."));
		}
	}
}
