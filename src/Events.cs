/// <summary>
/// Game-wide hooks. Scripts subscribe in OnEnable and unsubscribe in OnDisable; each On... method
/// raises its event when anything has subscribed.
/// </summary>
public static class Events
{
    /// <summary>
    /// Each delegate type fixes what its events pass: a ball index, the obstacle concerned, or the
    /// world and visual world as two separate numbers.
    /// </summary>
    public delegate void GameAction();
    public delegate void BallAction(int ball);
    public delegate void ObstacleAction(Obstacle obstacle);
    public delegate void WorldAction(int world, int visualWorld);
    public delegate void MuteAction(bool mute);

    /// <summary>
    /// Static events outlive scene loads, so a subscription stays until its script removes it.
    /// Handlers run in the order they subscribed.
    /// </summary>
    public static event GameAction playerDied;
    public static event GameAction gameEnded;
    public static event GameAction hoopTouched;
    public static event GameAction hoopMissed;
    public static event GameAction gameStarted;
    public static event GameAction gameRestarted;
    public static event GameAction coinTouched;
    public static event GameAction playerEnteredNewWorld;
    public static event GameAction jumpButtonPressed;
    public static event BallAction ballUnlocked;
    public static event ObstacleAction deleteObstacle;
    public static event ObstacleAction spawnNewObstacle;
    public static event WorldAction changeWorld;
    public static event MuteAction muteAudio;

    /// <summary>
    /// The null check keeps raising safe with no subscribers, since invoking a null delegate throws
    /// NullReferenceException; each On method repeats it.
    /// </summary>
    public static void OnPlayerDied() {
        if (playerDied != null) {
            playerDied();
        }
    }

    public static void OnGameEnded() {
        if (gameEnded != null) {
            gameEnded();
        }
    }

    public static void OnHoopTouched() {
        if (hoopTouched != null) {
            hoopTouched();
        }
    }

    public static void OnHoopMissed() {
        if (hoopMissed != null) {
            hoopMissed();
        }
    }

    public static void OnGameStarted() {
        if (gameStarted != null) {
            gameStarted();
        }
    }

    public static void OnGameRestarted() {
        if (gameRestarted != null) {
            gameRestarted();
        }
    }

    public static void OnCoinTouched() {
        if (coinTouched != null) {
            coinTouched();
        }
    }

    public static void OnPlayerEnteredNewWorld() {
        if (playerEnteredNewWorld != null) {
            playerEnteredNewWorld();
        }
    }

    public static void OnJumpButtonPressed() {
        if (jumpButtonPressed != null) {
            jumpButtonPressed();
        }
    }

    public static void OnBallUnlocked(int ball) {
        if (ballUnlocked != null) {
            ballUnlocked(ball);
        }
    }

    public static void OnDeleteObstacle(Obstacle obstacle) {
        if (deleteObstacle != null) {
            deleteObstacle(obstacle);
        }
    }

    public static void OnSpawnNewObstacle(Obstacle obstacle) {
        if (spawnNewObstacle != null) {
            spawnNewObstacle(obstacle);
        }
    }

    /// <summary>
    /// A handler that throws ends the raise: later handlers in the invocation list are skipped and
    /// the exception reaches the caller.
    /// </summary>
    public static void OnChangeWorld(int world, int visualWorld) {
        if (changeWorld != null) {
            changeWorld(world, visualWorld);
        }
    }

    /// <summary>
    /// Raises muteAudio with the new setting.
    /// </summary>
    public static void OnMutePressed(bool mute) {
        // mute is passed on as given; nothing in this class stores the setting.
        if (muteAudio != null) {
            muteAudio(mute);
        }
    }
}
