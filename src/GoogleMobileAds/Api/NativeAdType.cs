namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The types of <see cref="GoogleMobileAds.Api.NativeAd"/> that might be requested.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// The native ad is custom-templated. Only custom template ads are supported.
        /// </summary>
        CustomTemplate,
    }
}
