namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Positions <c>BannerView</c> within the parent view.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Anchors to the top of the screen. On devices with a soft navigation bar, the ad
        /// is shown underneath it.
        /// </summary>
        Top,

        /// <summary>
        /// Anchors to the bottom of the screen.
        /// On iPhone X, the ad is moved above the navigation bar.
        /// </summary>
        Bottom,

        /// <summary>
        /// Anchors to the top left of the screen. Consider using this when a side menu appears
        /// on the top of the screen. If using orientations other than
        /// <c>ScreenOrientation.AutoRotation</c>, use <c>AdPostion.Top</c> instead.
        /// On devices with a soft navigation bar, the banner is shown underneath.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Anchors to the top right of the screen. Consider using this when a side menu appears
        /// on the top of the screen. If using orientations other than
        /// <c>ScreenOrientation.AutoRotation</c>, use <c>AdPostion.Top</c> instead.
        /// On devices with a soft navigation bar, the ad is shown underneath it.
        /// </summary>
        TopRight,

        /// <summary>
        /// Anchors to the bottom left of the screen. Consider using this when a side menu appears
        /// on the bottom of the screen. If using orientations other than
        /// <c>ScreenOrientation.AutoRotation</c>, use <c>AdPostion.Bottom</c> instead.
        /// On iPhone X, the ad is moved above the navigation bar.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Anchors to the bottom right of the screen. Consider using this when a side menu appears
        /// on the bottom of the screen. If using orientations other than
        /// <c>ScreenOrientation.AutoRotation</c>, use <c>AdPostion.Bottom</c> instead.
        /// On iPhone X, the ad is moved above the navigation bar.
        /// </summary>
        BottomRight,

        /// <summary>
        /// Centers the <c>BannerView</c> on screen.
        /// </summary>
        Center,
    }
}
