/*
 * Exposes a custom native template ad: its template id, image bytes and text by asset key, the
 * available asset names, and click and impression reporting.
 */
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// ICustomNativeTemplateClient implements methods for the CustomNativeTemplateAd.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        String GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<String> GetAvailableAssetNames();

        String GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
