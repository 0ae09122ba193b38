using System;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// Today's date read online, from the Date header of the answer of url.
/// </summary>
public static class GlobalDateTime
{
    public static string url = "http://www.google.com";

    static bool successfullyGot;

    /// <summary>
    /// A default DateTime means the date could not be got.
    /// </summary>
    public static DateTime GetOnlineDateTime()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return new DateTime();
        }
        DateTime date;
        try
        {
            using (HttpClient client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromSeconds(5);
                using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url)))
                {
                    date = response.Headers.Date.Value.LocalDateTime;
                }
            }
        }
        catch (Exception)
        {
            return new DateTime();
        }
        successfullyGot = true;
        StaticData.SetToday(date);
        return date;
    }

    public static bool OnlineDateTimeWasSuccessfullyGot()
    {
        return successfullyGot;
    }
}
