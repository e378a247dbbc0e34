using UnityEngine;
using UnityEngine.UI;

public class ExitDialog : MonoBehaviour {

    public Image _adsImage;

    public Ads[] adsArray;

    int random; // Variable to generate Random Pop-Up Ads

    private void OnEnable()
    {
        // The integer Range excludes the maximum, so any entry can be picked; adsArray must not be
        // empty.
        random = Random.Range(0, adsArray.Length);

        _adsImage.sprite = adsArray[random]._image; // Pop-Up Image
    }
    public void OnAdsButtonClick()
    {  
        // Reuses the index picked on enable so the click matches the image shown.
        string link = adsArray[random]._url; // Clicked link url

        Application.OpenURL(link); // Opens app store for the respective game

        ConsoliAds.Instance.LogScreen(adsArray[random].BundleId); //Analytics
    }
}
