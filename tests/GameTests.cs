/*
 * Drives the doll puzzle game through Program's text commands ("look", "click", "drag", "key") and
 * checks both the scene's objects and the lines printed to the console. Each instance empties
 * PlayerPrefs, sets a Linux player, redirects the console to its own writer and then loads the
 * scene, so each test starts unsaved and counts only its own output, including what the load
 * itself printed. The helpers below combine Step calls: clicking through the parental gate,
 * dropping the piece waiting on a pad onto its place, and reading what one "look" prints. Tests
 * check that values persist by calling Program.Load again, which starts from what was saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class: the tests share the engine stand-in's static state, so they run one at a time.
public class GameTests {
    /// <summary>
    /// Screen point of each piece's place as "x y". It goes straight into a drag command, and a
    /// placed piece's position formatted the same way must equal it, e.g. Head at 512 534.
    /// </summary>
    static readonly Dictionary<string, string> sPlaces = new Dictionary<string, string> {
        { "Head", "512 534" }, { "Body", "512 384" }, { "Legs", "512 234" }
    };
    /// <summary>
    /// Collects every console line from the constructor on; Count and Look both read it.
    /// </summary>
    StringWriter mOutput = new StringWriter();
    /// <summary>
    /// Tests that reload and then read the scene's objects reassign this field.
    /// </summary>
    PuzzleManager mManager;

    /// <summary>
    /// The order matters. Saved values are deleted before the load, so flags such as NoAds or a
    /// finished doll do not carry over between tests. Output is redirected before the load, so the
    /// banner that the load shows is counted.
    /// </summary>
    public GameTests() {
        PlayerPrefs.DeleteAll();
        // On this platform a confirmed exit prints "quit". On Android it prints a moveTaskToBack
        // call instead (see the last Escape test).
        Application.platform = RuntimePlatform.LinuxPlayer;
        System.Console.SetOut(mOutput);
        mManager = Program.Load();
    }

    string Output() {
        return mOutput.ToString();
    }

    /// <summary>
    /// Counts every non-overlapping occurrence anywhere in the output. Escaping makes '?', '.', '('
    /// and '[' in the expected lines match literally.
    /// </summary>
    int Count(string line) {
        return Regex.Matches(Output(), Regex.Escape(line)).Count;
    }

    // What the example's "look" prints: the active objects.
    string Look() {
        // Marks where this look's output begins, so earlier lines are left out of the result.
        int start = mOutput.GetStringBuilder().Length;
        Program.Step("look");
        return Output().Substring(start);
    }

    void Steps(params string[] lines) {
        foreach (string line in lines) {
            Program.Step(line);
        }
    }

    /// <summary>
    /// The piece waiting on the pad, found among the pad's children.
    /// </summary>
    PuzzlePiece OnPad(GameObject pad) {
        return pad.GetComponentInChildren<PuzzlePiece>();
    }

    /// <summary>
    /// Drops the pad's current piece on its own place. A correct drop brings the next piece onto
    /// the same pad, so calling this twice on one pad places two pieces.
    /// </summary>
    void PlaceFrom(GameObject pad) {
        string name = OnPad(pad).gameObject.name;
        Program.Step("drag " + name + " " + sPlaces[name]);
    }

    /// <summary>
    /// Places all three pieces, which completes the open doll. The left pad is used twice because
    /// it receives the next piece after the first drop.
    /// </summary>
    void PlaceAll() {
        PlaceFrom(mManager.mPastillaLeft);
        PlaceFrom(mManager.mPastillaLeft);
        PlaceFrom(mManager.mPastillaRight);
    }

    /// <summary>
    /// Name of the first child of the central pad, which holds the open doll. The loop returns on
    /// its first pass, and null means no doll is open.
    /// </summary>
    string OpenDoll() {
        foreach (Transform doll in mManager.mPastillaCentral.transform) {
            return doll.gameObject.name;
        }
        return null;
    }

    /// <summary>
    /// The gate opens the settings only when its four buttons are clicked in order 1, 2, 3, 4.
    /// Leaving out 3 keeps both popups closed.
    /// </summary>
    void OpenSettings() {
        Steps("click Parental", "click Parental1", "click Parental2", "click Parental3", "click Parental4");
    }

    [Fact]
    public void StartShowsTheMenuWithADollButtonEachAndTheBanner() {
        string seen = Look();
        Assert.Contains("Doll1Open", seen);
        Assert.Contains("Doll3Open", seen);
        Assert.Contains("ComingSoon", seen);
        Assert.DoesNotContain("CanvasGame", seen);
        Assert.DoesNotContain("PopUp", seen);
        Assert.Contains("SoundOn", seen);
        Assert.DoesNotContain("MusicOff", seen);
        // One banner comes from the constructor's load.
        Assert.Equal(1, Count("ad banner shown"));
    }

    [Fact]
    public void ADollButtonOpensItsDollWithTwoPiecesScaledOnThePads() {
        Steps("click Doll2Open");
        Assert.True(mManager.mCanvasGame.activeSelf);
        Assert.False(mManager.mCanvasMainMenu.activeSelf);
        Assert.Equal("Doll2", OpenDoll());
        // Expected pad scale for each piece name, compared to three decimals. Only two pieces wait
        // on the two pads, one on each.
        Dictionary<string, float> fit = new Dictionary<string, float> { { "Head", 1.5f }, { "Body", 1.2f }, { "Legs", 1 } };
        foreach (GameObject pad in new GameObject[] { mManager.mPastillaLeft, mManager.mPastillaRight }) {
            PuzzlePiece piece = OnPad(pad);
            Assert.Equal(fit[piece.gameObject.name], piece.transform.localScale.x, 3);
            Assert.True(piece.GetComponent<Outline>().enabled);
        }
        Assert.Equal(0, mManager.mProgressBarManager.mBar.fillAmount);
    }

    [Fact]
    public void APieceStaysOnlyOnItsPlaceAndTheNextComesOnTheSamePad() {
        Steps("click Doll1Open");
        PuzzlePiece piece = OnPad(mManager.mPastillaLeft);
        // Picks another piece's place, so the first drop is always wrong: Body goes to Head's
        // place, and anything else goes to Body's.
        string otherPlace = piece.gameObject.name == "Body" ? sPlaces["Head"] : sPlaces["Body"];
        Steps("drag " + piece.gameObject.name + " " + otherPlace);
        Assert.Equal(1, Count("sound Wrong"));
        Assert.Equal(mManager.mPastillaLeft.transform, piece.transform.parent);
        // After a wrong drop the piece returns to the left pad, at x 150.
        Assert.Equal(150, piece.transform.position.x);
        Assert.Equal(0, mManager.mProgressBarManager.mBar.fillAmount);

        PlaceFrom(mManager.mPastillaLeft);
        Assert.Equal(1, Count("sound Success"));
        // One of three pieces placed gives a fill of 1/3.
        Assert.Equal(1 / 3f, mManager.mProgressBarManager.mBar.fillAmount, 3);
        Assert.Equal(sPlaces[piece.gameObject.name], piece.transform.position.x + " " + piece.transform.position.y);
        Assert.False(piece.GetComponent<Outline>().enabled);
        Assert.NotEqual(piece, OnPad(mManager.mPastillaLeft));

        // A placed piece no longer moves, and dragging it plays no Wrong sound, so the count stays
        // at 1.
        Steps("drag " + piece.gameObject.name + " 0 0");
        Assert.Equal(sPlaces[piece.gameObject.name], piece.transform.position.x + " " + piece.transform.position.y);
        Assert.Equal(1, Count("sound Wrong"));
    }

    [Fact]
    public void TheLastPieceEndsTheDollAndItIsSavedAsCompleted() {
        Steps("click Doll1Open");
        PlaceFrom(mManager.mPastillaLeft);
        PlaceFrom(mManager.mPastillaLeft);
        // The Next button and the Celebrate sound wait for the third piece.
        Assert.False(mManager.mGoNextButton.activeSelf);
        Assert.Equal(0, Count("sound Celebrate"));

        PlaceFrom(mManager.mPastillaRight);
        Assert.True(mManager.mGoNextButton.activeSelf);
        Assert.True(mManager.mGoPrevButton.activeSelf);
        Assert.True(mManager.mPartyManager.mFireworks[0].activeSelf);
        Assert.Equal(1, Count("sound Celebrate"));
        Assert.Equal(1, ZPlayerPrefs.GetInt("DollFinished_1", 0));

        Steps("click Back");
        Assert.Contains("Doll1Completed", Look());
        // Reloads without reassigning mManager, since only Look reads the scene afterwards. The
        // finished doll stays Completed, and Doll2 shows as Open.
        Program.Load();
        string seen = Look();
        Assert.Contains("Doll1Completed", seen);
        Assert.Contains("Doll2Open", seen);
    }

    [Fact]
    public void NextAndPreviousWrapAround() {
        Steps("click Doll3Open");
        PlaceAll();
        // Next from the last doll wraps to Doll1, which opens with Next hidden again. Prev from
        // Doll1 wraps to Doll3.
        Steps("click NextButton");
        Assert.Equal("Doll1", OpenDoll());
        Assert.False(mManager.mGoNextButton.activeSelf);
        PlaceAll();
        Steps("click PrevButton");
        Assert.Equal("Doll3", OpenDoll());
    }

    [Fact]
    public void BackAndEscapeReturnToTheMenu() {
        Steps("click Doll1Open", "click Back");
        Assert.True(mManager.mCanvasMainMenu.activeSelf);
        Assert.False(mManager.mCanvasGame.activeSelf);
        // Escape in the game returns to the menu without the exit popup that Escape on the menu
        // opens.
        Steps("click Doll1Open", "key Escape");
        Assert.True(mManager.mCanvasMainMenu.activeSelf);
        Assert.False(mManager.mPopUpExit.activeSelf);
    }

    [Fact]
    public void TheParentalGateOpensTheSettingsOnlyInOrder() {
        Steps("click Parental", "click Parental1", "click Parental2", "click Parental4");
        Assert.False(mManager.mPopUpParentalControl.activeSelf);
        Assert.False(mManager.mPopUpGameSettings.activeSelf);

        OpenSettings();
        Assert.False(mManager.mPopUpParentalControl.activeSelf);
        Assert.True(mManager.mPopUpGameSettings.activeSelf);
        Assert.True(mManager.mNoAdsButton.activeSelf);
        Assert.False(mManager.mUnlockButton.activeSelf);
        Steps("click Close");
        Assert.False(mManager.mPopUpGameSettings.activeSelf);

        // Escape closes the gate, and then closes the settings, without asking to quit.
        Steps("click Parental", "key Escape");
        Assert.False(mManager.mPopUpParentalControl.activeSelf);
        OpenSettings();
        Steps("key Escape");
        Assert.False(mManager.mPopUpGameSettings.activeSelf);
        Assert.False(mManager.mPopUpExit.activeSelf);
    }

    [Fact]
    public void TheSoundSwitchIsSavedAndAppliedAtTheNextStart() {
        Steps("click SoundSwitch");
        Assert.Equal(0, mManager.mSoundSource.GetComponent<AudioSource>().volume);
        Assert.True(mManager.mSoundButton[2].activeSelf);
        mManager = Program.Load();
        Assert.Equal(0, mManager.mSoundSource.GetComponent<AudioSource>().volume);
        Assert.True(mManager.mSoundButton[2].activeSelf);
        Assert.False(mManager.mSoundButton[1].activeSelf);
        // With sound off, music also starts at volume 0 after a reload.
        Assert.Equal(0, mManager.mMusicSource.GetComponent<AudioSource>().volume);
        Steps("click SoundSwitch");
        Assert.Equal(1, mManager.mSoundSource.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void MusicSwitchedOffStaysOffAtTheNextStart() {
        Steps("click MusicSwitch");
        Assert.Equal(0, mManager.mMusicSource.GetComponent<AudioSource>().volume);
        mManager = Program.Load();
        Assert.Equal(0, mManager.mMusicSource.GetComponent<AudioSource>().volume);
        Assert.True(mManager.mMusicButton[2].activeSelf);
        Assert.False(mManager.mMusicButton[1].activeSelf);
        // Music switched off alone leaves sound at 1, and turning sound off and on again does not
        // bring the music back.
        Assert.Equal(1, mManager.mSoundSource.GetComponent<AudioSource>().volume);
        Steps("click SoundSwitch", "click SoundSwitch");
        Assert.Equal(0, mManager.mMusicSource.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void ANonRewardedAdComesOnEveryFourthDollOpened() {
        // Opens 1 to 3 show nothing, the 4th open shows one ad, opens 5 to 7 show nothing, and the
        // 8th shows the second. The count does not depend on which doll is opened.
        Steps("click Doll1Open", "click Back", "click Doll2Open", "click Back", "click Doll3Open", "click Back");
        Assert.Equal(0, Count("ad non-rewarded shown"));
        Steps("click Doll1Open", "click Back");
        Assert.Equal(1, Count("ad non-rewarded shown"));
        Steps("click Doll1Open", "click Back", "click Doll1Open", "click Back", "click Doll1Open", "click Back");
        Assert.Equal(1, Count("ad non-rewarded shown"));
        Steps("click Doll1Open");
        Assert.Equal(2, Count("ad non-rewarded shown"));
    }

    [Fact]
    public void NoAdsOnceAdsAreRemoved() {
        mManager.SetNoAdsEnabled(true);
        mManager = Program.Load();
        for (int i = 0; i < 4; i++) {
            Steps("click Doll1Open", "click Back");
        }
        // The single banner is the one from the constructor's load; the load after removing ads
        // shows none.
        Assert.Equal(1, Count("ad banner shown"));
        Assert.Equal(0, Count("ad non-rewarded shown"));
    }

    [Fact]
    public void PurchasesAreSavedAndApplied() {
        OpenSettings();
        // Removing ads saves NoAds as 1, hides and destroys the banner, and replaces the settings
        // popup with the congratulation popup.
        mManager.SetNoAdsEnabled(true);
        Assert.Equal(1, ZPlayerPrefs.GetInt("NoAds", 0));
        Assert.Equal(1, Count("ad banner hidden"));
        Assert.Equal(1, Count("ad banner destroyed"));
        Assert.False(mManager.mPopUpGameSettings.activeSelf);
        Assert.True(mManager.mPopUpCongratus.activeSelf);
        Steps("click Ok");

        mManager.SetDollsUnlocked(false);
        // With dolls locked, the menu shows ComingUnlockGame once a doll has been opened and
        // closed. Unlocking saves 1, brings ComingSoon back and shows the congratulation popup
        // again.
        Steps("click Doll1Open", "click Back");
        Assert.Contains("ComingUnlockGame", Look());
        mManager.SetDollsUnlocked(true);
        Assert.Equal(1, ZPlayerPrefs.GetInt("DollsUnlocked", 0));
        Assert.Contains("ComingSoon", Look());
        Assert.True(mManager.mPopUpCongratus.activeSelf);
    }

    [Fact]
    public void ComingSoonPlaysTheLockSoundAndUnlockGameOpensTheGate() {
        Steps("click ComingSoon");
        Assert.Equal(1, Count("sound Lock"));
        Assert.False(mManager.mCanvasGame.activeSelf);

        mManager.SetDollsUnlocked(false);
        // ComingUnlockGame opens the parental gate with the Celebrate sound, while ComingSoon only
        // plays Lock.
        Steps("click Doll1Open", "click Back", "click ComingUnlockGame");
        Assert.True(mManager.mPopUpParentalControl.activeSelf);
        Assert.Equal(1, Count("sound Celebrate"));
    }

    [Fact]
    public void EscapeOnTheMenuAsksBeforeQuitting() {
        // Escape on the menu opens the exit popup with the Wrong sound, and No closes it with
        // Celebrate.
        Steps("key Escape");
        Assert.True(mManager.mPopUpExit.activeSelf);
        Assert.Equal(1, Count("sound Wrong"));
        Steps("click No");
        Assert.False(mManager.mPopUpExit.activeSelf);
        Assert.Equal(1, Count("sound Celebrate"));
        Steps("key Escape", "click Yes");
        Assert.Equal(1, Count("quit"));

        Application.platform = RuntimePlatform.Android;
        // On Android, Yes moves the task to the back instead of printing another "quit".
        Steps("key Escape", "click Yes");
        Assert.Equal(1, Count("quit"));
        Assert.Equal(1, Count("android com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack(True)"));
    }

    [Fact]
    public void LinksOpenTheirAddressAndAreCounted() {
        OpenSettings();
        // Each link prints an analytics event and then its address. Only Privacy's event carries
        // the address as a parameter.
        Steps("click Rate", "click MoreGames", "click Privacy");
        Assert.Equal(1, Count("analytics openRate"));
        Assert.Equal(1, Count("url https://play.google.com/store/apps/details?id=com.gardatec.lolpuzzledoll"));
        Assert.Equal(1, Count("analytics moreGames"));
        Assert.Equal(1, Count("url http://play.google.com/store/apps/developer?id=Gardatec+Studios"));
        Assert.Equal(1, Count("analytics OpenUrl [url, https://example.com/privacy]"));
        Assert.Equal(1, Count("url https://example.com/privacy"));
    }

    [Fact]
    public void PRestartsThePartyAndMusicPlaysWhenNoneDoes() {
        // P turns on the second firework and starts the music. Music plays again only after
        // isPlaying becomes false, which the next step checks, so the first look plays nothing
        // new.
        Steps("key P");
        Assert.True(mManager.mPartyManager.mFireworks[1].activeSelf);
        Assert.Equal(1, Count("sound Music"));
        Steps("look");
        Assert.Equal(1, Count("sound Music"));
        mManager.mMusicSource.GetComponent<AudioSource>().isPlaying = false;
        Steps("look");
        Assert.Equal(2, Count("sound Music"));
    }
}
