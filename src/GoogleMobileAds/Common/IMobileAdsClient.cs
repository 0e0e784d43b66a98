namespace GoogleMobileAds.Common
{
    /// <summary>
    /// These calls set app-wide state for the ads SDK rather than state for a single ad.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initialize the Google mobile ads plugin with the given app Id.
        /// </summary>
        void Initialize(string appId);

        /// <summary>
        /// Sets the application volume. The volume should be between 0 and 1.
        /// </summary>
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Mutes the application or not.
        /// </summary>
        void SetApplicationMuted(bool muted);

        /// <summary>
        /// Sets an iOS-Specific setting that instructs the SDK to
        /// pause when the application hits the background or not.
        /// </summary>
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
