/*
 * Builds and runs the earnings panel: currency pack buttons, a divider, then one row per reward.
 * Click handlers get the slug back by cutting a fixed prefix off each element's GameObject name,
 * so the "Pack-" and "Reward-" prefixes set at creation must match the Substring offsets. Ad
 * rewards are capped within a time window using a stored timestamp and counter. The external-page
 * reward is granted when the app pauses after the page is opened. Update refreshes reward progress
 * every twelve seconds, and a language change empties the panel so the next focus rebuilds it with
 * the new strings.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using Advertisements;
using Storing.Collections;
using BradaLix.Collections;

namespace BradaLix.UI.Menu
{
    using Social;

    public sealed class MenuEarnings : MenuSection
    {
        /// <summary>
        /// Web address opened for the page reward; it is also wrapped in a deep link when the
        /// native app is present.
        /// </summary>
        private const string facebookPage = "https://www.facebook.com/examplegamepage/";
        
        [SerializeField] private Transform currencyPackButtonPrefab;
        
        /// <summary>
        /// Seconds of frame time since the last Refresh, accumulated in Update.
        /// </summary>
        private float refreshTimeout = 0.0f;
        /// <summary>
        /// Slug of the page reward waiting for OnApplicationPause; null when none is pending.
        /// </summary>
        private string pauseForReward = null;

        public override void OnLanguageChange(string value)
        {
            // Emptying the panel forces OnFocus to rebuild it with the new language, and Refresh
            // skips it while it is empty.
            var layout = GetPageLayout(MenuSection.pagePanel);
            if (layout.childCount > 0) layout.EmptyContent();
        }
        
        public override void OnFocus(string page)
        {
            var layout = GetPageLayout(page);
            switch (page)
            {
                case MenuSection.pagePanel:
                    
                    // Already built, so the existing rows are kept and only the toolbar below is
                    // updated.
                    if (layout.childCount > 0) break;
                    
                    // Add cash in packs
                    foreach (var kvp in Collections.Packs.models)
                    {
                        var slug = kvp.Key;
                        var model = kvp.Value;
                        
                        // The name "Pack-" + slug is what OnCurrencyPackClick strips with
                        // Substring(5) to recover the slug.
                        var element = Utils.Instantiate(currencyPackButtonPrefab, "Pack-" + slug, this.transform).GetComponent<MenuCurrencyPackButton>();
                        element.SetButton(model.payment);
                        element.SetRevenue(model.revenue);
                        element.AddButtonListener(this.OnCurrencyPackClick);
                        
                        layout.Insert(element.rectTransform);
                    }

                    // Add divider
                    var divider = menu.CreateDivider();
                    divider.SetMargins(0.0f, 0.0f, 16.0f);
                    layout.Insert(divider.rectTransform);

                    // Add rewards
                    foreach (var kvp in Collections.Rewards.models)
                    {
                        var slug = kvp.Key;
                        var model = kvp.Value;

                        var title = Collections.Rewards.GetTitle(slug);
                        var description = Collections.Rewards.GetDescription(slug);
                        var label = Localization.Get("reward_get");

                        // The row is named "Reward-" + slug so OnRewardClick, UpdateReward,
                        // Refresh and OnApplicationPause can find it and recover its slug with
                        // Substring(7).
                        var progress = menu.CreateProgress("Reward-" + slug);
                        progress.SetMargins(0.0f, 0.0f, 21.0f);
                        progress.SetText(title, description);
                        progress.SetRevenue(model.revenue, label);
                        progress.AddButtonListener(this.OnRewardClick);
                        // Sets the initial fill without animation.
                        UpdateReward(progress, false);
                        
                        layout.Insert(progress.rectTransform);
                    }
                    
                    // Calculate the whole shop layout size
                    layout.Calculate();
                    break;
            }
            
            // Runs for every page, built or not; the title key is "earnings_" followed by the page
            // name.
            UserInterface.instance.menu.SetToolbar(Localization.Get("earnings_" + page), true);
        }
        
        private void OnCurrencyPackClick(MenuCurrencyPackButton element)
        {
            var slug = element.name.Substring(5);
            // Purchase throws InsufficientBalanceException when funds are short. That case becomes
            // a danger toast and a button shake, while any other exception propagates.
            try
            {
                Collections.Packs.Purchase(slug);
            }
            catch(InsufficientBalanceException)
            {
                Toast.CreateInMenu("insufficient_cash", Localization.Get("insufficient_cash"), 1.0f, Toast.dangerColor);
                element.button.GetComponent<RaisedButton>().Shake();
            }
        }

        private void OnRewardClick(MenuProgress element)
        {
            // Parse
            var slug = element.name.Substring(7);
            var model = Collections.Rewards.models[slug];

            // Iterate its type and give the correct behaviour
            switch(model.type)
            {
                // Ad: An advertisement loaded on demand
                case Collections.Rewards.Model.Type.Ad:
                    
                    var parameters = model.parameters;

                    // Require the reset timestamp
                    var timestamp = new DateTime(2018, 1, 1);
                    // Without a stored timestamp the fixed default stays, so elapsed time is
                    // measured from a fixed past moment. If parsing fails, TryParse sets timestamp
                    // to DateTime.MinValue, which likewise gives a very large elapsed time.
                    string lastTimestamp = Collections.Rewards.instance.GetLastTimestamp(slug);
                    if(!string.IsNullOrEmpty(lastTimestamp))
                        DateTime.TryParse(lastTimestamp, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp);

                    // How much seconds will the reset occur? 
                    var seconds = (float) (DateTime.Now - timestamp).TotalSeconds;
                    // reset is the window length in seconds and length is the number of gifts
                    // allowed inside it; both are read from the model's parameters and cast to
                    // int.
                    var reset = (int) parameters["reset"];
                    if (seconds < reset)
                    {
                        // How much times given?
                        var timesGiven = Collections.Rewards.instance.GetTimesGiven(slug);
                        var length = (int) parameters["length"];
                        // The count is checked only while the window is unexpired; once seconds
                        // reaches reset, the ad is offered regardless of the count. Equality is
                        // the cap: with length 3, the click after three gifts is refused.
                        if (timesGiven == length)
                        {
                            // Be patient and probably watch some ads
                            Toast.CreateInMenu("reward_ad_maximum", Localization.Get("reward_ad_maximum"), 1.0f, Toast.dangerColor);
                            element.button.GetComponent<RaisedButton>().Shake();
                            break;
                        }
                    }
                    
                    // The callback uses seconds and reset as captured at click time, not when the
                    // ad finishes. On success, an expired window first resets the count, and then
                    // Give is told whether the window had expired. The row is refreshed with
                    // animation whether or not the ad succeeded.
                    Advertisement.LoadRewarded(Brain.adFreeDiamond, true, success =>
                    {
                        // Calculate remaining time to reset
                        if (success)
                        {
                            if (seconds >= reset)
                                Collections.Rewards.instance.ResetTimesGiven(slug);
                            
                            Collections.Rewards.instance.Give(slug, (seconds >= reset));
                        }
                        UpdateReward(element, true);
                    });
                    break;
                    
                // User was prompted to visit our page
                case Collections.Rewards.Model.Type.FacebookPage:
                    // Recorded before leaving the app so OnApplicationPause can grant this reward
                    // when the activity goes to the background.
                    pauseForReward = slug;
                    
                    var uriClass = new AndroidJavaClass("android.net.Uri");
                    var page = uriClass.CallStatic<AndroidJavaObject>("parse", facebookPage);
                    
                    var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
                    unityClass.Dispose();

                    var packages = unityActivity.Call<AndroidJavaObject>("getPackageManager");
                    try {
                        // If the native app package is installed and enabled, a deep link wrapping
                        // the page address replaces the web link. When the package is missing,
                        // getApplicationInfo raises an AndroidJavaException, which is swallowed,
                        // and the web link is kept.
                        var application = packages.Call<AndroidJavaObject>("getApplicationInfo", "com.facebook.katana", 0);
                        if(application.Get<bool>("enabled"))
                            page = uriClass.CallStatic<AndroidJavaObject>("parse", "fb://facewebmodal/f?href=" + facebookPage);
                        application.Dispose();
                    }
                    catch(AndroidJavaException) {}
                    uriClass.Dispose();

                    packages.Dispose();
    
                    // An ACTION_VIEW intent with the chosen Uri lets the system pick what opens
                    // the link. The Java references are disposed after the activity is started.
                    var intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW", page);
                    unityActivity.Call("startActivity", intent);
                    page.Dispose();
                    unityActivity.Dispose();
                    intent.Dispose();
                    break;

                // Authenticate with Facebook
                case Collections.Rewards.Model.Type.FacebookLogin:
                    // Cannot give this twice
                    if (Collections.Rewards.instance.WasGiven(slug))
                    {
                        Toast.CreateInMenu("reward_owned", Localization.Get("reward_owned"), 1.0f, Toast.infoColor);
                        element.button.GetComponent<RaisedButton>().Shake();
                    }
                    else if (!FacebookPlatform.isLogged)
                        // Give reward after this
                        FacebookPlatform.Login();
                    break;
            }
        }
        
        /// <summary>
        /// Recomputes one reward row's fill from stored state. For ads the fill is the share of the
        /// cap used in the current window; for the page and login rewards it is full or empty
        /// depending on whether the reward was given.
        /// </summary>
        private void UpdateReward(MenuProgress element, bool animate)
        {
            // Parse
            var slug = element.name.Substring(7);
            var model = Collections.Rewards.models[slug];
            
            switch(model.type)
            {
                case Collections.Rewards.Model.Type.Ad:

                    var parameters = model.parameters;

                    // Require the reset timestamp
                    var timestamp = new DateTime(2017, 1, 1);
                    string lastTimestamp = Collections.Rewards.instance.GetLastTimestamp(slug);
                    if(!string.IsNullOrEmpty(lastTimestamp))
                        DateTime.TryParse(lastTimestamp, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp);
                    
                    // How much seconds will the reset occur? 
                    var seconds = (float) (DateTime.Now - timestamp).TotalSeconds;
                    var reset = (int) parameters["reset"];
                    float fill = 0.0f;

                    // An expired window shows empty. Inside the window the fill is timesGiven /
                    // length, so 2 of 5 gives 0.4; the float cast avoids integer division.
                    if (seconds < reset)
                    {
                        // How much times given?
                        var timesGiven = Collections.Rewards.instance.GetTimesGiven(slug);
                        var length = (int) parameters["length"];
                        fill = (float) timesGiven / length;
                    }
                    
                    element.SetProgressValue(fill, animate);
                    break;
                    
                case Collections.Rewards.Model.Type.FacebookPage:
                    var pageRewardGiven = Collections.Rewards.instance.WasGiven(slug);
                    element.SetProgressValue(pageRewardGiven, animate);
                    break;
                    
                case Collections.Rewards.Model.Type.FacebookLogin:
                    var loginRewardGiven = Collections.Rewards.instance.WasGiven(slug);
                    element.SetProgressValue(loginRewardGiven, animate);
                    break;
            }
        }
        
        private void Refresh()
        {
            var layout = GetPageLayout(MenuSection.pagePanel);
            // Nothing to update until the panel is built, or after a language change emptied it.
            if (layout.childCount == 0) return;

            // Update rewards
            foreach (var kvp in Collections.Rewards.models)
            {
                var slug = kvp.Key;
                
                // Each reward row is looked up by its name.
                var element = layout.GetElement("Reward-" + slug).GetComponent<MenuProgress>();
                UpdateReward(element, true);
            }
        }

        private void Update()
        {
            refreshTimeout += Time.deltaTime;
            // Once more than 12 seconds of frame time have accumulated, the rows are refreshed so
            // ad cooldowns expire visibly without user input, and the counter restarts.
            if (refreshTimeout > 12.0f)
            {
                Refresh();
                refreshTimeout = 0.0f;
            }
        }

        private void OnApplicationPause(bool paused)
        {
            // Fires when the app goes to the background, as it does after OnRewardClick opens the
            // page. The pending reward is given, its row is updated and the slug is cleared, so a
            // later pause does not give it again.
            if (paused && !string.IsNullOrEmpty(pauseForReward))
            {
                var layout = GetPageLayout(MenuSection.pagePanel);
            
                var progress = layout.GetElement("Reward-" + pauseForReward).GetComponent<MenuProgress>();
                Collections.Rewards.instance.Give(pauseForReward, true);
                UpdateReward(progress, false);

                pauseForReward = null;
            }
        }
    }
}
