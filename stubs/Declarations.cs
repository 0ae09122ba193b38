// Stands in for the Google Play services, Google Mobile Ads and Mesh Baker types that the partial plug-in files in src/ name: declarations only.
using System;

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<R> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}

namespace DigitalOpus.MB.Core
{
    public class ShaderTextureProperty { }
}
