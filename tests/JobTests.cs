/*
 * Drives the game's scene as a player would, one test per action, and checks the result on scene
 * objects, saved preferences and the engine's printed log. Each test starts with Game.Load, which
 * resets the engine, seeds Random with 7 and loads the scene, so runs repeat. Time then moves only
 * through "frames N" commands. Sounds, animations and ads are checked by counting their printed
 * lines with Game.Count. Engine state and preferences are static and shared, so the assembly runs
 * tests one at a time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game lets a player do, played through the host example's scene.</summary>
public class JobTests
{
    [Fact]
    public void StartRun()
    {
        var scene = Game.Load();
        Game.Do("start");
        Assert.True(scene.GameplayScreen.activeSelf);
        Assert.True(scene.JumpButton.activeSelf);
        Assert.True(scene.Player.GetComponent<PlayerDeathCheck>().isAlive);
        Assert.Equal(Enums.GameState.Playing, Game.Get(scene.GameController, "CurrentGameState"));
        // The -1 default tells a missing selection apart from a saved ball 0.
        Assert.Equal(0, PlayerPrefs.GetInt(UIBallManager.SelectedBallPref, -1));
        Assert.False(scene.StartScreen.GetComponent<Animator>().GetBool("Show"));
        // The Show flag drops at once, but the object stays active through 29 frames and is off by
        // frame 31, so hiding takes about 30 frames.
        Game.Do("frames 29");
        Assert.True(scene.StartScreen.activeSelf);
        Game.Do("frames 2");
        Assert.False(scene.StartScreen.activeSelf);
    }

    [Fact]
    public void EndlessCourse()
    {
        var scene = Game.Load();
        var first = Object.FindObjectOfType<Obstacle>();
        Assert.Equal("0Start", first.ObstacleData.Name);
        var firstBlocks = Game.Blocks(first);
        // 120 units in moves of 0.2 is about 600 frames, enough to see old layouts removed and new
        // ones built.
        Game.Travel(scene, 120);
        float cameraX = scene.Camera.transform.position.x, halfWidth = scene.Camera.orthographicSize * scene.Camera.aspect;
        var layouts = Object.FindObjectsOfType<Obstacle>();
        // UnityEngine.Object's == is true for a destroyed object, so this checks that the first
        // layout is gone.
        Assert.True(first == null);
        // The half width is orthographicSize times aspect. No layout may lie wholly behind the
        // left edge less the offset, and one must reach past the right edge plus it.
        Assert.All(layouts, o => Assert.True(o.MaxXPosition >= cameraX - halfWidth - Enums.ObstacleGenerationCameraOffset));
        Assert.Contains(layouts, o => o.MaxXPosition >= cameraX + halfWidth + Enums.ObstacleGenerationCameraOffset);
        // The pooled blocks of the first layout are reused by later ones, so some end beyond x
        // 120.
        Assert.Contains(firstBlocks, b => b.At().x > 120);
    }

    [Fact]
    public void RollAndJump()
    {
        var scene = Game.Load();
        var body = scene.Player.GetComponent<Rigidbody2D>();
        // Before start, a jump must do nothing.
        Game.Do("jump", "frames 5");
        Assert.Equal(0, Game.Count("BallJump"));
        Game.Do("start", "frames 20");
        // After 20 frames the roll speed is exactly 5, and the current height is taken as ground.
        Assert.Equal(5f, body.velocity.x);
        float ground = scene.Player.At().y;
        Game.Do("jump", "frames 10");
        Assert.Equal(1, Game.Count("sound: BallJump"));
        Assert.True(scene.Player.At().y > ground + 0.5f);
        // Clearing the log leaves only this jump's landing to count. Height is compared to one
        // decimal place.
        Engine.Printed.Clear();
        Game.Do("frames 100");
        Assert.Equal(1, Game.Count("sound: BallLand"));
        Assert.Equal(ground, scene.Player.At().y, 1);
    }

    [Fact]
    public void KeyboardPlayer()
    {
        var scene = Game.Load(keyboard: true);
        var body = scene.Player.GetComponent<Rigidbody2D>();
        Game.Do("start", "frames 20");
        var before = scene.Player.At();
        Game.Do("key space down", "frames 4");
        // Holding space gives upward speed above 3 within 4 frames, and releasing cuts it below 3
        // within 2 more.
        Assert.True(body.velocity.y > 3);
        Game.Do("key space up", "frames 2");
        Assert.True(body.velocity.y < 3);
        Assert.True(scene.Player.At().x > before.x + 0.3f);
        Assert.True(scene.Player.At().y > before.y);
        // A fall to y -11 must end the run within 3 frames.
        scene.Player.transform.position = new Vector3(before.x, -11, 0);
        Game.Do("frames 3");
        Assert.True(scene.GameOverScreen.activeSelf);

        scene = Game.Load(keyboard: true);
        Game.Do("start", "frames 20");
        for (int spikes = 0; spikes < 2; spikes++)
        {
            // Both spikes sit 0.8 ahead at the ball's height. Hitting two must still give one
            // death animation, with time scale back at 1.
            PoolManager.Instance.GetBlockOfType(Enums.BlockType.Spike).transform.position = scene.Player.At() + new Vector3(0.8f, 0, 0);
        }
        Game.Do("frames 60");
        Assert.Equal((1f, 1), (Time.timeScale, Game.Count("Player animator: PlayerDeath")));
    }

    [Fact]
    public void HoopsAndScore()
    {
        var scene = Game.Load();
        Game.Do("start", "frames 10");
        var hoop = Game.HoopUnderBall(scene);
        // The ball drops through the hoop. The dunk scores 1, sets the high score and breaks the
        // hoop. It also disables the hoop's collider, so the hoop cannot score twice.
        Game.Do("frames 60");
        Assert.Equal("1", scene.GameplayScore.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Highscore"));
        Assert.Equal(1, Game.Count("sound: HoopPickup1"));
        Assert.Equal(1, Game.Count("Hoop(Clone) animator: Break"));
        Assert.Equal(1, Game.Count("Particles particles play"));
        Assert.False(hoop.GetComponent<BoxCollider2D>().enabled);

        // With two hoops already in a row, the next dunk adds 3 (1 to 4) and shows the combo. By
        // then the first hoop's sprites are fully faded.
        scene.GameController.HoopsInRow = 2;
        Game.HoopUnderBall(scene);
        Game.Do("frames 60");
        Assert.Equal("4", scene.GameplayScore.text);
        Assert.Equal("Cool!", scene.ComboText.text);
        Assert.Equal(1, Game.Count("sound: HoopPickup2"));
        Assert.Equal(1, Game.Count("SpecialParticles particles play"));
        Assert.Equal(1, Game.Count("ComboText animator: combo"));
        Assert.All(hoop.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(0f, r.color.a));

        scene.GameController.HoopsInRow = 2;
        // A hoop 1 behind the ball has been missed, which must reset the streak within 2 frames.
        Object.Instantiate(scene.HoopPrefab, scene.Player.At() + new Vector3(-1, 3, 0), Quaternion.identity);
        Game.Do("frames 2");
        Assert.Equal(0, scene.GameController.HoopsInRow);
    }

    [Fact]
    public void Worlds()
    {
        var scene = Game.Load();
        Game.Do("start", "frames 5");
        // With the count at 4, one dunk reaches world 1 and picks a visual world from 1 to
        // WorldCount-1; the fixed seed makes the pick repeat.
        Game.Set(scene.GameController, "HoopCount", 4);
        Game.HoopUnderBall(scene);
        Game.Do("frames 60");
        int visual = scene.GameController.currentVisualWorld;
        Assert.Equal(1, scene.GameController.currentWorld);
        Assert.InRange(visual, 1, Enums.WorldCount - 1);

        // A dunk in the last world raises the time scale to 1.01.
        scene.GameController.currentWorld = Enums.WorldCount;
        Game.HoopUnderBall(scene);
        Game.Do("frames 60");
        Assert.Equal(1.01f, Time.timeScale, 4);

        Obstacle start = null;
        // The ball moves one unit at a time until a 1Start layout exists. Its block sprites must
        // carry the visual world, as Block2 for world 2.
        while (start == null)
        {
            Game.Travel(scene, 1);
            start = Object.FindObjectsOfType<Obstacle>().SingleOrDefault(o => o.ObstacleData.Name == "1Start");
        }
        Assert.All(Game.Blocks(start).Where(b => b.GetComponent<BlockSprite>() != null), b => Assert.Equal("Block" + visual, b.GetComponentInChildren<SpriteRenderer>().sprite.name));
        // One unit past the layout's left edge enters the world. After 40 frames its background is
        // on and background 0 has faded.
        Game.Travel(scene, start.MinXPosition - scene.Player.At().x + 1);
        Game.Do("frames 40");
        Assert.True(scene.Backgrounds[visual].enabled);
        Assert.True(scene.Backgrounds[0].color.a <= 0);

        // Forcing visual world 0 and raising the event must fade back the other way.
        scene.GameController.currentVisualWorld = 0;
        Events.OnPlayerEnteredNewWorld();
        Game.Do("frames 40");
        Assert.True(scene.Backgrounds[0].enabled);
        Assert.Equal(1f, scene.Backgrounds[0].color.a);
        Assert.True(scene.Backgrounds[visual].color.a <= 0);
    }

    [Fact]
    public void Gems()
    {
        var scene = Game.Load(saved: () => PlayerPrefs.SetInt("Gems", 5));
        Assert.Equal("5", scene.GemCount.text);
        Game.Do("start", "frames 5");
        int gems = (int)Game.Get(scene.GameController, "GemCount");
        // A gem at the ball adds one within 2 frames, plays the coin sound and starts the camera
        // shake.
        Object.Instantiate(scene.GemPrefab, scene.Player.At(), Quaternion.identity);
        Game.Do("frames 2");
        Assert.Equal(gems + 1, Game.Get(scene.GameController, "GemCount"));
        Assert.Equal(1, Game.Count("sound: CoinPickup"));
        Assert.True((bool)Game.Get(scene.Camera.GetComponent<CameraFollow>(), "isRunning"));
        // A fatal fall saves the new total, and the scene built by the restart shows it.
        scene.Player.transform.position = new Vector3(scene.Player.At().x, -11, 0);
        Game.Do("frames 3");
        Assert.Equal(gems + 1, PlayerPrefs.GetInt("Gems"));
        Game.Do("restart", "frames 1");
        Assert.Equal((gems + 1).ToString(), GameScene.Current.GemCount.text);
    }

    [Fact]
    public void BallShop()
    {
        // Preferences hold one unlocked ball and 200 gems before the scene loads.
        var scene = Game.Load(saved: () =>
        {
            PlayerPrefs.SetInt("Ball0", 1);
            PlayerPrefs.SetInt("Gems", 200);
        });
        var cards = scene.BallShop.ballsContainer.GetComponentsInChildren<UIBall>();
        var player = scene.Player.GetComponent<SpriteRenderer>();
        Assert.Equal(13, cards.Length);
        Assert.Equal("PotatoBall", cards[0].GetComponent<Image>().sprite.name);
        Assert.Equal("LockedBall", cards[2].GetComponent<Image>().sprite.name);

        // A drag of -190 snaps to -200, one card step, selecting card 1. The player takes sprite
        // Ball0 and Balls[1]'s color, so card i gives sprite Ball(i-1).
        Game.Do("frames 1", "drag -190", "frames 60");
        Assert.Equal(-200f, scene.Snap.panel.anchoredPosition.x, 0);
        Assert.Equal("Ball0", player.sprite.name);
        Assert.Equal(scene.BallManager.Balls[1].particleColor, scene.Player.GetComponent<ParticleSystem>().main.startColor);

        // Buying card 2 spends all 200 gems and selects it, moving the panel two steps to -400.
        Game.Do("ball 2", "frames 60");
        Assert.True(scene.BallManager.Balls[2].Unlocked);
        Assert.Equal("Ball1", cards[2].GetComponent<Image>().sprite.name);
        Assert.Equal(0, PlayerPrefs.GetInt("Gems"));
        Assert.Equal("0", scene.GemCount.text);
        Assert.Equal(-400f, scene.Snap.panel.anchoredPosition.x, 0);
        Assert.Equal("Ball1", player.sprite.name);

        // With no gems left, card 3 stays locked and shakes.
        Game.Do("ball 3");
        Assert.False(scene.BallManager.Balls[3].Unlocked);
        Assert.Equal(1, Game.Count("BallCard(Clone) animator: shake"));

        Game.Do("unlock");
        Assert.Equal(4, scene.BallManager.Balls.Count(b => b.Unlocked));
    }

    [Fact]
    public void DeathAndGameOver()
    {
        var scene = Game.Load(saved: () => PlayerPrefs.SetInt("Highscore", 7));
        Game.Do("start", "frames 5");
        // The death frame freezes time at 0. The next frame restores it and shows score 0 beside
        // the saved 7.
        scene.Player.transform.position = new Vector3(scene.Player.At().x, -11, 0);
        Game.Do("frames 1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, Game.Count("sound: PlayerDeath"));
        Game.Do("frames 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(scene.GameOverScreen.activeSelf);
        Assert.Equal("0", scene.GameOverScore.text);
        Assert.Equal("7", scene.HighScore.text);
        Assert.True((bool)Game.Get(scene.Camera.GetComponent<CameraFollow>(), "isRunning"));
        // 31 frames later the run is fully over.
        Game.Do("frames 31");
        Assert.False(scene.GameplayScreen.activeSelf);
        Assert.Equal(1, Game.Count("Player animator: PlayerDeath"));
        Assert.Equal(Enums.GameState.GameOver, Game.Get(scene.GameController, "CurrentGameState"));
    }

    [Fact]
    public void RestartAndInterstitial()
    {
        var scene = Game.Load();
        var audio = AudioManager.instance;
        var ads = DunkJumpAds.Instance;
        // Counted before each restart, no interstitial shows in the first nine. After the tenth,
        // one has shown and the ad has loaded twice.
        for (int restart = 1; restart <= 10; restart++)
        {
            Assert.Equal(0, Game.Count("ads: interstitial interstitial-android shown"));
            Game.Do("restart", "frames 1");
        }
        // Restarts build new scenes but keep the audio and ad singletons.
        Assert.NotSame(scene, GameScene.Current);
        Assert.Same(audio, AudioManager.instance);
        Assert.Same(ads, DunkJumpAds.Instance);
        Assert.Equal(1, Game.Count("ads: interstitial interstitial-android shown"));
        Assert.Equal(2, Game.Count("ads: interstitial interstitial-android loaded"));
    }

    [Fact]
    public void Ads()
    {
        Game.Load(network: NetworkReachability.NotReachable);
        // With no network nothing loads in 150 frames. Once the network is back, each ad loads
        // once within 130.
        Game.Do("frames 150");
        Assert.Equal(0, Game.Count("loaded"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Game.Do("frames 130");
        Assert.Equal(1, Game.Count("ads: banner banner-android loaded"));
        Assert.Equal(1, Game.Count("ads: interstitial interstitial-android loaded"));

        Game.Do("rewarded");
        Assert.Equal(1, Game.Count("ads: rewarded video rewarded-android shown"));
        Assert.Equal(1, Game.Count("HandleRewardBasedVideoRewarded event received"));
        // Showing the rewarded video fires the reward and loads it again, two loads in all.
        Assert.Equal(2, Game.Count("ads: rewarded video rewarded-android loaded"));
    }

    [Fact]
    public void SoundAndMute()
    {
        var scene = Game.Load();
        var audio = AudioManager.instance;
        audio.Play("BallJump");
        var source = audio.sounds.Single(s => s.name == "BallJump").source;
        Assert.Equal(1, Game.Count("sound: BallJump"));
        // Play randomizes volume within 0.9 to 1.1 and pitch within 0.95 to 1.05.
        Assert.InRange(source.volume, 0.9f, 1.1f);
        Assert.InRange(source.pitch, 0.95f, 1.05f);
        audio.Play("Whistle");
        Assert.Equal(1, Game.Count("warning: Sound: Whistle not found!"));

        // Muting silences PlayOneShot and survives a restart; after unmuting, the sound is the
        // second in the log.
        Game.Do("mute");
        Assert.False(scene.MuteButton.activeSelf);
        Assert.True(scene.UnmuteButton.activeSelf);
        audio.PlayOneShot("BallJump");
        Assert.Equal(1, Game.Count("sound: BallJump"));

        Game.Do("restart", "frames 1");
        Assert.True(GameScene.Current.UnmuteButton.activeSelf);
        Assert.False(GameScene.Current.MuteButton.activeSelf);
        Game.Do("unmute");
        audio.PlayOneShot("BallJump");
        Assert.Equal(2, Game.Count("sound: BallJump"));
    }

    [Fact]
    public void BlockAnimations()
    {
        var scene = Game.Load();
        var prefab = (GameObject)Game.Get(scene.Course, "ObstaclePrefab");
        var obstacle = Object.Instantiate(prefab, scene.Course.transform).GetComponent<Obstacle>();
        // A hand-built layout at x 8, y -3; only blocks with a BlockSprite are checked.
        obstacle.Initialize(new Vector3(8, -3, 0), new ObstacleData("0,1,3,Moving\r\nGZ1:L:F:2:0.5,G:F:C:1:0.2,GF:U:P:1:0.3:0.1\r\n"), 0, 0, 0);
        var blocks = Game.Blocks(obstacle).Where(b => b.GetComponent<BlockSprite>() != null).ToArray();
        var goals = new[] { new Vector3(8.29f, -2.11f, 0), new Vector3(9.29f, -2.11f, 0), new Vector3(10.29f, -2.11f, 0) };
        // Before start, the first block waits 2 right of its goal, and the third waits one grid
        // step below its goal, transparent.
        Assert.Equal(goals[0].x + 2, blocks[0].At().x, 2);
        Assert.Equal(goals[2].y - Enums.GridSize.y, blocks[2].At().y, 2);
        Assert.Equal(0f, blocks[2].GetComponentInChildren<SpriteRenderer>().color.a);

        // After 130 frames, the first and third blocks reach their goals and the second rests one
        // grid step below its goal. Each sound plays once.
        Game.Do("start", "frames 130");
        Assert.Equal(goals[0].x, blocks[0].At().x, 2);
        Assert.Equal(goals[1].y - Enums.GridSize.y, blocks[1].At().y, 2);
        Assert.Equal(goals[2].x, blocks[2].At().x, 2);
        Assert.Equal(goals[2].y, blocks[2].At().y, 2);
        Assert.Equal(1f, blocks[2].GetComponentInChildren<SpriteRenderer>().color.a);
        Assert.Equal(1, Game.Count("sound: BlocksMoving"));
        Assert.Equal(1, Game.Count("sound: BlockFadeIn"));
    }

    [Fact]
    public void CameraFollowsAndShakes()
    {
        var scene = Game.Load();
        // 5/0.75 is about 6.667; the background scale is 6.667 × 2 / 20, about 0.667.
        Assert.Equal(5f / 0.75f, scene.Camera.orthographicSize, 3);
        Assert.Equal(5f / 0.75f * 2 / 20, scene.Backgrounds[0].transform.localScale.y, 3);
        Game.Do("start", "frames 30");
        // After 30 frames the camera leads the ball by 2.
        Assert.Equal(scene.Player.At().x + 2, scene.Camera.transform.position.x, 3);
        // A gem pickup turns the camera off its -17.8° rest, and it returns within 20 frames.
        var rest = Quaternion.Euler(new Vector3(0, 0, -17.8f));
        Object.Instantiate(scene.GemPrefab, scene.Player.At(), Quaternion.identity);
        Game.Do("frames 2");
        Assert.NotEqual(rest, scene.Camera.transform.localRotation);
        Game.Do("frames 20");
        Assert.Equal(rest, scene.Camera.transform.localRotation);
    }
}
