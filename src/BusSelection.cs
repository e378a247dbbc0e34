/*
 * Drives a vehicle showroom in which the left and right buttons cycle through the buses array. The
 * camera eases toward the selected bus, and a lock, a buy button and a price are shown from an
 * ownership flag saved in PlayerPrefs. Buying spends Preferences coins. Selecting an owned vehicle
 * loads the next scene in the build order, which reads the static vehicle number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BusSelection : MonoBehaviour
{
    public GameObject[] buses;
    public GameObject[] specs;
    public int[] prices;
    public GameObject lockImage;
    public GameObject buyButton;
    public Text totalEarning;
    public Text price;

    /// <summary>
    /// This number is 1-based (activeObjectIdx + 1) and is static, so it outlives this scene.
    /// LevelManager uses it to pick which player child to enable.
    /// </summary>
    public static int vehcileNumber;
    public int activeObjectIdx;

    public Vector3 cameraOffset;
    public GameObject leftButton, RightButton;

    private void Update()
    {
        // Each frame the camera moves part of the way toward a point 15 units behind the bus,
        // measured along the camera's own forward axis, plus cameraOffset. With a factor of
        // deltaTime * 5, at 60 fps about 8% of the remaining gap closes per frame.
        Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, buses[activeObjectIdx].transform.position + -Camera.main.transform.forward * 15 + cameraOffset, Time.deltaTime * 5);
        Camera.main.transform.rotation = buses[activeObjectIdx].transform.rotation;
    }

    private void OnEnable()
    {
        // Vehicle 1 is always marked as owned whenever the showroom opens, so at least one vehicle
        // can always be selected.
        vehcileNumber = 1;
        PlayerPrefs.SetInt("Vehicle1", 1);
        SetLock();
    }

    private void SetLock()
    {
        // The key is "Vehicle" followed by the 1-based number. A value of 1 means owned. A missing
        // key reads as 0 and is shown as locked with its price.
        if (PlayerPrefs.GetInt("Vehicle" + vehcileNumber) == 1)
        {
            lockImage.SetActive(false);
            buyButton.SetActive(false);
            price.text = "Owned";
        }
        else if (PlayerPrefs.GetInt("Vehicle" + vehcileNumber) == 0)
        {
            // The prices array is indexed from zero, so vehicle 3 uses prices[2].
            price.text = "" + prices[vehcileNumber - 1].ToString();
            lockImage.SetActive(true);
            buyButton.SetActive(true);
        }

        totalEarning.text = "" + Preferences.Instance.Coins.ToString();

    }

    private void SetSpecsAndGUn()
    {
        for (int i = 0; i < buses.Length; i++)
        {
            specs[i].SetActive(false);
        }
        specs[vehcileNumber - 1].SetActive(true);

    }

    public void BackButton()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }
    public void BuyButton()
    {
        // A purchase goes through only when the coins cover the price and the vehicle is not yet
        // owned. On success the price is deducted, the vehicle is flagged as owned, and SetLock
        // refreshes the label and the coin total.
        if (Preferences.Instance.Coins >= prices[vehcileNumber - 1] && PlayerPrefs.GetInt("Vehicle" + vehcileNumber) == 0)
        {
            buyButton.SetActive(false);
            Preferences.Instance.Coins -= prices[vehcileNumber - 1];
            PlayerPrefs.SetInt("Vehicle" + vehcileNumber, 1);
            SetLock();

        }
        else
        {
            Debug.Log("yOU DON HAVE ENOUGH  CASH");
        }

    }
    public void SelectVehicle()
    {
        if (PlayerPrefs.GetInt("Vehicle" + vehcileNumber) == 1)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
        else
        {
            Debug.Log("Please puy the Bus first");
        }

    }


    public void LeftFun()
    {
        activeObjectIdx--;
        // This wraps around: stepping left from index 0 moves to the last bus, and RightFun
        // likewise wraps from the last bus to index 0.
        if (activeObjectIdx == -1)
        {
            activeObjectIdx = buses.Length - 1;
        }
        vehcileNumber = activeObjectIdx + 1;
        SetLock();
        SetSpecsAndGUn();
    }

    public void RightFun()
    {
        activeObjectIdx++;
        if (activeObjectIdx == buses.Length)
        {
            activeObjectIdx = 0;
        }
        vehcileNumber = activeObjectIdx + 1;

        SetLock();
        SetSpecsAndGUn();
    }



}
