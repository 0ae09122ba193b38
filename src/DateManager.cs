using System;
using UnityEngine;

/// <summary>
/// Persistent singleton that hands the online date calls on to GlobalDateTime.
/// </summary>
public class DateManager : MonoBehaviour
{
    public static DateManager Instance = null;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    public DateTime GetOnlineDateTime()
    {
        return GlobalDateTime.GetOnlineDateTime();
    }

    public bool OnlineDateTimeWasSuccessfullyGot()
    {
        return GlobalDateTime.OnlineDateTimeWasSuccessfullyGot();
    }
}
