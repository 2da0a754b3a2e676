/*
 * Scene object that other code reaches through the static instance set in Awake. Awake sets up
 * player data. Start connects window resizing to the UI and the background sprites, then sets up
 * billing, Facebook and the ads, with three reward ad names. Each frame recalculates the window
 * and saves every 30 seconds. A pause saves, and a resume refreshes billing.
 */
using UnityEngine;
using BradaLix.Collections;
using BradaLix.UI;
using BradaLix.Social;
using Advertisements;
using Storing;
using System.Collections.Generic;

namespace BradaLix
{
	public sealed class Brain : MonoBehaviour
	{
		//Constants:
		public const string adFreeDiamond = "1_diamond";
		/// <summary>
		/// Names passed to Advertisement and mapped to unit ids in Start.
		/// </summary>
		public const string adFastMachineHeal = "fast_machine_heal";
		public const string adMachineHeal = "machine_heal";
		[Header("Prefabs:")]
		public Transform environmentPrefab = null;
		public Transform machinePrefab = null;
		public Transform tilePrefab = null;
		[Header("References:")]
		[SerializeField] private Transform mainCamera = null;
		[SerializeField] private SpriteRenderer sky = null;
		[SerializeField] private SpriteRenderer shell = null;
		public Transform terrains = null;
		[Header("Audio sources:")]
		public AudioSource gadgetAudioSource = null;
		private float saveTimeout = 0f;
		//Properties:
		public Color shellColor => shell.color;
		/// <summary>
		/// Write-only: true sets the global listener volume to 0, and false sets it to 1.
		/// </summary>
		public static bool muted { set => AudioListener.volume = value ? 0f : 1f; }
		//Public:
		public void MoveCamera(Vector3 position)
		{
			mainCamera.position = position;
			// The sky follows the camera along x but never goes below half the window height; with
			// height 10 and camera y 2 it sits at y 5. The shell never rises above minus half the
			// height.
			sky.transform.position = new Vector3(position.x, Mathf.Max(position.y, Window.height / 2f), 100f);
			shell.transform.position = new Vector3(position.x, Mathf.Min(position.y, -Window.height / 2f), 10f);
		}
		public void TintBackground(Color skyColor, Color shellColor)
		{
			sky.color = skyColor;
			shell.color = shellColor;
		}
		//For button:
		public void Quit()
		{
			Application.Quit();
		}
		//For button:
		public void Save()
		{
			Human.Save();
		}
		//Singleton:
		public static Brain instance = null;
		//Events:
		private void Awake()
		{
			instance = this;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			PlayerData.Setup();
		}
		private void Start()
		{
			Window.OnResize += (width, height, density) =>
			{
				UserInterface.instance.SetPixelDensity(density);
				UserInterface.instance.menu.SetSize(width, height);
				UserInterface.instance.loader.SetSize(width, height);
				// The sky and shell sprites are stretched to the window's width and height.
				sky.transform.localScale = new Vector3(width, height, 1f);
				shell.transform.localScale = new Vector3(width, height, 1f);
			};
			Window.Calculate();
			PlayerBilling.Setup();
			FacebookPlatform.Initialize();
			var appId = "YOUR_ADMOB_APP_ID";
			var adsId = new Dictionary<string, string>();
			adsId.Add(adFreeDiamond, "YOUR_AD_UNIT_ID_FREE_DIAMOND");
			adsId.Add(adFastMachineHeal, "YOUR_AD_UNIT_ID_FAST_MACHINE_HEAL");
			adsId.Add(adMachineHeal, "YOUR_AD_UNIT_ID_MACHINE_HEAL");
			// The rewarded setup is needed so the reward video calls for these names work.
			Advertisements.Advertisement.InitializeWithRewarded(appId, adsId);
		}
		private void Update()
		{
			saveTimeout += Time.deltaTime;
			// The timer restarts at 0 and the fraction past 30 is dropped, so saves come about
			// every 30 seconds of frame time.
			if (saveTimeout > 30f)
			{
				Save();
				saveTimeout = 0f;
			}
			Window.Calculate();
		}
		private void OnApplicationPause(bool paused)
		{
			if (paused)
				Save();
			else
				PlayerBilling.Refresh();
		}
	}
}
