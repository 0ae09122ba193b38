namespace Com.Google.Android.Gms.Common.Api {
    //
    // Summary:
    //     A callback which can be used to retrieve the result of an asynchronous operation.
    //     This callback is invoked on the main thread.
    public interface ResultCallback<R> where R : Result
    {
        /// <summary>
        /// Receives the finished result. Because R is a Result, getStatus is available.
        /// </summary>
        void onResult(R arg_Result_1);
    }
}
