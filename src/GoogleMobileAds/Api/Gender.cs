namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies a user's gender.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// The user's gender is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// User is a male.
        /// </summary>
        Male,

        /// <summary>
        /// User is a female.
        /// </summary>
        Female
    }
}
