/*
 * Tracks which player balls are unlocked, storing each as a PlayerPrefs int of 1 keyed by its
 * sprite name, unlocks locked balls at random, and applies a chosen ball's sprite and particle
 * color to the player.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Ball
{
    public Sprite Sprite;
    public bool Unlocked;
    public Color particleColor;
}

public class BallManager : MonoBehaviour
{
    public SpriteRenderer PlayerSprite;
    public ParticleSystem PlayerParticles;
    public List<Ball> Balls;

	bool allBallsUnlocked;
	public bool AllBallsUnlocked {
		get { return allBallsUnlocked; }
		private set { allBallsUnlocked = value; }
	}

	public bool CanUnlockBall {
		get {
            // Only compares the stored Gems count with the unlock price.
            return !AllBallsUnlocked && (PlayerPrefs.GetInt("Gems", 0) >= Enums.UnlockBallPrice);
		}
	}

    void Awake()
    {
        // Get the potato ball and change the starter ball
        var potatoBall = Balls[12];
        Balls.Remove(potatoBall);
        Balls.Insert(0, potatoBall);

        PlayerPrefs.SetInt(Balls[0].Sprite.name, 1);


		// Get unlocked balls
		foreach (var ball in Balls) {
			ball.Unlocked = PlayerPrefs.GetInt(ball.Sprite.name, 0) == 1;
		}
        
		// Check if all balls are unlocked
        CheckIfAllBallsUnlocked();
        
    }

	public void UnlockRandomBall() {
		if(AllBallsUnlocked) {
			Debug.LogError ("All balls already unlocked!");
			return;
		}

		List<Ball> notUnlockedBalls = new List<Ball>();

		foreach (var ball in Balls) {
			if (!ball.Unlocked) {
				notUnlockedBalls.Add (ball);
			}
		}

		// Random.Range with ints excludes the upper bound, so every locked ball is equally likely.
		UnlockBall (notUnlockedBalls [Random.Range (0, notUnlockedBalls.Count)]);
	}

    public void UnlockBall(Ball ball)
    {
		if (ball.Unlocked) {
            Debug.LogError("Ball " + ball.Sprite.name + " already unlocked!");
		}

		ball.Unlocked = true;
        PlayerPrefs.SetInt(ball.Sprite.name, 1);

		CheckIfAllBallsUnlocked ();

		foreach (var b in Balls) {
			if(ball == b) {
				// Listeners get the ball's index in Balls, which reflects the reordering done in
				// Awake.
				Events.OnBallUnlocked (Balls.IndexOf (b));
			}
		}
    }

	private void CheckIfAllBallsUnlocked() {
		// Check if all are unlocked
		foreach (var b in Balls) {
			if (!b.Unlocked) {
				AllBallsUnlocked = false;
				return;
			}
		}

		AllBallsUnlocked = true;
	}


    public void SetPlayerSprite(int ball)
    {
        PlayerSprite.sprite = Balls[ball].Sprite;
        var particleMain = PlayerParticles.main;
        particleMain.startColor = Balls[ball].particleColor;
    }
}
