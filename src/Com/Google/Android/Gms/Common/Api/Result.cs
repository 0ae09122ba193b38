namespace Com.Google.Android.Gms.Common.Api {
    /// <summary>
    /// Shared base of asynchronous results, exposing the call's status.
    /// </summary>
    public interface Result {
        //
        // Summary:
        //     Gets a Android.Gms.Common.Api.Status object representing the status of the
        //     methods that this result is representing.
        Status getStatus();
    }
}
