/*
 * Shows the player's resources on the map and in levels: the star total, four red heart icons or
 * the golden heart, and the blue heart count. On the map, Start also schedules a date check that
 * retries while offline or while the online time cannot be fetched, then refills red hearts to the
 * maximum once the calendar day has moved past the last recharge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class InterfaceMapValues : MonoBehaviour
{
    public Text StarsCountText;
    public Image RedHeart1;
    public Image RedHeart2;
    public Image RedHeart3;
    public Image RedHeart4;
    public Sprite FilledRedHeart;
    public Sprite EmptyRedHeart;
    public GameObject RedShopButton;
    public GameObject GoldenHeart;
    public Text NumBlueHeartsText;

    /// <summary>
    /// Static total shared by all instances and scenes; UpdateStars only displays it.
    /// </summary>
    public static int StarsCount = 0;
    private int numAttemptsToGetDate = 2;


    void Start()
    {
        if (!GetComponent<InterfaceMapLevels>().inLevelUse)
        {
            // Delayed half a second before the first date check, which happens only on the map.
            Invoke("CheckDateAtStart", 0.5f);
        }
        UpdateStars();
        UpdateRedHearts();
        UpdateBlueHearts();
    }

    public void UpdateStars()
    {
        StarsCountText.text = string.Empty + StarsCount;
    }

    public void UpdateRedHearts()
    {
        if (StaticData.OptionsData.goldenHeart)
        {
            RedHeart3.sprite = FilledRedHeart;
            RedHeart2.sprite = FilledRedHeart;
            RedHeart1.sprite = FilledRedHeart;
            RedShopButton.SetActive(false);
            RedHeart4.gameObject.SetActive(false);
            GoldenHeart.SetActive(true);
            return;
        }
        int numRedHearts = StaticData.OptionsData.numRedHearts;
        // Each icon fills when the count reaches its position: with 2 red hearts, icons 1 and 2
        // are filled and 3 and 4 empty.
        RedHeart4.sprite = numRedHearts < 4 ? EmptyRedHeart : FilledRedHeart;
        RedHeart3.sprite = numRedHearts < 3 ? EmptyRedHeart : FilledRedHeart;
        RedHeart2.sprite = numRedHearts < 2 ? EmptyRedHeart : FilledRedHeart;
        RedHeart1.sprite = numRedHearts < 1 ? EmptyRedHeart : FilledRedHeart;
    }

    public void UpdateBlueHearts()
    {
        NumBlueHeartsText.text = string.Empty + StaticData.OptionsData.numBlueHearts;
    }

    private void CheckDateAtStart()
    {
        // With the golden heart no recharge is needed; the online time is only requested when
        // StaticData.today still holds the default DateTime.
        if (StaticData.OptionsData.goldenHeart)
        {
            if (StaticData.today == new DateTime())
            {
                if (DateManager.Instance != null)
                    DateManager.Instance.GetOnlineDateTime();
                else
                    GlobalDateTime.GetOnlineDateTime();
            }
            return;
        }
        // With no network the check is retried every five seconds for as long as the device stays
        // offline.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Invoke("CheckDateAtStart", 5);
            return;
        }
        DateTime currentDateTime = new DateTime();
        bool onlineDateTimeWasSuccessfullyGot = false;
        if (DateManager.Instance != null)
        {
            currentDateTime = DateManager.Instance.GetOnlineDateTime();
            onlineDateTimeWasSuccessfullyGot = DateManager.Instance.OnlineDateTimeWasSuccessfullyGot();
        }
        else
        {
            currentDateTime = GlobalDateTime.GetOnlineDateTime();
            onlineDateTimeWasSuccessfullyGot = GlobalDateTime.OnlineDateTimeWasSuccessfullyGot();
        }
        // Post-decrement from 2 allows two retries five seconds apart, three fetches in all,
        // before the date is passed on as it is.
        if (!onlineDateTimeWasSuccessfullyGot && numAttemptsToGetDate-- > 0)
        {
            Invoke("CheckDateAtStart", 5);
        }
        else
        {
            CheckDateAtStart(currentDateTime);
        }
    }

    public void CheckDateAtStart(DateTime currentDate)
    {
        // Nothing is recharged unless GlobalDateTime reports a successful online fetch.
        if (!GlobalDateTime.OnlineDateTimeWasSuccessfullyGot())
            return;
        DateTime dateRedHeartsLastRecharged = StaticData.OptionsData.lastDateRedHeartsRecharged;

        // Refills when today is a later day of the same year or a later year: last recharge on day
        // 40 and today day 41 refills, while the same day does not.
        if ((dateRedHeartsLastRecharged.DayOfYear < currentDate.DayOfYear && dateRedHeartsLastRecharged.Year == currentDate.Year) || dateRedHeartsLastRecharged.Year < currentDate.Year)
        {
            StaticData.OptionsData.numRedHearts = StaticData.maxNumRedHearts;
            StaticData.OptionsData.lastDateRedHeartsRecharged = currentDate;
            StaticData.SaveOptionsJson();
            UpdateRedHearts();
            RedShop.CancelNotificationHeartsRestored();
        }
    }
}
