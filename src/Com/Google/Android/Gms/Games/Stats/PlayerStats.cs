namespace Com.Google.Android.Gms.Games.Stats {
    /*

    Note that the "session percentile" and "spend percentile" fields are not percentiles by themselves. Instead, they take relatively high values for
    players that are in the top percentile of their player group. As these values are relative to the specific player group they are not interesting 
    to report to the game client.

    */
    public interface PlayerStats
    {
        //
        // Summary:
        //     Gets the average length of the player's playing session in minutes.
        float getAverageSessionLength();
        //
        // Summary:
        //     Gets the likelihood of the player spending in the next X days, where X is the
        //     parameter the user passed in to Android.Gms.Games.Stats.IStats.LoadPlayerStatsAsync(Android.Gms.Common.Api.IGoogleApiClient,System.Boolean).
        float getSpendProbability();
        //
        // Summary:
        //     Gets the probability of the player choosing to stop playing the game.
        float getChurnProbability();
        //
        // Summary:
        //     Gets the number of days that have passed since the player last played the game.
        int getDaysSinceLastPlayed();
        //
        // Summary:
        //     Gets the number of in-app purchases the player has made.
        int getNumberOfPurchases();
        //
        // Summary:
        //     Gets the number of game play sessions the player has played.
        int getNumberOfSessions();
        //
        // Summary:
        //     Gets the player session percentile. This is not a percentile in the standard
        //     sense, and will take relatively high values for players that are in the top percentile
        //     of their player group.
        float getSessionPercentile();
        //
        // Summary:
        //     Gets the player spend percentile. This is not a percentile in the standard sense,
        //     and will take relatively high values for players that are in the top percentile
        //     of their player group.
        float getSpendPercentile();
        //
        // Summary:
        //     Gets the player probability that he or she will be a high spender. This currently
        //     applies only to returning users.
        float getHighSpenderProbability();
        //
        // Summary:
        //     Gets the total amount of in-app purchase spend in USD that we expect the player
        //     to have in the next 28 days. This is predicted for new players, and updated for
        //     returning ones.
        float getTotalSpendNext28Days();
    }
}
