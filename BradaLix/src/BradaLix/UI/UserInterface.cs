/*
 * Drives the game HUD as a singleton: Awake publishes it through instance, and other code uses it
 * for indicators, dialog, menu, loader, toasts, sounds and menu music. Button handlers open menu
 * pages by id, and Escape steps back through loader, menu and the quit page. The tutorial is a set
 * of cards named "Step-N" under the tutorial container. tutorialStep tracks the current card, with
 * -1 meaning none, and Human.tutorial stores progress while Human.isTutorial. The store plus icon
 * runs an endless chain of tweens: a 10-second delay, then a pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Tweens;

namespace BradaLix.UI
{
	public sealed class UserInterface : MonoBehaviour 
	{
    /// <summary>
    /// Assigned in Awake; Update itself reads the loader through it.
    /// </summary>
    public static UserInterface instance = null;

    // UI References
    [HideInInspector] public Steering steering;

    [Header("Indicators:")]
    public LifeIndicator lifeIndicator;
    public ProfileIndicator profileIndicator;
    public Altimeter altimeter;
    public CargoIndicator cargoIndicator;

    [Header("References:")]
    [SerializeField] RectTransform storePlusIcon;
    public PrettyDialog dialog;
    public PrettyMenu menu;
    public PrettyLoader loader;
    [SerializeField] RectTransform toasts;
    [SerializeField] RectTransform tutorial;
    [SerializeField] RectTransform overlay;
    
    // Resources
    [Header("Sprites:")]
    [SerializeField] Sprite[] currenciesSprites;
    [SerializeField] Sprite tutorialStorageBuilding;
    [SerializeField] Sprite tutorialRechargeBuilding;
    [SerializeField] Sprite tutorialShopBuilding;

    // Prefabs
    [Header("Prefabs:")]
    public RectTransform toastPrefab;
    [SerializeField] RectTransform tutorialStepPrefab;
    public RectTransform tilePrefab;
    public RectTransform pointPrefab;

    // Sound components
    [Header("Audio sources:")]
    [SerializeField] AudioSource interactionAudioSource;
    [SerializeField] AudioSource menuAudioSource;

    [Header("Audio clips:")]
    [SerializeField] AudioClip clickAudioClip;
    [SerializeField] AudioClip dingAudioClip;
    [SerializeField] AudioClip errorAudioClip;
    [SerializeField] AudioClip purchaseAudioClip;

    // Constants
    const int purchasePraises = 5;
    /// <summary>
    /// Steps are numbered 0 to 5. Hiding step 5 ends the tutorial.
    /// </summary>
    const int tutorialSteps = 6;

    // Getters
    public RectTransform rectTransform { get { return transform as RectTransform; } }
    /// <summary>
    /// True while either the menu or the loader is open.
    /// </summary>
    public bool isWaiting { get { return menu.isOpened || loader.isOpened; } }
    
    // Tutorial
    [HideInInspector] public int tutorialStep = -1;

    // Component events -------
    void Awake() 
		{
      // Singleton
      instance = this;
    }

    /// <summary>
    /// On a Samsung device reporting a 740 virtual height, moves the indicators down 24 and lowers
    /// the top of the toast column by 24.
    /// </summary>
    void Start()
    {
      // Because the S8 screen doesn't have 740 height
      if (Utils.isSamsungGalaxyS8)
      {
        var indicators = transform.Find("Indicators") as RectTransform;
        indicators.anchoredPosition = Vector2.down * 24f;
        toasts.offsetMax = new Vector2(toasts.offsetMax.x, toasts.offsetMax.y - 24f);
      }

      // Delay the bling bling
      DelayPulseStorePlusIcon();
    }
    
    /// <summary>
    /// Escape is ignored while the loader is loading. Otherwise it closes the loader first, then
    /// steps back in the menu, and with both closed it opens the quit page.
    /// </summary>
    void Update() 
    { 
		// On escape button
		if (Input.GetKeyDown(KeyCode.Escape) && !instance.loader.isLoading)
		{
			if (instance.loader.isOpened) instance.loader.Hide();
			else if (menu.isOpened) menu.Escape();
			else menu.Open("quit", 0);
		}
    }

		
		// Menu events -------------
    public void OnLanguageChange(string value)
    {
      // steering stays null until SetSteering runs.
      if (steering != null) steering.OnLanguageChange(value);
      dialog.OnLanguageChange(value);
      menu.OnLanguageChange(value);
    }

    /// <summary>
    /// Resumes the tutorial at the saved Human.tutorial index, which can be a later step.
    /// </summary>
    public void OnSplashLoad()
    {
      // Spawn tutorial mode if is first time player
      if (Human.isTutorial) ShowTutorial(Human.tutorial);

      // Fade profile indicators
      profileIndicator.FadeIn(5f);
    }

    public void OnSettingsClick()
    {
			// Open menu
			menu.Open("settings", 0);
      PlayAudioClick();
		}	
		
		public void OnInventoryClick()
		{
			// Open menu
			menu.Open("inventory", 0);
			PlayAudioClick();
		}
		
		public void OnStoreClick()
		{
			// Open menu
			menu.Open("earnings", 0);
			PlayAudioClick();
		}


    // Behaviour methods -------
    public Sprite GetCurrencyIcon(string slug)
    {
      // "coin" maps to index 1; any other slug, null included, maps to index 0.
      if (slug == "coin") return currenciesSprites[1];
      else return currenciesSprites[0];
    }
		
    /// <summary>
    /// Picks the child of Steering with the given name, enables only that one, and keeps its
    /// Steering component so OnLanguageChange can reach it.
    /// </summary>
    public void SetSteering(string name)
    {
			// Set UI actions
      var container = transform.Find("Steering");
      var chosen = container.Find(name);
      // All steering children are disabled before the chosen one is enabled. If no child has that
      // name, chosen is null.
      container.ToggleChildren(false);
      chosen.gameObject.SetActive(true);

      // Set current steering
			steering = chosen.GetComponent<Steering>();
    }

    /// <summary>
    /// Returns null at 8 toasts or when the name is taken. An empty name becomes "Toast" and is not
    /// checked for duplicates.
    /// </summary>
    public Toast CreateToast(bool inMenu, string name)
    {
      var parent = inMenu ? menu.toasts : toasts;
      int children = parent.childCount;

      // Exists maximum or already exists a toast with this name
      if (children >= 8) return null;
      if (string.IsNullOrEmpty(name)) name = "Toast";
      else if (parent.Find(name) != null) return null;

      // Position the toast and stack it on the toasts column
      const float offset = Toast.blockHeight;
      // Stacks by count. For example, with 3 existing toasts the new one sits at 3 block heights.
      float position = children * offset;

      // Spawn a new toast
      var toast = Utils.Instantiate(toastPrefab, name, parent).GetComponent<Toast>();
      toast.desiredOffset = position;
      // Offset and target are equal, so the toast appears in place rather than sliding.
      toast.offset = position;

      return toast;
    }

    /// <summary>
    /// Searches only the HUD column, never the menu's toasts.
    /// </summary>
    public Toast GetToast(string name)
    {
      var child = toasts.Find(name);
      if (child != null) return child.GetComponent<Toast>();
      else return null;
    }

    public void ShowOverlay(string status)
    {
      var text = overlay.Find("Status").GetComponent<Text>();
      text.text = status;

      overlay.gameObject.SetActive(true);
    }

    public void HideOverlay()
    {
      overlay.gameObject.SetActive(false);
    }

    // Sounds -----------------
    public void PlayInteractionAudio(AudioClip audioClip, bool queue = false)
		{
      // With queue set, a new sound is dropped while one is playing; otherwise PlayOneShot
      // overlaps them.
      if (queue && interactionAudioSource.isPlaying) return;
			interactionAudioSource.PlayOneShot(audioClip);
		}

    public void PlayAudioClick(bool queue = false)
    { 
      PlayInteractionAudio(clickAudioClip, queue);
    }

    public void PlayAudioDing(bool queue = false)
    {
      PlayInteractionAudio(dingAudioClip, queue);
    }

    public void PlayAudioError(bool queue = false)
    {
      PlayInteractionAudio(errorAudioClip, queue);
    }

    public void PlayAudioPurchase(bool queue = false)
    {
      PlayInteractionAudio(purchaseAudioClip, queue);
    }

    public void FadeInMenuAudio(float duration = 0.3f, float volume = 0.6f)
    {
      var initialVolume = menuAudioSource.volume;
      // Both fades share the tween name "fadeMenuAudio" and start from the current volume.
      TweenManager.AddTween(gameObject, "fadeMenuAudio", true, false, duration, TweenEasing.Linear, delegate(float delta, float spent)
      {
        menuAudioSource.volume = Mathf.Lerp(initialVolume, volume, delta);
      }, null);

      menuAudioSource.Play();
    }

    public void FadeOutMenuAudio(float duration = 0.3f)
    {
      var initialVolume = menuAudioSource.volume;
      TweenManager.AddTween(gameObject, "fadeMenuAudio", true, false, duration, TweenEasing.Linear, delegate(float delta, float spent)
      {
        menuAudioSource.volume = Mathf.Lerp(initialVolume, 0f, delta);
      }, delegate
      {
        // The source stops only when the fade-out finishes.
        menuAudioSource.Stop();
      });
    }

    // Tutorial ---------------
    public void ShowTutorialStep()
    {
      // Throws if no "Step-N" child exists for the current index.
      var child = tutorial.Find("Step-" + tutorialStep) as RectTransform;
      var step = child.GetComponent<TutorialStep>();
      step.Show();
    }

    public void HideTutorialStep(float delay, UnityAction onHide = null)
    {
      // -1 means no tutorial is running.
      if (tutorialStep < 0) return;

      // Get current step
      var child = tutorial.Find("Step-" + tutorialStep) as RectTransform;

      // If is showing
      if (child.gameObject.activeSelf) 
      {
        var step = child.GetComponent<TutorialStep>();
        // Skips steps already hiding, so repeated move events do not restart the delay.
        if (!step.isHidden)
        {
          // Disable tutorial if setted
          if (tutorialStep >= tutorialSteps - 1)
          {
            if (Human.isTutorial) Human.tutorial = -1;
            step.Hide(delay, HideTutorial);
          }
          // Wait for order to finish
          else step.Hide(delay, onHide);
        }
      }
    }

    public void HideTutorialStepOnMove(float value)
    {
      // All steps but first means move ---------
      if (value == 0) return;

      // Steps 0, 1, 3 and 5 close when the player moves; steps 2 and 4 are left open.
      switch (tutorialStep)
      {
        case 0: HideTutorialStep(1.0f); break;
        case 1: HideTutorialStep(4.0f); break;
        case 3: HideTutorialStep(4.0f); break;
        case 5: HideTutorialStep(4.0f); break;
      }
    }

    public void NextTutorialStep()
    {
      // Hide current step if is showing
      var current = tutorialStep;
      // Step 0 is never hidden here; it closes on movement or through its skip button.
      if (current > 0) HideTutorialStep(0f);
      
      // Save the new current step if is tutorial
      if (Human.isTutorial) Human.tutorial++;

      // Create the new step in its turn
      tutorialStep++; CreateTutorialStep(tutorialStep);
    }

    public void ShowTutorial(int startIndex)
    {
      tutorial.gameObject.SetActive(true);
      CreateTutorialStep(startIndex);
      tutorialStep = startIndex;
    }

    /// <summary>
    /// Destroys every step card and resets the index, after which HideTutorialStep does nothing.
    /// </summary>
    void HideTutorial()
    {
      // Destroy steps and tutorial object
      foreach (Transform step in tutorial) Destroy(step.gameObject);
      tutorial.gameObject.SetActive(false);
      tutorialStep = -1;
    }

    // Custom behaviour -------
    public void PurchaseFeedback()
    {
      // Only show feedback when on the menu
      if (menu.isOpened)
      {
        // Random.Range with int bounds excludes the maximum, so the keys run from praise_0 to
        // praise_4.
        int random = Random.Range(0, purchasePraises);
        Toast.CreateInMenu(string.Empty, Localization.Get("praise_" + random), 1f, Toast.successColor);
      }
      // Player see the order on scene
      PlayAudioPurchase();
    }

    public void SetPixelDensity(float value)
    {
      GetComponent<CanvasScaler>().scaleFactor = value;
    }

    void DelayPulseStorePlusIcon() 
    {
      // The step callback is null, so this is a pure 10-second wait, with PulseStorePlusIcon as
      // its completion.
      TweenManager.AddTween(storePlusIcon.gameObject, "delay", true, false, 10f, TweenEasing.Linear, null, PulseStorePlusIcon);
    }

    void PulseStorePlusIcon() 
    {
      // Scale animation
      TweenManager.AddTween(storePlusIcon.gameObject, "pulse", true, false, 0.4f, TweenEasing.EaseInCubic, Tween.CreateStepScale2D(storePlusIcon, storePlusIcon.localScale.x, 1.4f), delegate
      {
        // After growing to 1.4 in 0.4 seconds, the icon shrinks back to 1 over 1 second while
        // making one full turn over 2 seconds.
        TweenManager.AddTween(storePlusIcon.gameObject, "pulse", true, false, 1f, TweenEasing.EaseInCubic, Tween.CreateStepScale2D(storePlusIcon, storePlusIcon.localScale.x, 1f), null);

        // Rotate animation
        TweenManager.AddTween(storePlusIcon.gameObject, "rotate", true, false, 2f, TweenEasing.EaseInCubic, delegate (float delta, float spent)
        {
          // Vector3.back makes z run from 0 to -360 as delta goes from 0 to 1.
          storePlusIcon.eulerAngles = Vector3.back * delta * 360f; 
        }, null);
      });

      // Queues the next wait right away, so pulses start about every 10 seconds.
      DelayPulseStorePlusIcon();
    }

    /// <summary>
    /// Builds card N from the keys tutorial_title_N and tutorial_description_N and shows N+1 as its
    /// number.
    /// </summary>
    void CreateTutorialStep(int index)
    {
      // Get texts
      string title = Localization.Get("tutorial_title_" + index);
      string description = Localization.Get("tutorial_description_" + index);

      // Spawn step
      var child = Utils.Instantiate(tutorialStepPrefab, "Step-" + index, tutorial);
      var tutorialStepScript = child.GetComponent<TutorialStep>();

      // Customize
      tutorialStepScript.SetColor(Environment.equipped.model.colors.ui);
      tutorialStepScript.SetStepNumber(index + 1);
      tutorialStepScript.SetText(title, description);

      switch(index)
      {
        // Tutorial skip button
        case 0: 
          tutorialStepScript.SetButtonLabel(Localization.Get("tutorial_skip"));
          tutorialStepScript.AddButtonListener
          (delegate
          {
            // Skipping hides the card at once, then clears the saved progress and destroys the
            // tutorial once the scale-out ends.
            HideTutorialStep(0f, delegate
            {
              if (Human.isTutorial) Human.tutorial = -1;
              HideTutorial();
            });
          }); 
          tutorialStepScript.ToggleButton(true); 
          break;

        // Only steps 1, 3 and 5 get a building picture.
        case 1: 
          tutorialStepScript.SetImage(tutorialStorageBuilding);
          break;

        case 3:
          tutorialStepScript.SetImage(tutorialRechargeBuilding);
          break;

        case 5:
          tutorialStepScript.SetImage(tutorialShopBuilding);
          break;
      }

      // Shown last, after text, image and button have set the height.
      tutorialStepScript.Show();
    }
	}
}
