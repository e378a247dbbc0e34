// The scenes as the engine would load them from their files, built in code: each holds what its scripts look up.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// These two ids go both to the store's product list in Host.Setup and to the main menu's
    /// PurchaseController, and they are the same strings in each.
    /// </summary>
    public const string RemoveAdsId = "com.studio.robot.removeads";
    public const string CoinsId = "com.studio.robot.coins";

    /// <summary>
    /// SetParent with false keeps local values, and the position is set after it, so x, y and z are
    /// local to the parent. The active flag is applied last, once the object sits in its place.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null, bool active = true, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The object takes the active flag before the component is added to it.
    /// </summary>
    public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static Text Label(string name, string text, GameObject parent = null)
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button whose onClick calls the action, as the scene file wires it.</summary>
    public static Button ButtonTo(string name, GameObject parent, UnityAction onClick, bool active = true)
    {
        Button button = Add<Button>(name, parent, active);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// The MainCamera tag lets Camera.main find this camera, which is where Engine's pointer
    /// raycast starts. The camera sits one unit up and at z along the view axis.
    /// </summary>
    public static Camera MainCamera(GameObject parent = null, float z = -10f)
    {
        Camera cam = Add<Camera>("Main Camera", parent);
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0f, 1f, z);
        return cam;
    }

    public static Sprite Sprite(string name) { return new Sprite { name = name }; }

    public static void TapToPlay()
    {
        Add<TaptoPlayScript>("TapToPlay");
    }

    public static void MainMenu()
    {
        MainCamera();
        GameObject canvas = Obj("Canvas");
        // The exit dialog starts hidden. Its No button hides it again and its Yes button calls the
        // menu's Exit.
        ExitDialog exit = Add<ExitDialog>("ExitDialog", canvas, false);
        exit._adsImage = Add<Image>("AdImage", exit.gameObject);
        // The ad image is also a button wired to OnAdsButtonClick, so a tap on the shown promotion
        // goes through the dialog.
        exit._adsImage.gameObject.AddComponent<Button>().onClick.AddListener(exit.OnAdsButtonClick);
        exit.adsArray = new[]
        {
            new Ads { _image = Sprite("PromoRacing"), _url = "https://play.example/store/apps/details?id=com.studio.racing", BundleId = "com.studio.racing" },
            new Ads { _image = Sprite("PromoPuzzle"), _url = "https://play.example/store/apps/details?id=com.studio.puzzle", BundleId = "com.studio.puzzle" },
        };
        MainMenu menu = Add<MainMenu>("MainMenu", canvas);
        menu.ExitDialog = exit.gameObject;
        ButtonTo("YesButton", exit.gameObject, menu.Exit);
        ButtonTo("NoButton", exit.gameObject, () => exit.gameObject.SetActive(false));
        RatingDialog rating = Add<RatingDialog>("RatingDialog", canvas);
        rating.RateUsDilog = Obj("RateUsPrompt", canvas);
        // Each pass of foreach has its own answer variable, so each button sends its own word
        // ("yes", "no" or "later") to eventHandler.
        foreach (string answer in new[] { "yes", "no", "later" })
            ButtonTo(answer, rating.RateUsDilog, () => rating.eventHandler(answer));
        Add<PurchaseController>("PurchaseController").PurchaseId = new[] { RemoveAdsId, CoinsId };
        Add<ReportAnalytics>("ReportAnalytics");
        Add<TextSettings>("TextSettings").globalFontStyle = new Font { name = "RobotFont" };
        Label("Title", "Robot Transform", canvas);
        Label("PlayLabel", "Play", canvas);
        Label("ExitLabel", "Exit", canvas);
        // The box collider is what Engine.MouseOver's raycast can hit, so this object gets
        // OnMouseEnter and OnMouseExit as the mouse moves over it.
        GameObject more = Obj("MoreGamesText", canvas, true, 0f, 1f, 0f);
        more.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Highlight" };
        more.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 0.2f);
        more.AddComponent<TormeNia.highlightAnimated>();
    }

    public static void VehicleSelection()
    {
        MainCamera();
        GameObject canvas = Obj("Canvas");
        BusSelection garage = Add<BusSelection>("BusSelection");
        garage.buses = new GameObject[3];
        garage.specs = new GameObject[3];
        // Buses stand 20 units apart on x at the scene root (0, 20 and 40). Only the first specs
        // panel starts visible.
        for (int i = 0; i < 3; i++)
        {
            garage.buses[i] = Obj("Bus" + (i + 1), null, true, i * 20f, 0f, 0f);
            garage.specs[i] = Obj("Specs" + (i + 1), canvas, i == 0);
        }
        // Prices are indexed like the buses: Bus1 costs 0, Bus2 costs 300 and Bus3 costs 800.
        garage.prices = new[] { 0, 300, 800 };
        garage.lockImage = Obj("LockImage", canvas);
        garage.buyButton = ButtonTo("BuyButton", canvas, garage.BuyButton).gameObject;
        garage.totalEarning = Label("CoinsText", "0", canvas);
        garage.price = Label("PriceText", "", canvas);
        garage.cameraOffset = new Vector3(0f, 3f, 0f);
        garage.leftButton = Obj("LeftArrow", canvas);
        garage.RightButton = Obj("RightArrow", canvas);
    }

    public static void LevelSelection()
    {
        GameObject canvas = Obj("Canvas");
        LevelSelect select = Add<LevelSelect>("LevelSelect", canvas);
        select.Locked = true;
        // The load screen starts hidden, with its fill bar inside it.
        select.Load_Screen = Obj("LoadScreen", canvas, false);
        select.FillBar = Add<Slider>("FillBar", select.Load_Screen);
        select.LevelButtons = new List<Button>();
        for (int i = 1; i <= LevelCount; i++)
        {
            // The for loop shares one i across passes. Without this copy, every button's lambda
            // would see the value i has after the loop, LevelCount + 1.
            int level = i;
            select.LevelButtons.Add(ButtonTo("Level" + i, canvas, () => select.PlayLevel(level)));
        }
    }
}
