// The host's part, as the engine would do it: build settings, plug-in settings, the player loop and typed input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public static class Host
{
    /// <summary>
    /// The time step of every frame the host runs: each command ends with one Step of this size,
    /// and `wait 1` runs about sixty of them before that closing frame.
    /// </summary>
    public const float Frame = 1f / 60f;

    /// <summary>A fresh engine: layers, plug-in settings and the five scenes in build order.</summary>
    public static void Setup(string prefsFile = null)
    {
        // Engine.Reset runs first because it wipes PlayerPrefs and calls Application.ResetState,
        // so the prefs file and the platform below are set after that wipe rather than before it.
        Engine.Reset();
        ConsoliAds.Reset();
        // Clearing the billing listeners keeps scripts from an earlier setup from hearing purchase
        // answers raised for this one.
        Billing.ResetForTest();
        if (prefsFile != null)
            PlayerPrefs.UseFile(prefsFile);
        Application.platform = RuntimePlatform.Android;
        // Naming the layers lets code that calls LayerMask.NameToLayer("Body") or
        // NameToLayer("Player") get the layer numbers that Scenes fixes.
        LayerMask.SetLayerName(Scenes.BodyLayer, "Body");
        LayerMask.SetLayerName(Scenes.PlayerLayer, "Player");
        // The layer collision matrix: bodies float or swim in the sea by script; what else falls on it stops there.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Water"), Scenes.BodyLayer);
        // The ads singleton gets its store links, support contact and app identity as plain
        // strings.
        ConsoliAds ads = ConsoliAds.Instance;
        ads.moreFunURL = "https://play.example/store/apps/developer?id=studio";
        ads.rateUsURL = "https://play.example/store/apps/details?id=com.studio.robot";
        ads.supportEmail = "support@studio.example";
        ads.productName = "Robot Transform";
        ads.bundleVersion = "1.0";
        ads.platform = "Android";
        // The product list holds the same two ids that Scenes.MainMenu gives its
        // PurchaseController.
        NPSettings.Billing.Products = new[] { new BillingProduct(Scenes.RemoveAdsId), new BillingProduct(Scenes.CoinsId) };
        // Registration order is the build index: TapToPlay is 0, which Start loads when no name is
        // given, and GamePlay is 4.
        Engine.AddScene("TapToPlay", Scenes.TapToPlay);
        Engine.AddScene("MainMenu", Scenes.MainMenu);
        Engine.AddScene("VehicleSelection", Scenes.VehicleSelection);
        Engine.AddScene("LevelSelection", Scenes.LevelSelection);
        Engine.AddScene("GamePlay", Scenes.GamePlay);
    }

    /// <summary>Loads scene 0 or the named one and plays its first frame.</summary>
    public static void Start(string scene = null)
    {
        // SceneIndex gives -1 for an unknown name, and LoadScene then throws ArgumentException.
        // The frame after the load sends Start and the first Update to the new scene's scripts.
        Engine.LoadScene(scene == null ? 0 : Engine.SceneIndex(scene));
        Engine.Step(Frame);
        Console.WriteLine("[host] scene " + Engine.ActiveSceneName);
    }

    /// <summary>
    /// Sends OnApplicationQuit to every live behaviour, disabled ones included. No frame runs after
    /// it.
    /// </summary>
    public static void Quit() { Engine.Quit(); }

    /// <summary>Runs one typed command, then one frame; false on `quit`.</summary>
    public static bool Execute(string line)
    {
        // Splitting drops empty entries, so runs of spaces make no empty words. A blank line, or
        // one starting with #, is skipped with no frame stepped.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
            return true;
        // Remembered so that, after the closing frame, a scene change can be reported. Such a
        // change includes a load a script requested, which Step carries out at its end.
        int scene = Engine.ActiveSceneIndex;
        // The engine starts what a load or a switch-on brought before any input reaches it.
        Engine.StartPending();
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                // One word after click presses that Button as a touch would. Two or more words
                // call a method by name, with any further words joined into its single argument,
                // so `click LevelSelect PlayLevel 3` calls PlayLevel with 3.
                case "click":
                    if (w.Length == 2)
                        Press(w[1]);
                    else
                        Click(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
                    break;
                // The last word is the value and every word between is the path, so a path with
                // spaces still works: `slide LoadScreen/FillBar 0.5` sets that slider to 0.5.
                case "slide": Slide(string.Join(" ", w, 1, w.Length - 2), Number(w[w.Length - 1])); break;
                case "key":
                    // The key is parsed ignoring case and held down for one frame of its own. It
                    // is released before the common frame below, so a `key` command takes two
                    // frames.
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    Input.SetKey(key, true);
                    Engine.Step(Frame);
                    Input.SetKey(key, false);
                    break;
                // press and release only change the button state; scripts see it in the frame that
                // follows.
                case "press": Input.SetButton(w[1], true); break;
                case "release": Input.SetButton(w[1], false); break;
                case "axis": Input.SetAxis(string.Join(" ", w, 1, w.Length - 2), Number(w[w.Length - 1])); break;
                case "mouse": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0f); break;
                // wait runs its frames here, and the common frame below adds one more.
                case "wait": Engine.Run(Number(w[1]), Frame); break;
                // show and status print at once and return before the frame step, so they never
                // advance time; an unknown command does the same.
                case "show": Console.WriteLine(Show(string.Join(" ", w.Skip(1)))); return true;
                case "status": Console.WriteLine(Status()); return true;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                default: Console.WriteLine("[host] unknown command: " + w[0]); return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException || e is InvalidOperationException)
        {
            // Only these input errors are caught; the message is printed and the closing frame is
            // skipped. A missing word gives IndexOutOfRangeException, and
            // ArgumentOutOfRangeException from too few words counts as an ArgumentException. Any
            // other exception leaves Execute.
            Console.WriteLine("[host] " + e.Message);
            return true;
        }
        // Every command that gets here ends with one frame, so its effect has passed through
        // Update, coroutines and LateUpdate before the next line is read.
        Engine.Step(Frame);
        if (Engine.ActiveSceneIndex != scene)
            Console.WriteLine("[host] scene " + Engine.ActiveSceneName);
        return true;
    }

    /// <summary>
    /// Invariant culture keeps the dot as the decimal mark whatever the machine's locale, so "0.5"
    /// always parses as one half.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// At most two decimals, with trailing zeros dropped: 2.5 prints "2.5", 3 prints "3" and 1.256
    /// prints "1.26".
    /// </summary>
    static string Value(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

    /// <summary>
    /// Engine.Find also returns inactive objects. The thrown ArgumentException reaches Execute's
    /// catch and is printed there.
    /// </summary>
    static GameObject Object(string path)
    {
        GameObject go = Engine.Find(path);
        if (go == null)
            throw new ArgumentException("no object " + path);
        return go;
    }

    /// <summary>Calls METHOD on the object's first script that has it, with ARG converted.</summary>
    static void Click(string path, string method, string arg)
    {
        GameObject go = Object(path);
        if (!go.activeInHierarchy)
            throw new InvalidOperationException(path + " is not active");
        // Scripts are tried in component order, and the first public method with the name wins.
        // Its parameter count must be 0 with no argument or 1 with one. Unlike Press, only
        // activeInHierarchy is checked, not interactable or canvas groups.
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = mb.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null)
                continue;
            // The argument text is converted to the parameter's type, so "3" becomes the int 3 for
            // PlayLevel(int).
            object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            Console.WriteLine("[host] click " + path + " " + method + (arg == null ? "" : " " + arg));
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps an exception the method throws in TargetInvocationException.
                // Logging the inner one lets the command finish and its frame run, as a script
                // error does in the engine.
                Debug.LogException(e.InnerException);
            }
            return;
        }
        // Reached when no script has a matching method, including a method whose argument count
        // differs.
        throw new ArgumentException("no method " + method + " on " + path);
    }

    /// <summary>A touch on a button: its onClick runs, as the engine's event system does, if the touch reaches it.</summary>
    static void Press(string path)
    {
        Button button = Touched<Button>(path);
        Console.WriteLine("[host] click " + path);
        try
        {
            // A listener's exception is logged, not thrown, so the command's frame still runs.
            button.onClick.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>A drag on a slider to VALUE.</summary>
    static void Slide(string path, float value)
    {
        // The same reach checks as a button press run before the value is set.
        Touched<Slider>(path).value = value;
        Console.WriteLine("[host] slide " + path + " " + value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>The control, if a touch reaches it: active, interactable, and under no group that lets raycasts through.</summary>
    static T Touched<T>(string path) where T : Selectable
    {
        GameObject go = Object(path);
        T control = go.GetComponent<T>();
        if (control == null)
            throw new ArgumentException(path + " is not a " + typeof(T).Name);
        if (!go.activeInHierarchy)
            throw new InvalidOperationException(path + " is not active");
        if (!control.interactable)
            throw new InvalidOperationException(path + " is not interactable");
        // The walk starts at the control itself and goes up to the root. A CanvasGroup with
        // blocksRaycasts false on the control or on any ancestor stops the touch; group alpha and
        // the group's interactable flag are not checked.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.blocksRaycasts)
                throw new InvalidOperationException(path + " is under " + t.name + ", which blocks no raycasts");
        }
        return control;
    }

    /// <summary>The target frame rate, the time scale and the audio pause.</summary>
    public static string Status()
    {
        return "frame rate " + Application.targetFrameRate + ", time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture)
            + ", audio " + (AudioListener.pause ? "paused" : "running");
    }

    /// <summary>The active flag, position and rotation of an object, and the values of the components it has.</summary>
    public static string Show(string path)
    {
        GameObject go = Object(path);
        // "(hidden)" marks an object not active in the hierarchy, whether through its own flag or
        // through an inactive ancestor.
        string s = path + ": active " + go.activeSelf + (go.activeInHierarchy ? "" : " (hidden)") + ", position " + go.transform.position
            + ", rotation " + go.transform.eulerAngles;
        // Red is reported only for a colour exactly equal to Color.red.
        Text text = go.GetComponent<Text>();
        if (text != null)
            s += ", text \"" + text.text + "\"" + (text.color == Color.red ? " red" : "") + (text.font != null ? ", font " + text.font.name : "");
        Slider slider = go.GetComponent<Slider>();
        if (slider != null)
            s += ", slider " + Value(slider.value) + "/" + Value(slider.maxValue);
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (group != null)
            s += ", alpha " + group.alpha + (group.blocksRaycasts ? ", touchable" : "");
        Button button = go.GetComponent<Button>();
        if (button != null)
            s += button.interactable ? ", interactable" : ", not interactable";
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite != null)
            s += ", sprite " + image.sprite.name;
        Health health = go.GetComponent<Health>();
        if (health != null)
            s += ", health " + Value(health.CurrentHealth) + "/" + Value(health.StartingHealth);
        Renderer renderer = go.GetComponent<Renderer>();
        // LineRenderer is tested first because it is itself a Renderer; it reports only its
        // enabled flag, never its material.
        if (renderer is LineRenderer)
            s += renderer.enabled ? ", line on" : ", line off";
        else if (renderer != null && renderer.sharedMaterial != null)
        {
            Material material = renderer.sharedMaterial;
            s += ", material " + material.name;
            // Every float and vector property of the shared material is listed, and floats are
            // rounded by Value.
            foreach (string name in material.GetPropertyNames(MaterialPropertyType.Float))
                s += " " + name + " " + Value(material.GetFloat(name));
            foreach (string name in material.GetPropertyNames(MaterialPropertyType.Vector))
                s += " " + name + " " + material.GetVector(name);
        }
        MeshFilter filter = go.GetComponent<MeshFilter>();
        // The triangle index list holds three indices per triangle, so 36 indices print as 12
        // triangles.
        if (filter != null && filter.sharedMesh != null)
            s += ", mesh " + filter.sharedMesh.vertices.Length + " vertices " + filter.sharedMesh.triangles.Length / 3 + " triangles";
        AudioSource audio = go.GetComponent<AudioSource>();
        if (audio != null)
            s += (audio.isPlaying ? ", playing" : ", not playing") + (audio.clip != null ? " " + audio.clip.name : "") + " at pitch " + Value(audio.pitch);
        Animator animator = go.GetComponent<Animator>();
        // An empty current state adds nothing to the line.
        if (animator != null && animator.currentState != "")
            s += ", animator state " + animator.currentState;
        return s;
    }
}
