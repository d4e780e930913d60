// Does Unity's part for the puzzle doll game: builds the scene in code, calls Awake, Start and Update, and
// delivers the taps, drags and keys read from standard input, one a line (see README.md).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Program {
    static GameObject sRoot;

    public static void Main() {
        // Application.Quit raises quitting, so a quit ends the loop after the line that caused it;
        // the end of input also ends it.
        bool quit = false;
        Application.quitting += () => quit = true;
        Load();
        string line;
        while (!quit && (line = System.Console.ReadLine()) != null) {
            Step(line);
        }
    }

    // Unloads the scene before, builds this one, and starts it.
    public static PuzzleManager Load() {
        // The implicit bool is false before the first load and after a destroy, so only a live
        // earlier scene is torn down; destroying it marks its whole hierarchy gone at once.
        if (sRoot) {
            Object.Destroy(sRoot);
        }
        sRoot = new GameObject("Scene");
        Transform root = sRoot.transform;
        // The manager's fields are filled in by hand below, in place of a serialized scene, and
        // all must be set before Awake is sent at the end.
        PuzzleManager manager = sRoot.AddComponent<PuzzleManager>();

        Transform menu = Make("CanvasMainMenu", root).transform;
        manager.mCanvasMainMenu = menu.gameObject;
        manager.mGroupDoll = Make("GroupDoll", menu);
        manager.mParentalControlButton = MakeButton("Parental", menu);
        // Each switch is three buttons: for example, SoundSwitch with SoundOn and SoundOff as its
        // children.
        manager.mSoundButton = MakeSwitch("Sound", menu);
        manager.mMusicButton = MakeSwitch("Music", menu);

        Transform game = Make("CanvasGame", root).transform;
        manager.mCanvasGame = game.gameObject;
        manager.mGoBackButton = MakeButton("Back", game);
        // Next and Prev are plain holders. The clickable buttons are their children NextButton and
        // PrevButton, which Find reaches only while the holder is active too.
        manager.mGoNextButton = Make("Next", game);
        MakeButton("NextButton", manager.mGoNextButton.transform);
        manager.mGoPrevButton = Make("Prev", game);
        MakeButton("PrevButton", manager.mGoPrevButton.transform);
        // The pads lie at y 384 and at x 150, 512 and 874, which is the centre 512 plus or minus
        // 362. CanvasGame and the root sit at the origin, so these are world positions too.
        manager.mPastillaLeft = Make("PadLeft", game, 150, 384);
        manager.mPastillaCentral = Make("PadCentral", game, 512, 384);
        manager.mPastillaRight = Make("PadRight", game, 874, 384);
        manager.mPartyManager = Make("Party", game).AddComponent<PartyManager>();
        Transform party = manager.mPartyManager.transform;
        manager.mPartyManager.mFireworks = new GameObject[] { Make("Firework1", party), Make("Firework2", party) };
        manager.mProgressBarManager = Make("ProgressBar", game).AddComponent<ProgressBarManager>();
        manager.mProgressBarManager.mBar = Make("Bar", manager.mProgressBarManager.transform).AddComponent<Image>();

        // Pop-ups start inactive, so their buttons can't be clicked until something activates
        // them.
        manager.mPopUpParentalControl = MakePopUp("PopUpParental", root);
        manager.mParentalButtons = new GameObject[4];
        for (int i = 0; i < 4; i++) {
            // Buttons Parental1 to Parental4 sit at index 0 to 3 of mParentalButtons.
            manager.mParentalButtons[i] = MakeButton("Parental" + (i + 1), manager.mPopUpParentalControl.transform);
        }
        GameObject settings = MakePopUp("PopUpSettings", root);
        manager.mPopUpGameSettings = settings;
        // The settings, congratulations and exit buttons get their listeners here; the other
        // buttons get none from this method.
        MakeButton("Close", settings.transform).GetComponent<Button>().onClick.AddListener(manager.ExitParentalMenu);
        MakeButton("Rate", settings.transform).GetComponent<Button>().onClick.AddListener(manager.OpenRateStore);
        MakeButton("MoreGames", settings.transform).GetComponent<Button>().onClick.AddListener(manager.MoreGamesClick);
        MakeButton("Privacy", settings.transform).GetComponent<Button>().onClick.AddListener(() => manager.OpenUrl("https://example.com/privacy"));
        manager.mNoAdsButton = MakeButton("NoAds", settings.transform);
        manager.mUnlockButton = MakeButton("Unlock", settings.transform);
        GameObject congratus = MakePopUp("PopUpCongratus", root);
        manager.mPopUpCongratus = congratus;
        MakeButton("Ok", congratus.transform).GetComponent<Button>().onClick.AddListener(() => congratus.SetActive(false));
        // Unlike the other pop-ups, this one is made with Make, so it starts active.
        manager.mPopUpExit = Make("PopUpExit", root);
        MakeButton("Yes", manager.mPopUpExit.transform).GetComponent<Button>().onClick.AddListener(manager.ExitApp);
        MakeButton("No", manager.mPopUpExit.transform).GetComponent<Button>().onClick.AddListener(manager.ExitExit);

        manager.mSoundSource = Make("SoundSource", root);
        manager.mSoundSource.AddComponent<AudioSource>();
        manager.mMusicSource = Make("MusicSource", root);
        manager.mMusicSource.AddComponent<AudioSource>();
        // Each sound list holds one clip and the music list holds two; the clips are empty, and
        // only their names reach the printed output.
        manager.mSoundEnter = new AudioClip[] { new AudioClip { name = "Enter" } };
        manager.mSoundSuccess = new AudioClip[] { new AudioClip { name = "Success" } };
        manager.mSoundWrong = new AudioClip[] { new AudioClip { name = "Wrong" } };
        manager.mSoundCelebrate = new AudioClip[] { new AudioClip { name = "Celebrate" } };
        manager.mSoundFireworks = new AudioClip { name = "Fireworks" };
        manager.mSoundLock = new AudioClip[] { new AudioClip { name = "Lock" } };
        manager.mSoundClick = new AudioClip { name = "Click" };
        manager.mMusicBackground = new AudioClip[] { new AudioClip { name = "Music1" }, new AudioClip { name = "Music2" } };

        // Three dolls, Doll1 to Doll3 with mDollIndex 1 to 3. Their prefabs have no parent, so
        // they lie outside the tree under sRoot that Find and Look walk.
        manager.mPuzzleDolls = new Item[3];
        for (int i = 0; i < 3; i++) {
            manager.mPuzzleDolls[i] = new Item {
                mPuzzleName = "Doll" + (i + 1),
                mDollIndex = i + 1,
                mPuzzleButtonPrefab = MakeButtonPrefab("Doll" + (i + 1)),
                mPuzzlePrefab = MakeDollPrefab("Doll" + (i + 1))
            };
        }
        // The coming-soon entry has a button prefab but no doll prefab and no doll index.
        manager.mCommingSoonButton = new Item[] { new Item { mPuzzleName = "Coming", mPuzzleButtonPrefab = MakeButtonPrefab("Coming") } };

        // Awake and then Start are sent here, in Unity's order, once the manager is fully wired.
        Send(manager, "Awake");
        Send(manager, "Start");
        return manager;
    }

    // One input, then one frame.
    public static void Step(string line) {
        // Commands are words split on single spaces: click name, key name, drag name x y, and
        // look. Any other first word, or an empty line, just runs a frame.
        string[] words = line.Split(' ');
        if (words[0] == "click") {
            // A missing button is logged by Find, and the click is skipped.
            Find<Button>(sRoot.transform, words[1])?.onClick.Invoke();
        } else if (words[0] == "key") {
            // The name must be a KeyCode member (None, Escape or P); any other name makes
            // Enum.Parse throw.
            Input.keyDown = System.Enum.Parse<KeyCode>(words[1]);
        } else if (words[0] == "drag") {
            PuzzlePiece piece = Find<PuzzlePiece>(sRoot.transform, words[1]);
            // The piece is moved to x, y and dropped there at once, so that point alone decides
            // whether it snaps or goes back.
            PointerEventData drop = new PointerEventData { position = new Vector2(float.Parse(words[2]), float.Parse(words[3])) };
            piece?.OnDrag(drop);
            piece?.OnEndDrag(drop);
        } else if (words[0] == "look") {
            Look(sRoot.transform, "");
        }
        // Update runs after the input, so a key set above is seen by GetKeyDown in this frame; it
        // is cleared right after, so it counts for that frame only.
        Send(sRoot.GetComponent<PuzzleManager>(), "Update");
        Input.keyDown = KeyCode.None;
    }

    static void Send(MonoBehaviour behaviour, string message) {
        // Non-public methods are found as well. For a name the manager lacks, GetMethod gives null
        // and the call throws.
        behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(behaviour, null);
    }

    // The active object of that name that has a T.
    static T Find<T>(Transform parent, string name) where T : Component {
        // The search is depth first in child order, and the first match wins. An inactive object
        // hides its whole subtree, even children that are themselves active.
        foreach (Transform child in parent) {
            if (child.gameObject.activeSelf) {
                // An object of the right name without a T does not end the search: its children
                // are searched next, then the remaining siblings.
                T found = (child.gameObject.name == name ? child.GetComponent<T>() : null) ?? Find<T>(child, name);
                if (found != null) {
                    return found;
                }
            }
        }
        // Only the outermost call logs, so a miss prints one line, such as "no active Ok" while
        // PopUpCongratus is hidden.
        if (parent == sRoot.transform) {
            Debug.Log("no active " + name);
        }
        return null;
    }

    /// <summary>
    /// Prints each active object and its world position, indented two more spaces per level, and
    /// skips inactive subtrees as Find does.
    /// </summary>
    static void Look(Transform parent, string indent) {
        foreach (Transform child in parent) {
            if (child.gameObject.activeSelf) {
                System.Console.WriteLine(indent + child.gameObject.name + " " + child.position);
                Look(child, indent + "  ");
            }
        }
    }

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0) {
        GameObject made = new GameObject(name);
        // The parent is set first without keeping the world position, so x and y below are
        // relative to the parent.
        made.transform.SetParent(parent, false);
        made.transform.localPosition = new Vector3(x, y, 0);
        return made;
    }

    static GameObject MakePopUp(string name, Transform parent) {
        GameObject popUp = Make(name, parent);
        popUp.SetActive(false);
        return popUp;
    }

    static GameObject MakeButton(string name, Transform parent) {
        GameObject button = Make(name, parent);
        button.AddComponent<Button>();
        button.AddComponent<Animation>();
        return button;
    }

    // [0] the switch, [1] and [2] its on and off icons.
    static GameObject[] MakeSwitch(string name, Transform parent) {
        GameObject button = MakeButton(name + "Switch", parent);
        return new GameObject[] { button, MakeButton(name + "On", button.transform), MakeButton(name + "Off", button.transform) };
    }

    static GameObject MakeButtonPrefab(string name) {
        // With no parent, the prefab stays outside the scene and serves only as a template for
        // copies.
        GameObject prefab = new GameObject(name + "Button");
        PuzzleButton button = prefab.AddComponent<PuzzleButton>();
        button.mButtonUnlock = MakeButton(name + "Open", prefab.transform);
        button.mButtonLock = MakeButton(name + "Lock", prefab.transform);
        button.mButtonCompleted = MakeButton(name + "Completed", prefab.transform);
        button.mButtonUnlockGame = MakeButton(name + "UnlockGame", prefab.transform);
        button.mButtonCommingSoon = MakeButton(name + "Soon", prefab.transform);
        return prefab;
    }

    // Head, Body and Legs, at 150, 0 and -150 above the doll's centre.
    static GameObject MakeDollPrefab(string name) {
        GameObject doll = new GameObject(name);
        MakePiece("Head", doll.transform, 150, 200, 200);
        MakePiece("Body", doll.transform, 0, 250, 300);
        MakePiece("Legs", doll.transform, -150, 200, 400);
        return doll;
    }

    static void MakePiece(string name, Transform doll, float y, float width, float height) {
        // The piece sits on the doll's vertical axis at height y; the sprite rect records its
        // width and height, and its Outline starts enabled.
        GameObject piece = Make(name, doll, 0, y);
        piece.AddComponent<PuzzlePiece>();
        piece.AddComponent<Image>().sprite = new Sprite { rect = new Rect { width = width, height = height } };
        piece.AddComponent<Animation>();
        piece.AddComponent<Outline>();
    }
}
