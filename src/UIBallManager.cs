/*
 * Builds the ball selection carousel and keeps the player's chosen ball in step with it. On Start
 * it spawns one UIBall per BallManager ball, hands their rects to ScrollRectSnap and restores the
 * ball saved in PlayerPrefs. Each Update adopts the carousel's selection as the current ball only
 * if that ball is unlocked; the choice is saved when the game starts, and an unlock event
 * refreshes that entry and scrolls to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBallManager : MonoBehaviour
{
    public const string SelectedBallPref = "SelectedBall";

    private ScrollRectSnap scrollRectSnap;
    public BallManager ballManager;

    public GameObject uiBallPrefab;

    public RectTransform ballsContainer;

    public float xDifference;

    private int currentBall;

    private RectTransform[] ballRects;

    void OnEnable()
    {
        Events.gameStarted += SaveSelectedBall;
        Events.ballUnlocked += UnlockBall;
    }

    void OnDisable()
    {
        Events.gameStarted -= SaveSelectedBall;
        Events.ballUnlocked -= UnlockBall;
    }


    void Awake()
    {
        scrollRectSnap = GetComponentInChildren<ScrollRectSnap>();
        currentBall = PlayerPrefs.GetInt(SelectedBallPref, 0);
    }

    void Start()
    {
        // Must precede scrollRectSnap.Init, which reads the scrollElements filled here.
        BuildScrollContent();
        ballManager.SetPlayerSprite(currentBall);
        scrollRectSnap.Init(currentBall);
    }

    private void BuildScrollContent()
    {
        ballRects = new RectTransform[ballManager.Balls.Count];
        for (int i = 0; i < ballManager.Balls.Count; i++)
        {
            var ball = Instantiate(uiBallPrefab, ballsContainer);
            RectTransform ballRect = ball.GetComponent<RectTransform>();
            // Example: with xDifference 300 the third ball, i=2, sits at x=600.
            ballRect.anchoredPosition = new Vector2(i * xDifference, 0);
            ballRects[i] = ballRect;
            ball.GetComponent<UIBall>().Init(ballManager.Balls[i], ballManager);
        }
        scrollRectSnap.scrollElements = ballRects;
    }

    void Update()
    {
        int selectedRect = scrollRectSnap.GetSelectedElement();
        // Scrolling onto a locked ball leaves currentBall unchanged, so the saved choice stays the
        // last unlocked ball selected.
        if (selectedRect != currentBall && ballManager.Balls[selectedRect].Unlocked) {
            currentBall = selectedRect;
            ballManager.SetPlayerSprite(currentBall);
            Debug.Log("CurrentBall " + currentBall);
        }
    }

    void SaveSelectedBall() {
        PlayerPrefs.SetInt(SelectedBallPref, currentBall);
    }

    void UnlockBall(int ball)
    {
        // Re-running Init swaps the locked image and price tag for the now-unlocked sprite.
        ballRects[ball].GetComponent<UIBall>().Init(ballManager.Balls[ball], ballManager);
        scrollRectSnap.ScrollToTargetRect(ball);
    }
}
