/*
 * Displays one ball in the selection list, showing its sprite, or a locked image and a price tag,
 * as set by Init from a Ball and its BallManager.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Image))]
public class UIBall : MonoBehaviour {
    private Image image;
    private Ball ball;
    private BallManager bManager;
    public GameObject priceTag;
    private Animator animator;
    public Sprite lockedImage;

    void Awake()
    {
        animator = GetComponent<Animator>();
        image = GetComponent<Image>();
    }

    /// <summary>
    /// Relies on Awake having fetched the Image; it is called again after an unlock to refresh the
    /// display.
    /// </summary>
    public void Init(Ball ball, BallManager ballManager) {
        this.ball = ball;
        this.bManager = ballManager;
        priceTag.SetActive(!ball.Unlocked);
        image.sprite = ball.Unlocked ? ball.Sprite : lockedImage;
    }

    public void OnClick() {
        // An already unlocked ball, or one the manager cannot unlock yet, only plays the shake
        // animation; otherwise BallManager performs the unlock.
        if (!bManager.CanUnlockBall || ball.Unlocked)
        {
            animator.SetTrigger("shake");
        }
        else
        {
            bManager.UnlockBall(ball);
        }
    }
}
