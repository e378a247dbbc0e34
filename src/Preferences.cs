using UnityEngine;

/// <summary>
/// Plain singleton like GameManager, but every value lives in PlayerPrefs, so progress, coins and
/// the remove-ads flag survive a restart.
/// </summary>
public class Preferences
{
    private const string LevelKey = "Level";
    private const string CoinsKey = "Coins";
    private const string RemoveAdsKey = "RemoveAds";

    private static Preferences instance;
    public static Preferences Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Preferences();
            }
            return instance;
        }
    }

    private Preferences()
    {
    }

    #region Getter & Setter

    /// <summary>
    /// Highest unlocked level, 1-based; 1 before anything is saved.
    /// </summary>
    public int Level
    {
        get
        {
            return PlayerPrefs.GetInt(LevelKey, 1);
        }
        set
        {
            PlayerPrefs.SetInt(LevelKey, value);
        }
    }

    public int Coins
    {
        get
        {
            return PlayerPrefs.GetInt(CoinsKey, 0);
        }
        set
        {
            PlayerPrefs.SetInt(CoinsKey, value);
        }
    }

    /// <summary>
    /// 1 once ads are bought off; 0 shows them.
    /// </summary>
    public int RemoveAds
    {
        get
        {
            return PlayerPrefs.GetInt(RemoveAdsKey, 0);
        }
        set
        {
            PlayerPrefs.SetInt(RemoveAdsKey, value);
        }
    }

    #endregion
}
