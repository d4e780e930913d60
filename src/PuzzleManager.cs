/*
 * Runs a doll jigsaw game from menu to finished puzzle. Start loads persisted flags, wires the UI
 * buttons and enters the main menu. InitPuzzle then builds a doll prefab, and SetState(IntroGame)
 * shuffles its pieces and feeds them two at a time into a left and a right slot. Each SuccessPiece
 * call places the next piece until every piece is done, and EndGame then saves the doll as
 * finished. Alongside this, the class plays sound and music, counts puzzle starts to show
 * interstitial ads, and opens a settings popup only behind a four-press parental sequence.
 */
using Facebook.Unity; // Note the SDK namespace
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using SA.CrossPlatform.Advertisement; //for usage `UM_*` classes
using System.Collections.Generic;

public class PuzzleManager : Singleton<PuzzleManager> {

    //MainMenu
    public GameObject mCanvasMainMenu;
    public GameObject mCanvasGame;
    public GameObject mGroupDoll;
    public GameObject mPopUpParentalControl;
    public GameObject mPopUpGameSettings;
    public GameObject mPopUpCongratus;
    public GameObject mPopUpExit;
    public GameObject mGoBackButton;
    public GameObject mNoAdsButton;
    public GameObject mUnlockButton;
    public GameObject mParentalControlButton;

    public GameObject[] mMusicButton;
    public GameObject[] mSoundButton;

    public GameObject mGoNextButton;
    public GameObject mGoPrevButton;

    /// <summary>
    /// Position in the parental sequence, counting correct presses so far. It is reset to 0
    /// whenever the popup is opened, closed or answered wrongly.
    /// </summary>
    int mCurrParentalTouch;
    public GameObject[] mParentalButtons;


    //------ASSETS
    public GameObject mSoundSource;
    public GameObject mMusicSource;
    public AudioClip[] mSoundEnter;
    public AudioClip[] mSoundSuccess;
    public AudioClip[] mSoundWrong;
    public AudioClip[] mSoundCelebrate;
    public AudioClip mSoundFireworks;
    public AudioClip[] mSoundLock;    
    public AudioClip mSoundClick;
    public AudioClip[] mMusicBackground;
    AudioClip mCurrMusicBackground;

    /// <summary>
    /// Number of puzzle starts that are only counted before an interstitial is shown, compared
    /// against mCurrCountToNonRewardVideo in CheckVideos.
    /// </summary>
    int mCounToNonRewardVideo = 3;
    int mCounToRewardVideo = 3;
    bool mSoundEnabled = true;
    bool mMusicEnabled = true;
    public PartyManager mPartyManager;
    public GameObject mPastillaCentral;
    public GameObject mPastillaLeft;
    public GameObject mPastillaRight;

    public Item[] mPuzzleDolls;
    public Item[] mCommingSoonButton;

    public ProgressBarManager mProgressBarManager;


    //GameData
    PuzzleStates mCurrState;
    /// <summary>
    /// Index into mPuzzlePiece of the next piece to place. It runs past the array end so that
    /// SuccessPiece can detect the final success.
    /// </summary>
    int mCurrPiece;
    /// <summary>
    /// Count of pieces placed correctly, which drives the progress bar.
    /// </summary>
    int mCurrSucessPiece;
    int mCurrPuzzleIndex;
    GameObject mCurrDollInstance;
    PuzzlePiece[] mPuzzlePiece;

    int mCurrCountToNonRewardVideo;
    int mCurrCountToRewardVideo;
    bool mModeBuyToUnlock;
    /// <summary>
    /// In the non-buy mode this is forced true in Start. In buy mode it gates every doll after the
    /// first three.
    /// </summary>
    bool mDollsUnlocked;
    bool mNoAds;

    void Start() {
        Debug.Log("START PUZZLE MGR");
        // ZPlayerPrefs must be initialized before any of the reads below.
        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
        // In the default mode dolls are free and ads depend on a saved purchase. In buy-to-unlock
        // mode ads are always off and only the dolls depend on a saved purchase.
        if (!mModeBuyToUnlock) {
            mNoAds = ZPlayerPrefs.GetInt("NoAds", 0) == 1;
            mDollsUnlocked = true;
        } else {
            mNoAds = true;
            mDollsUnlocked = ZPlayerPrefs.GetInt("DollsUnlocked", 0) == 1;
        }

        mSoundEnabled = ZPlayerPrefs.GetInt("SoundEnabled", 1) == 1;
        mMusicEnabled = ZPlayerPrefs.GetInt("MusicEnabled", 1) == 1;

        // Ads are initialized only when ads are on at startup. Turning ads off later only hides
        // the banner, through SetNoAdsEnabled.
        if (!mNoAds) {          
            InitAdvertising();
        }
        // Forced so that the menu entry steps run even if the state already matches.
        SetState(PuzzleStates.MainMenu, true);

        mGoBackButton.GetComponent<Button>().onClick.AddListener(GoBackClick);
        mParentalControlButton.GetComponent<Button>().onClick.AddListener(ParentalControlClick);
        // Index 0 of each sound and music array is the clickable button. Indexes 1 and 2 are the
        // on and off icons toggled in UpdateVisSound and UpdateVisMusic.
        mSoundButton[0].GetComponent<Button>().onClick.AddListener(SoundClick);
        mMusicButton[0].GetComponent<Button>().onClick.AddListener(MusicClick);

        mGoNextButton.GetComponentInChildren<Button>().onClick.AddListener(GoNextClick);
        mGoPrevButton.GetComponentInChildren<Button>().onClick.AddListener(GoPrevClick);
      



        UpdateVisButtons();
        // false refreshes the icons and volumes from the loaded prefs without playing the toggle
        // animation or click.
        UpdateVisSound(false);
        UpdateVisMusic(false);

        mCurrParentalTouch = 0;
        for (int i = 0; i < mParentalButtons.Length; i++) {
            // A per-iteration copy is captured because the lambda would otherwise see the shared
            // loop variable at its final value.
            int parentalTouchID = i;
            mParentalButtons[i].GetComponent<Button>().onClick.AddListener(() => {
                PlayClick();
                mParentalButtons[parentalTouchID].GetComponent<Animation>().Play();
                // The buttons must be pressed in index order 0, 1, 2, 3. Any out-of-order press
                // resets the count and closes the popup, so the sequence starts over.
                if (parentalTouchID == mCurrParentalTouch) {
                   
                    mCurrParentalTouch++;
                } else {
                    mCurrParentalTouch = 0;
                    
                    Analytics.CustomEvent("ParentalFailEnter");
                    mPopUpParentalControl.SetActive(false);
                }
                // The fourth correct press opens settings and shows the purchase buttons only for
                // features not yet owned.
                if (mCurrParentalTouch >= 4) {
                   
                    PlayCelebrate();
                    Analytics.CustomEvent("ParentalEnter");
                    mPopUpGameSettings.SetActive(true);
                    mNoAdsButton.SetActive(!mNoAds);
                    mUnlockButton.SetActive(!mDollsUnlocked);
                    mPopUpParentalControl.SetActive(false);
                    mCurrParentalTouch = 0;
                }

            });
        }
    }

   

    public void Awake() {

        mPopUpExit.SetActive(false);


    }

    public void ExitParentalMenu() {
        PlayClick();
        mPopUpGameSettings.SetActive(false);
        Analytics.CustomEvent("ParentalExit");
    }
    public void PuzzleLock() {
        PlaySoundLock();
    }
    /// <summary>
    /// Replaces any current puzzle with the doll at position index in mPuzzleDolls, then enters
    /// IntroGame, which relies on mCurrDollInstance and mPuzzlePiece set here.
    /// </summary>
    public void InitPuzzle(int index) {
        Debug.Log("INIT PUZZLE " + index);
        Analytics.CustomEvent("InitPuzzle", new Dictionary<string, object>()
              {
                { "index", index.ToString() },
              });
        PlayClick();
        PlayEnter();
       
        // Pieces are destroyed one by one because PositionateInPastillas reparents them to the
        // slots, so destroying the doll instance alone would leave them behind.
        if (mPuzzlePiece != null) {            
            for (int i = 0; i < mPuzzlePiece.Length; i++) {
                Destroy(mPuzzlePiece[i].gameObject);
            }
        }
        if(mCurrDollInstance != null) {
            Destroy(mCurrDollInstance);
        }
        mCurrPuzzleIndex = index;
        mCurrDollInstance = Instantiate(mPuzzleDolls[index].mPuzzlePrefab, mPastillaCentral.transform);        
        mPuzzlePiece = mCurrDollInstance.GetComponentsInChildren<PuzzlePiece>();

        mPartyManager.ForceDie();
        SetState(PuzzleStates.IntroGame);
    }
    /// <summary>
    /// Rebuilds the menu grid. Without the unlock, dolls at positions 0 to 2 are playable and every
    /// later one shows the unlock prompt. With the unlock, each doll shows completed or playable
    /// from its saved DollFinished_ flag.
    /// </summary>
    void UpdateVisButtons() {
        int cuentaBotones = 0;
        for (int i = 0; i < mPuzzleDolls.Length; i++) {

            bool isGameAvaiable = true;

            if (isGameAvaiable) {
                if (mDollsUnlocked == false && cuentaBotones >= 3) {
                    mPuzzleDolls[i].GetPuzzleButton(i, mGroupDoll.transform).SetUnlockGame();

                } else {
                    // The saved key uses the doll's own mDollIndex, not its array position,
                    // matching the key written in EndGame.
                    int index = mPuzzleDolls[i].mDollIndex;

                    int isPasado = ZPlayerPrefs.GetInt("DollFinished_" + index, 0);

                    if (isPasado == 1) {
                        mPuzzleDolls[i].GetPuzzleButton(i, mGroupDoll.transform).SetCompleted();
                    } else {
                        mPuzzleDolls[i].GetPuzzleButton(i, mGroupDoll.transform).SetUnlock();
                    }
                }

                cuentaBotones++;

            }



        }

        // Placeholder entries show coming soon once dolls are unlocked, and the unlock prompt
        // otherwise.
        for (int i = 0; i < mCommingSoonButton.Length; i++) {
            if (mDollsUnlocked) {
                mCommingSoonButton[i].GetPuzzleButton(i, mGroupDoll.transform).SetCommingsoon();
            } else {
                mCommingSoonButton[i].GetPuzzleButton(i, mGroupDoll.transform).SetUnlockGame();
            }
        }
    }
    /// <summary>
    /// Called on each puzzle start. The counter starts at 0 and rises by one per start, so with a
    /// threshold of 3 the fourth start shows an ad. The counter is then reset to 0 in
    /// ShowNonRewardAd, either when the ad closes or at once if no ad is ready.
    /// </summary>
    void CheckVideos() {
        if (!mNoAds) {
            if (mCurrCountToNonRewardVideo >= mCounToNonRewardVideo) {
                Debug.Log("VIEW NON REWARD VIDEO");
                ShowNonRewardAd();
            } else {
                mCurrCountToNonRewardVideo++;
            }
        }
    }
    /// <summary>
    /// Runs the entry steps for a state only on a change or when force is set. mCurrState is
    /// updated in either case.
    /// </summary>
    public void SetState(PuzzleStates state, bool force = false) {
        if (state != mCurrState || force == true) {
            if (state == PuzzleStates.MainMenu) {
                UpdateVisButtons();
                mPartyManager.ForceDie();
                mCanvasGame.SetActive(false);
                mCanvasMainMenu.SetActive(true);
                mGoNextButton.SetActive(false);
                mGoPrevButton.SetActive(false);
            } else if (state == PuzzleStates.IntroGame) {
                mCurrSucessPiece = 0;
                mCurrDollInstance.SetActive(true);
                mCanvasMainMenu.SetActive(false);
                mCanvasGame.SetActive(true);
                // The bar is reset to 0 of the piece count before any piece is placed.
                mProgressBarManager.SetProgress(mCurrSucessPiece, mPuzzlePiece.Length);
                for (int i = 0; i < mPuzzlePiece.Length; i++) {
                    mPuzzlePiece[i].gameObject.SetActive(false);
                    // Each piece gets a back reference to this manager and the doll as its
                    // original parent before it is moved into a slot.
                    mPuzzlePiece[i].mPuzzleManager = this;
                    mPuzzlePiece[i].SetOriginalParent(mCurrDollInstance.transform);
                }
                Reshuffle(mPuzzlePiece);
                // Piece 0 goes to the left slot and piece 1 to the right, so mCurrPiece continues
                // from 2.
                NewPiece(0, true);
                NewPiece(1, false);
                mCurrPiece = 2;
                //HideNextprev
                mGoNextButton.SetActive(false);
                mGoPrevButton.SetActive(false);
                CheckVideos();
            } else if (state == PuzzleStates.PlayGame) {
                Debug.Log("VAMOS A JUGAR A UN JUEGO");

            } else if (state == PuzzleStates.EndGame) {
                PlayCelebrate();
                mPartyManager.StartShow();
                // Completion is saved under the doll's mDollIndex and written at once, so
                // UpdateVisButtons shows it as completed on the next menu visit.
                int index = mPuzzleDolls[mCurrPuzzleIndex].mDollIndex;
                ZPlayerPrefs.SetInt("DollFinished_" + index, 1);
                ZPlayerPrefs.Save();

                Analytics.CustomEvent("CurrCompletedPuzzle", new Dictionary<string, object>()
              {
                { "index", index.ToString() },
              });

                // Next and previous appear only after a puzzle is finished. MainMenu and IntroGame
                // hide them again.
                mGoNextButton.SetActive(true);
                mGoPrevButton.SetActive(true);

            }
        }
        mCurrState = state;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place. The integer Random.Range excludes its maximum, so r lies in
    /// [t, Length) and an element may stay where it is.
    /// </summary>
    void Reshuffle(PuzzlePiece[] array) {
        // Knuth shuffle algorithm
        for (int t = 0; t < array.Length; t++) {
            PuzzlePiece tmp = array[t];
            int r = Random.Range(t, array.Length);
            array[t] = array[r];
            array[r] = tmp;
        }
    }
    /// <summary>
    /// Music is played with PlayOneShot, so isPlaying turns false when a track ends, and a new
    /// random track starts on the next frame.
    /// </summary>
    void Update() {
        // The P key restarts the celebration show.
        if (Input.GetKeyDown(KeyCode.P)) {
            mPartyManager.ForceDie();
            mPartyManager.StartShow();
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            EnterExit();

        }

        if (!mMusicSource.GetComponent<AudioSource>().isPlaying) {
            PlayMusicBackGround();
            Debug.Log("END MUSIC");
        }
    }
    /// <summary>
    /// Finds a uniform scale that fits the sprite inside a 300 by 400 box, capped at 1.5. For
    /// example, 600 by 400 gives min(0.5, 1.0) = 0.5, and 100 by 100 gives min(3, 4) = 3, which is
    /// capped to 1.5.
    /// </summary>
    Vector2 GetAdaptativeScale(GameObject pieceObject) {
        Vector2 piecePixelSize;
        Vector2 imageBoxSize = new Vector2(300, 400);


        float adaptativeScale = 1;

        piecePixelSize = new Vector2(
                  pieceObject.GetComponent<Image>().sprite.rect.width,
                  pieceObject.GetComponent<Image>().sprite.rect.height);

        adaptativeScale = Mathf.Min(imageBoxSize.x / piecePixelSize.x, imageBoxSize.y / piecePixelSize.y);



        if (adaptativeScale > 1.5f) {
            adaptativeScale = 1.5f;
        }

        return new Vector2(adaptativeScale, adaptativeScale);


    }
    /// <summary>
    /// Puts a piece at the centre of the left or right slot, scales it from its original size,
    /// shows it, and records the side so the replacement goes to the same slot.
    /// </summary>
    public void PositionateInPastillas(PuzzlePiece pieceObject, bool isFromLeft) {
        Transform target = mPastillaLeft.transform;
        if (!isFromLeft) target = mPastillaRight.transform;

        Vector2 adaptativeScale = GetAdaptativeScale(pieceObject.gameObject);

        // With false the piece keeps its local values, so zeroing localPosition afterwards centres
        // it on the slot.
        pieceObject.transform.SetParent(target, false);
        pieceObject.transform.localPosition = new Vector3(0, 0, 0);

        pieceObject.SetSize(adaptativeScale * pieceObject.GetOriginalSize());
        pieceObject.gameObject.SetActive(true);




        pieceObject.SetIsFromLeft(isFromLeft);

    }
    /// <summary>
    /// Places the piece and highlights it with its animation and outline.
    /// </summary>
    void NewPiece(int index, bool isFromLeft) {

        PositionateInPastillas(mPuzzlePiece[index], isFromLeft);

        mPuzzlePiece[index].gameObject.GetComponent<Animation>().Play();
        mPuzzlePiece[index].gameObject.GetComponent<Outline>().enabled = true;




    }
    /// <summary>
    /// Called with the side of the piece that was just placed, so the next piece refills that slot.
    /// With 4 pieces, mCurrPiece goes 2, 3, 4, 5 over three successes, placing pieces 2 and 3. The
    /// fourth success sees 5 &gt; 4 and ends the game.
    /// </summary>
    public void SuccessPiece(bool isFromLeft) {
        mCurrSucessPiece++;
        mProgressBarManager.SetProgress(mCurrSucessPiece, mPuzzlePiece.Length);
        if (mCurrPiece > mPuzzlePiece.Length) {
            SetState(PuzzleStates.EndGame);
        } else {
            // Once no pieces remain to place, the counter still increases so that the last success
            // can trigger EndGame.
            if (mCurrPiece < mPuzzlePiece.Length) {
                NewPiece(mCurrPiece, isFromLeft);
            }
            mCurrPiece++;
        }
    }

    public void PlayEnter() {
        int indexEnter = Random.Range(0, mSoundEnter.Length);
        mSoundSource.GetComponent<AudioSource>().PlayOneShot(mSoundEnter[indexEnter], 1.0f);
    }
  
    public void PlayPieceWrong() {
        int indexWrong = Random.Range(0, mSoundWrong.Length);
        mSoundSource.GetComponent<AudioSource>().PlayOneShot(mSoundWrong[indexWrong], 1.0f);

    }

    /// <summary>
    /// Picks a random track each time, played at half volume. Update calls this again whenever the
    /// source goes quiet.
    /// </summary>
    public void PlayMusicBackGround() {
        mCurrMusicBackground = mMusicBackground[Random.Range(0, mMusicBackground.Length)];
        mMusicSource.GetComponent<AudioSource>().PlayOneShot(mCurrMusicBackground, 0.5f);

    }

    public void PlaySoundLock() {
        int indexLock = Random.Range(0, mSoundLock.Length);
        mSoundSource.GetComponent<AudioSource>().PlayOneShot(mSoundLock[indexLock], 1.0f);
    }

    public void PlayPieceSucess() {
        int indexSucess = Random.Range(0, mSoundSuccess.Length);
        mSoundSource.GetComponent<AudioSource>().PlayOneShot(mSoundSuccess[indexSucess], 1.0f);
    }

    public void PlayClick() {
        mSoundSource.GetComponent<AudioSource>().PlayOneShot(mSoundClick, 1.0f);
    }

    /// <summary>
    /// The celebrate clip is played only when the source and the chosen clip exist. The fireworks
    /// clip is played every time.
    /// </summary>
    public void PlayCelebrate() {
        int indexCelebrate = Random.Range(0, mSoundCelebrate.Length);
        if (mSoundSource && mSoundCelebrate[indexCelebrate]) {
            mSoundSource.GetComponent<AudioSource>().PlayOneShot(mSoundCelebrate[indexCelebrate], 1.0f);
        }
        mSoundSource.GetComponent<AudioSource>().PlayOneShot(mSoundFireworks, 1.0f);
    }

    //ADVERTISING
    void LoadBanner() {
        // The banner is shown as soon as it loads. A failure is only logged.
        UM_iAdsClient client = UM_AdvertisementService.GetClient(UM_AdPlatform.Unity);
        client.Banner.Load(resultBanner => {
            if (resultBanner.IsSucceeded) {
                Debug.Log("Banner ad loaded");

                client.Banner.Show(() => {
                    Debug.Log("Banner Appeared");
                });
            } else {
                Debug.Log("Failed to load banner ads: " + resultBanner.Error.Message);
            }
        });

    }

    void LoadNonRewarderVideo(){
        UM_iAdsClient client = UM_AdvertisementService.GetClient(UM_AdPlatform.Unity);
        client.NonRewardedAds.Load(resultNonReward => {
            if (resultNonReward.IsSucceeded) {
                Debug.Log("NonRewardedAds loaded");

            } else {
                Debug.Log("Failed to load NonRewardedAds: " + resultNonReward.Error.Message);
            }
        });
    }

    void LoadRewarderVideo() {
        UM_iAdsClient client = UM_AdvertisementService.GetClient(UM_AdPlatform.Unity);
        client.RewardedAds.Load(resultReward => {
            if (resultReward.IsSucceeded) {
                Debug.Log("RewardedAds loaded");

            } else {
                Debug.Log("Failed to load RewardedAds: " + resultReward.Error.Message);
            }
        });
    }

    /// <summary>
    /// Once initialization succeeds, the banner, interstitial and rewarded ads are loaded. A
    /// failure is only logged.
    /// </summary>
    void InitAdvertising() {

        UM_iAdsClient client = UM_AdvertisementService.GetClient(UM_AdPlatform.Unity);
        client.Initialize(result => {
            if (result.IsSucceeded) {
                Debug.Log("Advertesment platfrom is ready to be used.");
                LoadBanner();
                LoadNonRewarderVideo();
                LoadRewarderVideo();
            } else {
                Debug.Log("Failed to init " + result.Error.FullMessage);
            }
        });


    }

    /// <summary>
    /// Only the banner is hidden and destroyed. The loaded interstitial and rewarded ads are left
    /// in place.
    /// </summary>
    void DeInitAdvertising() {
        UM_iAdsClient client = UM_AdvertisementService.GetClient(UM_AdPlatform.Unity);
        client.Banner.Hide();
        client.Banner.Destroy();
    }

    /// <summary>
    /// After a rewarded ad closes, both counters reset and a new rewarded ad is loaded. If none is
    /// ready, only the rewarded counter resets and loading is retried.
    /// </summary>
    void ShowRewardAd() {
        UM_iAdsClient client = UM_AdvertisementService.GetClient(UM_AdPlatform.Unity);
        if (client.RewardedAds.IsReady) {
            client.RewardedAds.Show((adResult) => {
                Debug.Log("Rewarded Ads closed with " + adResult.ToString());
                mCurrCountToNonRewardVideo = 0;
                mCurrCountToRewardVideo = 0;
                LoadRewarderVideo();

            });
            

        } else {
            Debug.Log("No esta listo, pasamos");
            mCurrCountToRewardVideo = 0;
            LoadRewarderVideo();
        }
    }
    /// <summary>
    /// Either way the counter returns to 0 and another interstitial is requested, so the next one
    /// comes after a full count again.
    /// </summary>
    void ShowNonRewardAd() {
        UM_iAdsClient client = UM_AdvertisementService.GetClient(UM_AdPlatform.Unity);
        if (client.NonRewardedAds.IsReady) {
            client.NonRewardedAds.Show(()=>{
                Debug.Log("Non Rewarded Ads closed");
                mCurrCountToNonRewardVideo = 0;
                LoadNonRewarderVideo();
            });
            
        } else {
            Debug.Log("No esta listo, pasamos");
            mCurrCountToNonRewardVideo = 0;
            LoadNonRewarderVideo();

        }
    }

    /// <summary>
    /// Sets how many puzzles next and previous cycle through. When locked, the loop runs for
    /// currIndex 1 to 4, so the result is 4. When unlocked, it is the doll count.
    /// </summary>
    int GetMaxButtonLenght() {
        int buttonsLenght = mPuzzleDolls.Length;
        int currIndex = 0;
        
        if (mDollsUnlocked== false){
            buttonsLenght = 0;
            do{
                currIndex++;
                buttonsLenght++;
            }while (currIndex  <=3);
            return buttonsLenght;
        }
        return buttonsLenght;
    }
 
    /// <summary>
    /// The loop body runs once and moves the index forward with wraparound. For example, with a
    /// length of 4, index 3 becomes 0.
    /// </summary>
    public void GoNextClick() {       
        int buttonsLenght = GetMaxButtonLenght();
        mGoNextButton.GetComponentInChildren<Animation>().Play();
        bool cond = true;
        do{
            mCurrPuzzleIndex = (mCurrPuzzleIndex + 1) % buttonsLenght;
            cond = true;
        }while(cond == false);
              
        InitPuzzle(mCurrPuzzleIndex);
    }

    /// <summary>
    /// The loop body runs once and moves the index back one. From 0 it wraps to the last index, for
    /// example 3 when the length is 4.
    /// </summary>
    public void GoPrevClick() {
        int buttonsLenght = GetMaxButtonLenght();
        mGoPrevButton.GetComponentInChildren<Animation>().Play();
        bool cond = true;
        do {
            if (mCurrPuzzleIndex > 0) {
                mCurrPuzzleIndex--;
            } else {
                mCurrPuzzleIndex = buttonsLenght - 1;
            }
            cond = true;
        } while (cond == false);
        InitPuzzle(mCurrPuzzleIndex);
    }

    public void GoBackClick() {
        mGoBackButton.GetComponent<Animation>().Play();
        PlayClick();
        SetState(PuzzleStates.MainMenu);

    }
    /// <summary>
    /// Opens the parental popup with the press sequence reset, so earlier presses don't count.
    /// </summary>
    public void ParentalControlClick() {
        Analytics.CustomEvent("parentalEnter");
        mParentalControlButton.GetComponent<Animation>().Play();
        PlayClick();
        mCurrParentalTouch = 0;
        mPopUpParentalControl.SetActive(true);
    }
    public void OpenRateStore() {
        Analytics.CustomEvent("openRate");
        // Opens the store listing for rating.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.gardatec.lolpuzzledoll");
    }
    public void OpenUrl(string url) {
        Analytics.CustomEvent("OpenUrl", new Dictionary<string, object>() {
                { "url", url }

        });
        Application.OpenURL(url);
    }
    /// <summary>
    /// Opens the developer page in the store after logging an analytics event.
    /// </summary>
    public void MoreGamesClick() {
        Analytics.CustomEvent("moreGames");
        string url = "http://play.google.com/store/apps/developer?id=Gardatec+Studios";
        url = "http://play.google.com/store/apps/developer?id=Gardatec+Studios";
        Debug.Log(url);
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        } else{
            Debug.LogWarning("Unable to open URL, invalid OS");
        }

    }

    /////SETTINGS
    public void SetSoundEnabled(bool enabled) {
        if (mSoundEnabled != enabled) {
            mSoundEnabled = enabled;
            ZPlayerPrefs.SetInt("SoundEnabled", mSoundEnabled? 1:0);
            ZPlayerPrefs.Save();
            Analytics.CustomEvent("setSound", new Dictionary<string, object>() {
                { "enable", (!mSoundEnabled).ToString() }
           
            });
            UpdateVisSound(true);
        }
    }
    /// <summary>
    /// Same pattern as SetSoundEnabled, for the music flag and its icons.
    /// </summary>
    public void SetMusicEnabled(bool enabled) {
        if (mMusicEnabled != enabled) {
            mMusicEnabled = enabled;
            ZPlayerPrefs.SetInt("MusicEnabled", mMusicEnabled ? 1 : 0);
            ZPlayerPrefs.Save();
            Analytics.CustomEvent("setMusic", new Dictionary<string, object>() {
                { "enable", (!mMusicEnabled).ToString() }

            });
            UpdateVisMusic(true);
        }
    }

    /// <summary>
    /// Only unlocking refreshes the menu grid and swaps the settings popup for the congratulations
    /// popup. Locking just saves the flag.
    /// </summary>
    public void SetDollsUnlocked(bool unlock) {
        if(mDollsUnlocked != unlock) {
            mDollsUnlocked = unlock;
            ZPlayerPrefs.SetInt("DollsUnlocked", mDollsUnlocked ? 1 : 0);
            ZPlayerPrefs.Save();
            if (mDollsUnlocked) {
                UpdateVisButtons();
                mPopUpGameSettings.SetActive(false);
                mPopUpCongratus.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Turning ads off hides the banner and shows the congratulations popup. Turning them back on
    /// only saves the flag and does not initialize ads.
    /// </summary>
    public void SetNoAdsEnabled(bool enabled) {
        if (mNoAds != enabled) {
            mNoAds = enabled;
            ZPlayerPrefs.SetInt("NoAds", mNoAds ? 1 : 0);
            ZPlayerPrefs.Save();
            if (mNoAds) {
                mPopUpGameSettings.SetActive(false);
                mPopUpCongratus.SetActive(true);
                DeInitAdvertising();
            }
        }
    }
    void SoundClick() {
        SetSoundEnabled(!mSoundEnabled);
    }
    /// <summary>
    /// Sound off also mutes music, so music plays at full volume only when both flags are on.
    /// </summary>
    void UpdateVisSound(bool withShow){
        if (mSoundEnabled) {
            mSoundButton[1].gameObject.SetActive(true);
            mSoundButton[2].gameObject.SetActive(false);
            mSoundSource.GetComponent<AudioSource>().volume = 1.0f;
            mMusicSource.GetComponent<AudioSource>().volume = mMusicEnabled ? 1.0f : 0.0f;
            if (withShow) {
                mSoundButton[1].GetComponent<Animation>().Play();
                PlayClick();
            }
        } else {
            mSoundButton[1].gameObject.SetActive(false);
            mSoundButton[2].gameObject.SetActive(true);
            mSoundSource.GetComponent<AudioSource>().volume = 0.0f;
            mMusicSource.GetComponent<AudioSource>().volume = 0.0f;
            if (withShow) {
                mSoundButton[2].GetComponent<Animation>().Play();
                PlayClick();
            }
        }
    }
    void MusicClick() {
        SetMusicEnabled(!mMusicEnabled);
    }
    /// <summary>
    /// Music volume also depends on the sound flag, matching UpdateVisSound.
    /// </summary>
    void UpdateVisMusic(bool withShow) {
        if (mMusicEnabled) {
            mMusicButton[1].gameObject.SetActive(true);
            mMusicButton[2].gameObject.SetActive(false);
            mMusicSource.GetComponent<AudioSource>().volume = mSoundEnabled ? 1.0f : 0.0f;
            if (withShow) {
                mMusicButton[1].GetComponent<Animation>().Play();
                PlayClick();
            }
        } else {
            mMusicButton[1].gameObject.SetActive(false);
            mMusicButton[2].gameObject.SetActive(true);
            mMusicSource.GetComponent<AudioSource>().volume = 0.0f;
            if (withShow) {
                mMusicButton[2].GetComponent<Animation>().Play();
                PlayClick();
            }
        }
    }
    /// <summary>
    /// Handles back and Escape in priority order. It first closes the parental popup, then the
    /// settings popup. On the main menu it asks to exit. Anywhere else it returns to the menu.
    /// </summary>
    public void EnterExit() {
        if (mPopUpParentalControl.activeSelf) {
            mCurrParentalTouch = 0;
            PlayClick();
            Analytics.CustomEvent("ParentalBack");
            mPopUpParentalControl.SetActive(false);           
        } else if (mPopUpGameSettings.activeSelf) {
            ExitParentalMenu();
        } else if (mCurrState == PuzzleStates.MainMenu) {

            PlayClick();
            PlayPieceWrong();
            mPopUpExit.SetActive(true);
        } else {
            PlayClick();
            SetState(PuzzleStates.MainMenu);
        }
    }

    public void ExitExit() {
        PlayCelebrate();
        mPopUpExit.SetActive(false);
    }
    /// <summary>
    /// On Android the activity is sent to the background through moveTaskToBack instead of closing.
    /// On other platforms the application quits.
    /// </summary>
    public void ExitApp() {
        
        Debug.Log("ADIOS");
        mPopUpExit.SetActive(false);
        if (Application.platform == RuntimePlatform.Android) {

            
            AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

            activity.Call<bool>("moveTaskToBack", true);


        } else {
            Application.Quit();
        }
    }
    /// <summary>
    /// None is the default before the first SetState. PlayGame has no entry steps beyond a log
    /// line.
    /// </summary>
    public enum PuzzleStates {
        None,
        MainMenu,
        IntroGame,
        PlayGame,
        EndGame,
    };
}
