using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Implement this interface to provide an ad loader implementation which is used to make an ad
    /// request.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// <summary>
        /// LoadAd returns nothing, and its outcome arrives through these events.
        /// </summary>
        event EventHandler<Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<Api.CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
        void LoadAd(Api.AdRequest request);
    }
}
