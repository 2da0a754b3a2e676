/*
 * Platform calls to initialize ads with an app id, set app volume or mute, and pause on iOS
 * backgrounding.
 */
namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    public interface IMobileAdsClient
    {
        void Initialize(string appId);
        void SetApplicationVolume(float volume);
        void SetApplicationMuted(bool muted);
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
