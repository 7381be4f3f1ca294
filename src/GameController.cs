/*
 * Keeps the run's score, combo streak, gem total and world progression, all driven by events from
 * other components. Each touched hoop adds points and may show combo text. Reaching a count listed
 * in hoopCountForWorld advances the logical world, picks a visual world not used recently, and
 * announces both through the change-world event. Gems and the high score are kept in PlayerPrefs,
 * and the gem count is saved when the player dies or buys a ball.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Timers;
using System;
using System.Linq;
using System.Collections.Generic;

public class GameController : MonoBehaviour {
    [SerializeField]
    private UIManager UIManager;
    [SerializeField]
    private int [] hoopCountForWorld;
    private Enums.GameState CurrentGameState;
    private int CurrentScore;
    private int HoopCount;
    public int currentWorld;
    public int currentVisualWorld;
    private int GemCount;
    public int HoopsInRow;
    public List<Combo> combos;
    [SerializeField]
    private Animator ComboAnimator;
    [SerializeField]
    private Text comboText;
    [SerializeField]
    private int scoreForWorld2 = 5;
    [SerializeField]
    private int scoreForWorld3 = 10;
    private List<int> usedVisualWorlds = new List<int>();

    void OnEnable () {
        Events.playerDied += EndGame;
        Events.hoopTouched += IncreaseScore;
        Events.hoopMissed += StopCombo;
        Events.gameStarted += StartGame;
        Events.gameRestarted += ReloadGame;
        Events.coinTouched += PickupGem;
        Events.ballUnlocked += PayForBall;
    }

    void OnDisable () {
        Events.playerDied -= EndGame;
        Events.hoopTouched -= IncreaseScore;
        Events.hoopMissed -= StopCombo;
        Events.gameStarted -= StartGame;
        Events.gameRestarted -= ReloadGame;
        Events.coinTouched -= PickupGem;
        Events.ballUnlocked -= PayForBall;
    }

    private void Start () {
        GetGemCount();
        // Time.timeScale is global and keeps any speed-up across the scene reload in ReloadGame,
        // so it is set back to 1 here.
        Time.timeScale = 1;
        UIManager.SetGameOverScore(CurrentScore);
        UIManager.SetGameplayScore(CurrentScore);
        CurrentGameState = Enums.GameState.MainMenu;
        usedVisualWorlds.Add(currentVisualWorld);
    }

    private void StartGame() {
        CurrentGameState = Enums.GameState.Playing;
    }

    private void ReloadGame() {
        DunkJumpAds.Instance.ShowInterstitial();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void EndGame() {
        SaveGemCount();
        // Gems are saved on every death, but the state change and the game-ended event happen only
        // once, while playing.
        if (CurrentGameState == Enums.GameState.Playing) {
            CurrentGameState = Enums.GameState.GameOver;
            Events.OnGameEnded();
        }
    }

    private void IncreaseScore() {
        HoopsInRow += 1;
        CurrentScore += 1;
        // A combo adds hoopCount - 1 on top of the base point, so the hoop that completes it is
        // worth hoopCount in total. For example, a 3-hoop combo makes that hoop worth 1 + 2 = 3.
        foreach (Combo combo in combos) {
            if (combo.hoopCount == HoopsInRow) {
                CurrentScore += (combo.hoopCount - 1);
            }
        }
        TriggerComboText();
        HoopCount++;
        if (PlayerPrefs.GetInt("Highscore",0) < CurrentScore) {
            PlayerPrefs.SetInt("Highscore",CurrentScore);
        }
        UIManager.SetGameOverScore(CurrentScore);
        UIManager.SetGameplayScore(CurrentScore);
        foreach (int i in hoopCountForWorld) {
            if (HoopCount == i) {
                currentWorld += 1;
                // Once every visual world that can be drawn (1 to WorldCount - 1) has been used, the
                // history restarts with only the current one so it is not picked again right away.
                if (usedVisualWorlds.Count(world => world > 0) == Enums.WorldCount - 1) {
                    usedVisualWorlds.Clear();
                    usedVisualWorlds.Add(currentVisualWorld);
                }
                // Draws visual worlds from 1 to WorldCount - 1 (the int upper bound is exclusive)
                // until it finds one not yet in the history.
                while (true) {
                    int randomVisualWorld = UnityEngine.Random.RandomRange(1,Enums.WorldCount);
                    if (!usedVisualWorlds.Contains(randomVisualWorld)) {
                        usedVisualWorlds.Add(randomVisualWorld);
                        currentVisualWorld = randomVisualWorld;
                        break;
                    }
                }
                Events.OnChangeWorld(currentWorld, currentVisualWorld);
                break;
            }
        }
        // Once the world index passes the last world, every further hoop raises the game speed by
        // 0.01.
        if (currentWorld >= Enums.WorldCount) {
            increaseSpeedPastLastWorld();
        }
    }
    void increaseSpeedPastLastWorld() {
        Debug.Log("Increasing speed by 0.01");
        Time.timeScale+=0.01f;
    }
    void increaseSpeed() {
        Time.timeScale+=0.05f;
    }


    private void PickupGem() {
        GemCount += 1;
    }

    private void SaveGemCount() {
        PlayerPrefs.SetInt("Gems", GemCount);
        PlayerPrefs.Save();
    }

    private void GetGemCount() {
        GemCount = PlayerPrefs.GetInt("Gems", 0);
        UIManager.SetGemCount(GemCount);
    }

    /// <summary>
    /// The parameter is not used. Every unlock costs the fixed UnlockBallPrice, and the new total
    /// is saved at once.
    /// </summary>
    private void PayForBall(int ignored) {
        GemCount -= Enums.UnlockBallPrice;
        UIManager.SetGemCount(GemCount);
        SaveGemCount();
    }

    private void StopCombo() {
        HoopsInRow = 0;
    }

    private void TriggerComboText() {
        for (int i = 0; i < combos.Count; i++) {
            if (combos[i].hoopCount == HoopsInRow) {
                comboText.text = combos[i].text;
                comboText.color = combos[i].textColor;
                ComboAnimator.SetTrigger("combo");
                // Reaching the last combo in the list ends the streak, so counting starts again
                // toward the first combo.
                if (i == combos.Count - 1) {
                    HoopsInRow = 0;
                }
            }
        }
    }
    /// <summary>
    /// Returns the combo the next hoop would complete, or null. HoopManager calls it before the
    /// hoop event, so the value matches what IncreaseScore will award.
    /// </summary>
    public Combo getNextCombo() {
        foreach (Combo combo in combos) {
            if ((HoopsInRow + 1) == combo.hoopCount) {
                return combo;
            }
        }
        return null;
    }
}
