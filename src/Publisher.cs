/// <summary>
/// Holds shared string settings. These are the ad placement ids used with Unity Ads, a
/// cross-promotion address, the three store pages indexed by Outro.moreGames, the rating page
/// opened by ShowAdAndLoadLevel.rateNow, the Unity Ads game id, and store links for the start, end
/// and publisher more-games buttons.
/// </summary>
public static class Publisher{
    public const string PlacementAdVideo = "video";
    public const string PlacementAdReward = "rewardedVideo";

    public static string crossPromoUrl = "https://welrevel.com/app-promotion/";

    public static string[] outroFaraway = new[] 
    {
        "market://details?id=com.draledor.faraway",
        "market://details?id=com.draledor.faraway2",
        "market://details?id=com.draledor.faraway3"
    };
    public static string rateUrl = "market://details?id=com.draledor.faraway";
    public static string unityAds = "YOUR_UNITY_ADS_GAME_ID";
    public static string moreGamesStart = "https://play.google.com/store/apps/details?id=air.com.mirabex.dreamcageescape&referrer=utm_source%3Dfaraway%26utm_medium%3Dstartscreen";
    public static string moreGamesEnd = "https://play.google.com/store/apps/details?id=air.com.mirabex.dreamcageescape&referrer=utm_source%3Dfaraway%26utm_medium%3Dmoregames";
    public static string moreGamesPublisher = "https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID";
}
