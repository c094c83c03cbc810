/*
 * Shows a rotating loading tip, then loads the pending scene once the screen manager reports a
 * transition in. The tip index is kept in PlayerPrefs and cycles through 1 to 3. When the
 * transition event arrives, the scene name is validated. If there is a tip label the load waits on
 * the texture flag; otherwise it loads at once. The load clears the pending name and raises the
 * static OnLoadComplete event.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LoadingScreenScript : MonoBehaviour {

    public UILabel      TitleLabel;
    public UILabel      TipLabel;
    public UITexture    TipTexture;

    private bool        isTextureLoaded;

    /// <summary>
    /// Static, so subscribers do not need this instance; RaiseLoadComplete does nothing when there
    /// are none.
    /// </summary>
    public static event LoadCompleteHandler OnLoadComplete;

    public static void RaiseLoadComplete() {
        if (OnLoadComplete != null) {
            OnLoadComplete();
        }
    }

    #region UNITY MONOBEHAVIOUR
    private void Awake() {
        if (TipLabel != null) {
            GetRandomTip();
        }
    }

    private void Start() {
        ScreenManager.Instance.SetBackgroundVisibility(true);

        ScreenManager.OnScreenTransitionIn += HandleOnScreenTransitionIn;
    }

    private void GetRandomTip() {
        // Defaults to 1 and wraps after 3: a stored 3 shows tip 3 and saves 4, and the next run
        // resets that 4 to 1 and saves 2.
        int tipIndex = PlayerPrefs.GetInt(PlayerPrefKeys.LoadingTipIndex, 1);

        if (tipIndex >= 4) {
            tipIndex = 1;
        }

        Logger.Debug("Loading tip " + tipIndex);

        TitleLabel.text = iLoc.T("loading" + tipIndex + "Title");
        TipLabel.text = iLoc.T("loading" + tipIndex + "Body");
        TipTexture.mainTexture = Resources.Load("Art/UI/loading/loading" + tipIndex) as Texture2D;

        // Set even if Resources.Load finds nothing and the texture ends up null.
        isTextureLoaded = true;

        PlayerPrefs.SetInt(PlayerPrefKeys.LoadingTipIndex, tipIndex + 1);
    }

    private void HandleOnScreenTransitionIn(string screenName) {
        // Detaches first so only the first transition-in triggers a load.
        ScreenManager.OnScreenTransitionIn -= HandleOnScreenTransitionIn;
        string sceneToLoad = Helpers.instance.SCENE_TO_LOAD;

        // Any name other than these three, the empty string included, falls back to "Main".
        if (sceneToLoad != "Main" && sceneToLoad != "UI" && sceneToLoad != "Gameplay") {
            Helpers.instance.SCENE_TO_LOAD = "Main";
        }

        // Without a TipLabel, GetRandomTip never ran and isTextureLoaded stays false, so the wait
        // loop would never end; that case loads directly.
        if (TipLabel != null) {
            StartCoroutine(LoadScene());
        } else {
            LoadSceneForReal();
        }
    }

    private IEnumerator LoadScene() {
        // GetRandomTip sets the flag synchronously in Awake, so this loop normally finishes at
        // once.
        while (!isTextureLoaded) {
            yield return new WaitForEndOfFrame();
        }

        LoadSceneForReal();
    }

    private void LoadSceneForReal() {
        Helpers.instance.IsInRace = false;

        if (Helpers.instance.SCENE_TO_LOAD == "Gameplay") {
            Helpers.instance.IsInRace = true;
        }

        TTSceneManager.instance.LoadScene(Helpers.instance.SCENE_TO_LOAD);
        // Subscribers run before the next line, so they can still read SCENE_TO_LOAD.
        LoadingScreenScript.RaiseLoadComplete();
        Helpers.instance.SCENE_TO_LOAD = string.Empty;
    }

    private void Update() {

    }
    #endregion

    public delegate void LoadCompleteHandler();
}
