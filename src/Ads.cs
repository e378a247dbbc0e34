/*
 * Serializable data for one promoted app: its image, its store link and its bundle identifier.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Ads
{
    public Sprite _image;
    public string _url;
    public string BundleId;
}
