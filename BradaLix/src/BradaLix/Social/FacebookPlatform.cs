using System.Collections.Generic;
using Facebook.Unity;
using BradaLix.Collections;
using BradaLix.UI;
using BradaLix.UI.Menu;

namespace BradaLix.Social
{
	/// <summary>
	/// The player's Facebook account: logging in (the first time gives the login reward), logging
	/// out, and the score upload.
	/// </summary>
	public static class FacebookPlatform
	{
		//Constants:
		private const string loginReward = "facebook_login";
		//Properties:
		public static bool isLogged => FB.IsInitialized && FB.IsLoggedIn;
		//Public:
		public static void Initialize()
		{
			FB.Init();
		}
		public static void Login()
		{
			// Posting scores needs the publish permission.
			FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, OnLogin);
		}
		public static void Logout()
		{
			FB.LogOut();
			ToggleLoginButton(true);
		}
		public static void SetScore(long score)
		{
			var formData = new Dictionary<string, string>() { { "score", score.ToString() } };
			FB.API("/me/scores", HttpMethod.POST, null, formData);
		}
		//Private:
		private static void OnLogin(ILoginResult result)
		{
			if (!isLogged)
				return;
			// The reward is given only for the first login ever.
			if (!Rewards.instance.WasGiven(loginReward))
				Rewards.instance.Give(loginReward);
			ToggleLoginButton(false);
		}
		/// <summary>
		/// Shows the settings' login button (true) or its logout button (false).
		/// </summary>
		private static void ToggleLoginButton(bool login)
		{
			var settings = UserInterface.instance.menu.GetSection("settings") as MenuSettings;
			settings.ToggleFacebookLogin(login);
		}
	}
}
