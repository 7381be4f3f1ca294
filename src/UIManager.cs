/*
 * Drives the start, gameplay, game-over and pause screens through each Animator's Show bool, and
 * toggles their GameObjects, reacting to Events.gameStarted and Events.playerDied. Button handlers
 * raise the matching Events, while scores and gem count are set by outside callers. Showing
 * activates the object first so its animation can play; hiding clears Show and deactivates the
 * object half a second later, giving the hide animation time to run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class UIManager : MonoBehaviour {
    [SerializeField] private Animator StartScreen;
    [SerializeField] private Animator GameplayScreen;
    [SerializeField] private Animator GameOverScreen;
    [SerializeField] private Animator PauseScreen;
    [SerializeField] private Text GameplayScore;
    [SerializeField] private Text GameOverScore;
    [SerializeField] private Text HighScore;
    [SerializeField] private GameObject JumpButton;
    [SerializeField] private Text GemCount;
    [SerializeField] private GameObject MuteButton;
    [SerializeField] private GameObject UnmuteButton;

    void OnEnable() {
        Events.gameStarted += HideStartScreen;
        // Handlers run in subscription order, so the start screen begins hiding before the
        // gameplay screen appears.
        Events.gameStarted += ShowGameplayScreen;

        Events.playerDied += HideGameplayScreen;
        Events.playerDied += ShowGameOverScreen;
    }
    void OnDisable()
    {
        Events.gameStarted -= HideStartScreen;
        Events.gameStarted -= ShowGameplayScreen;

        Events.playerDied -= HideGameplayScreen;
        Events.playerDied -= ShowGameOverScreen;
    }

    void Start() {
        JumpButton.SetActive(false);
        // Exactly one of the two buttons is visible, matching AudioManager's mute state at
        // startup.
        MuteButton.SetActive(!AudioManager.instance.muted);
        UnmuteButton.SetActive(AudioManager.instance.muted);
    }

    void HideStartScreen() {
        SetScreenShown(StartScreen, false);
        StartCoroutine(ActivateScreenDelayed(StartScreen.gameObject, false, .5f));
    }

    void ShowGameplayScreen() {
        ActivateScreen(GameplayScreen.gameObject, true);
        SetScreenShown(GameplayScreen, true);
    }

    void HideGameplayScreen() {
        SetScreenShown(GameplayScreen, false);
        StartCoroutine(ActivateScreenDelayed(GameplayScreen.gameObject, false, .5f));
    }

    void ShowGameOverScreen() {
        // The high score is reread from PlayerPrefs, default 0, each time the game-over screen
        // opens.
        HighScore.text = PlayerPrefs.GetInt("Highscore", 0).ToString();
        ActivateScreen(GameOverScreen.gameObject, true);
        SetScreenShown(GameOverScreen, true);  
    }

    public void SetGameplayScore(int score) {
        GameplayScore.text = score.ToString();
    }

    public void SetGameOverScore(int score)
    {
        GameOverScore.text = score.ToString();
    }

    void SetScreenShown(Animator screen, bool shown) {
        screen.SetBool("Show", shown);
    }

    public void JumpButtonPressed() {
        Events.OnJumpButtonPressed();
    }

    public void StartGamePressed() {
        // The jump button stays hidden from Start until play begins, and is shown before
        // gameStarted listeners run.
        JumpButton.SetActive(true);
        Events.OnGameStarted();
    }

    public void RestartPressed() {
        Events.OnGameRestarted();
    }

    public void SetGemCount(int gemCount) {
        GemCount.text = gemCount.ToString();
    }

    public void MuteButtonPressed() {
        HandleMutePress(true);
    }

    public void UnmuteButtonPressed()
    {
        HandleMutePress(false);
    }

    void HandleMutePress(bool mute) {
        // Muting shows the unmute button and hides the mute button, keeping exactly one visible.
        MuteButton.SetActive(!mute);
        UnmuteButton.SetActive(mute);
        Events.OnMutePressed(mute);
    }

    IEnumerator ActivateScreenDelayed(GameObject screen, bool activate, float time) {
        // Counts down scaled deltaTime, so the delay stalls while Time.timeScale is 0; at 60 fps,
        // 0.5 seconds is about 30 frames.
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        screen.SetActive(activate);
    }

    void ActivateScreen(GameObject screen, bool activate) {
        screen.SetActive(activate);
    }
}
