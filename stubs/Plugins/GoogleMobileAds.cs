// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the game only imports the namespace.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }
}
