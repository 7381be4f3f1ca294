/*
 * xUnit tests that load the game scene through Game.Load and check the rules it runs on: parsing
 * obstacle layouts and cell codes, handing out obstacles, block pooling, hoop scoring and world
 * changes, interstitial timing, ball unlocking, shop selection and player death. Each test starts
 * from a fresh Game.Load, sometimes with saved PlayerPrefs or a network state. It then drives the
 * game through Events, direct calls or Game.Do commands such as "frames N". Results are checked on
 * objects, PlayerPrefs and Game.Count, which counts matching log lines.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Enums;

/// <summary>The rules that the jobs rest on, related cases together.</summary>
public class RuleTests
{
    [Fact]
    public void LayoutRowsAndGemCells()
    {
        Game.Load();
        // The header gives world, height, width and name, and each following line is one row of
        // comma-separated cell codes; an empty code leaves that cell null.
        var layout = new ObstacleData("2,3,5,Rows\r\n,S,C,,\r\nGD,G,G,,GH\r\nG,G,,G,\r\n");
        Assert.Equal((2, 3, 5, "Rows", false), (layout.World, layout.Height, layout.Width, layout.Name, layout.IsWorldStartObstacle));
        Assert.Equal(1, layout.StartOffset);
        Assert.Equal(1, layout.EndOffset);
        Assert.Null(layout.Blocks[0, 0]);
        Assert.Equal(BlockType.Spike, layout.Blocks[0, 1].BlockType);
        Assert.Equal(BlockType.Gem, layout.Blocks[0, 2].BlockType);
        Assert.True(layout.Blocks[1, 4].HasHoop);
        // Cells are scanned row by row. Several G cells exist in rows 1 and 2, yet only row 2,
        // column 3 may hold a gem.
        var gemCells = Enumerable.Range(0, 3).SelectMany(y => Enumerable.Range(0, 5).Select(x => (y, x)))
            .Where(c => layout.Blocks[c.y, c.x]?.CanHaveGem == true);
        Assert.Equal(new[] { (2, 3) }, gemCells);
        // The layout counts as a world start even though its world field is 0 and its name begins
        // with 3.
        Assert.True(new ObstacleData("0,1,1,3Start\r\nG\r\n").IsWorldStartObstacle);
    }

    [Fact]
    public void CellCodesAndAnimationFields()
    {
        Game.Load();
        // Colon-separated fields are block code, direction, trigger, distance, time and delay.
        // Extra letters in the block code here show up as FadeIn true and Sound 1.
        var slide = new BlockData("GZ1F:R:M:2:0.5:0.25").AnimationData;
        Assert.Equal((BlockAnimationType.LeftToRight, BlockAnimationStartTrigger.MidTrigger, 2, 0.5f, 0.25f, true, 1),
            (slide.AnimationType, slide.AnimationTrigger, slide.MoveDistance, slide.AnimationTime, slide.AnimationDelay, slide.FadeIn, slide.Sound));
        // With only five fields the delay falls back to 0, and a plain code gives FadeIn false and
        // Sound 0.
        var spike = new BlockData("S:L:P:1:0.3");
        Assert.Equal(BlockType.Spike, spike.BlockType);
        Assert.Equal((BlockAnimationType.RightToLeft, BlockAnimationStartTrigger.PlayerTrigger, 0f, false, 0),
            (spike.AnimationData.AnimationType, spike.AnimationData.AnimationTrigger, spike.AnimationData.AnimationDelay, spike.AnimationData.FadeIn, spike.AnimationData.Sound));
        Assert.Equal((BlockAnimationType.BottomUp, BlockAnimationStartTrigger.FrontTrigger), Kind("G:U:F:1:1"));
        // Trigger C maps to Player, which is a different value from PlayerTrigger (code P).
        Assert.Equal((BlockAnimationType.TopDown, BlockAnimationStartTrigger.Player), Kind("G:D:C:1:1"));
        Assert.Equal(BlockAnimationType.Fall, Kind("G:F:C:1:1").Item1);
        // Four fields are too few, so no animation data is built at all.
        Assert.Null(new BlockData("GH:R:F:2").AnimationData);
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so this checks that "0.5" is still read as 0.5
        // whatever the thread culture is.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var timed = new BlockData("G:R:M:2:0.5:0.25").AnimationData;
            Assert.Equal((0.5f, 0.25f), (timed.AnimationTime, timed.AnimationDelay));
        }
        finally
        {
            // The culture is restored in finally so a failed assert cannot leak de-DE into later
            // tests.
            CultureInfo.CurrentCulture = culture;
        }

        // Unknown codes do not throw: an unknown block falls back to Grass and unknown letters
        // give None, each logging one error.
        Assert.Equal(BlockType.Grass, new BlockData("X").BlockType);
        Assert.Equal((BlockAnimationType.None, BlockAnimationStartTrigger.None), Kind("G:Q:Z:1:1"));
        Assert.Equal(1, Game.Count("error: Unsupported block type: X"));
        Assert.Equal(1, Game.Count("error: Unsupported animationType: Q"));
        Assert.Equal(1, Game.Count("error: Unsupported animationTrigger: Z"));
    }

    /// <summary>
    /// Builds a block from a code and returns only its animation direction and trigger.
    /// </summary>
    private static (BlockAnimationType, BlockAnimationStartTrigger) Kind(string code)
    {
        var data = new BlockData(code).AnimationData;
        return (data.AnimationType, data.AnimationTrigger);
    }

    [Fact]
    public void LayoutsHandedOutOncePerPass()
    {
        // Reflection clears GridParser's private static obstacle lists and current positions, so
        // Load refills them and no pass state carries over from other tests.
        var statics = BindingFlags.NonPublic | BindingFlags.Static;
        var lists = (System.Array)typeof(GridParser).GetField("Obstacles", statics).GetValue(null);
        System.Array.Clear(lists);
        System.Array.Clear((System.Array)typeof(GridParser).GetField("currentObstacle", statics).GetValue(null));
        Game.Load();
        for (int world = 0; world < WorldCount; world++)
        {
            int count = ((System.Collections.IList)lists.GetValue(world)).Count;
            // Drawing as many obstacles as a world holds must give each one exactly once, none of
            // them a start obstacle, and at least one with a hoop.
            var pass = Enumerable.Range(0, count).Select(_ => GridParser.GetRandomObstacle(world)).ToList();
            Assert.Equal(count, pass.Distinct().Count());
            Assert.All(pass, o => Assert.Equal((world, false), (o.World, o.IsWorldStartObstacle)));
            Assert.Contains(pass, o => o.Blocks.Cast<BlockData>().Any(b => b != null && b.HasHoop));
        }
        // Start obstacles exist for slots 0 through WorldCount inclusive, one more than the worlds
        // looped above, each named "<slot>Start".
        for (int slot = 0; slot <= WorldCount; slot++)
        {
            Assert.Equal(slot + "Start", GridParser.GetStartingObstacle(slot).Name);
        }
        Assert.False(GridParser.GetRandomObstacle(WorldCount).IsWorldStartObstacle);
    }

    [Fact]
    public void PoolsHandBackAndGrow()
    {
        Game.Load();
        var pools = PoolManager.Instance;
        var block = pools.GetBlockOfType(BlockType.Grass);
        pools.ReturnBlockOfType(block, BlockType.Grass);
        // A returned grass block is reused, so the next request gets the same instance.
        Assert.Same(block, pools.GetBlockOfType(BlockType.Grass));
        // Sixty spikes at once must all be distinct and non-null, so the pool creates more blocks
        // when it runs out.
        var spikes = Enumerable.Range(0, 60).Select(_ => pools.GetBlockOfType(BlockType.Spike)).ToList();
        Assert.Equal(60, spikes.Distinct().Count(s => s != null));
        var gem = pools.GetBlockOfType(BlockType.Gem);
        pools.ReturnBlockOfType(gem, BlockType.Gem);
        Engine.Frame();
        // Unity's overloaded == reports a destroyed object as null, so a returned gem is destroyed
        // after a frame and the next request creates a new one.
        Assert.True(gem == null);
        Assert.NotSame(gem, pools.GetBlockOfType(BlockType.Gem));
    }

    [Fact]
    public void CombosStreakAndWorldTotals()
    {
        var scene = Game.Load(saved: () => PlayerPrefs.SetInt("Highscore", 100));
        var controller = scene.GameController;
        var scores = Enumerable.Range(0, 8).Select(_ => { Events.OnHoopTouched(); return scene.GameplayScore.text; });
        // Increments are 1,1,3,1,5,1,1,8. For example, the third hoop in a row adds 3 (2 to 5),
        // the fifth adds 5 (6 to 11) and the eighth adds 8 (13 to 21).
        Assert.Equal(new[] { "1", "2", "5", "6", "11", "12", "13", "21" }, scores.ToArray());
        // After the eight-hoop combo the streak count resets to 0 and "Awesome!" is shown.
        Assert.Equal(0, controller.HoopsInRow);
        Assert.Equal("Awesome!", scene.ComboText.text);
        // A run score of 21 leaves the saved Highscore of 100 untouched.
        Assert.Equal(100, PlayerPrefs.GetInt("Highscore"));
        Assert.Equal(1, controller.currentWorld);
        Events.OnHoopTouched();
        Assert.Equal(1, controller.currentWorld);
        Events.OnHoopTouched();
        // The tenth hoop moves the game to world 2; the ninth does not.
        Assert.Equal(2, controller.currentWorld);
        Assert.NotEqual(0, controller.currentVisualWorld);

        // Raising the per-world hoop targets to 11 through 22 makes each touch advance the world,
        // so every touch picks a new visual world.
        Game.Set(controller, "hoopCountForWorld", Enumerable.Range(11, 12).ToArray());
        // Running on a task with a five-second wait makes a call that never returns fail the test
        // instead of stalling it.
        var looks = System.Threading.Tasks.Task.Run(() => Enumerable.Range(0, 12).Select(_ => { Events.OnHoopTouched(); return controller.currentVisualWorld; }).ToArray());
        Assert.True(looks.Wait(5000));
        Assert.All(looks.Result.Zip(looks.Result.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
    }

    [Fact]
    public void InterstitialWaitsUntilLoaded()
    {
        Game.Load(network: NetworkReachability.NotReachable);
        var ads = DunkJumpAds.Instance;
        for (int restart = 0; restart < 10; restart++)
        {
            // While offline, ten requests log "not ready" only once.
            ads.ShowInterstitial();
        }
        Assert.Equal(1, Game.Count("log: Interstitial is not ready yet"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Game.Do("frames 130");
        ads.ShowInterstitial();
        // After 130 frames online the ad is loaded and shown once, and the next nine restarts do
        // not show it again.
        Assert.Equal(1, Game.Count("interstitial interstitial-android shown"));
        for (int restart = 0; restart < 9; restart++)
        {
            ads.ShowInterstitial();
        }
        Assert.Equal(1, Game.Count("interstitial interstitial-android shown"));
    }

    [Fact]
    public void BallUnlocking()
    {
        var scene = Game.Load(saved: () => PlayerPrefs.SetInt("Gems", 199));
        var balls = scene.BallManager;
        // Ball sprite names serve as PlayerPrefs keys; PotatoBall starts unlocked and its key is
        // saved as 1.
        Assert.Equal(("PotatoBall", true, "Ball0"), (balls.Balls[0].Sprite.name, balls.Balls[0].Unlocked, balls.Balls[1].Sprite.name));
        Assert.Equal(1, PlayerPrefs.GetInt("PotatoBall"));
        // With 199 gems, trying to buy ball 1 leaves it locked and plays the shake animation once.
        Game.Do("ball 1");
        Assert.False(balls.Balls[1].Unlocked);
        Assert.Equal(1, Game.Count("animator: shake"));

        for (int i = 1; i < balls.Balls.Count; i++)
        {
            balls.UnlockRandomBall();
        }
        // Count minus one random unlocks cover every locked ball. One more call only logs an
        // error, and CanUnlockBall stays false even with 1000 gems.
        Assert.True(balls.AllBallsUnlocked);
        Assert.All(balls.Balls, b => Assert.Equal(1, PlayerPrefs.GetInt(b.Sprite.name)));
        balls.UnlockRandomBall();
        Assert.Equal(1, Game.Count("error: All balls already unlocked!"));
        PlayerPrefs.SetInt("Gems", 1000);
        Assert.False(balls.CanUnlockBall);
    }

    [Fact]
    public void LockedCardIsNeverSelected()
    {
        var scene = Game.Load();
        // The drag snaps the carousel to card 1, a locked ball. The shop keeps ball 0, the player
        // keeps the PotatoBall sprite, and start saves 0 as the selected ball.
        Game.Do("frames 1", "drag -200", "frames 60");
        Assert.Equal(1, scene.Snap.GetSelectedElement());
        Assert.Equal(0, Game.Get(scene.BallShop, "currentBall"));
        Assert.Equal("PotatoBall", scene.Player.GetComponent<SpriteRenderer>().sprite.name);
        Game.Do("start");
        Assert.Equal(0, PlayerPrefs.GetInt(UIBallManager.SelectedBallPref, -1));
    }

    [Fact]
    public void DeathCheckBouncesOnHoopsAndKillsOnce()
    {
        var scene = Game.Load();
        Game.Do("start", "frames 5");
        Object.Instantiate(scene.HoopPrefab, scene.Player.At() + new Vector3(1.1f, 0, 0), Quaternion.identity);
        Game.Do("frames 3");
        // A hoop 1.1 units ahead makes the player bounce upward and stay alive, and the log text
        // is matched exactly. The score stays "0".
        Assert.True(Game.Count("log: Hoop bo unce") > 0);
        Assert.True(scene.Player.GetComponent<Rigidbody2D>().velocity.y > 0);
        Assert.True(scene.Player.GetComponent<PlayerDeathCheck>().isAlive);
        Assert.Equal("0", scene.GameplayScore.text);

        scene = Game.Load();
        Game.Do("start", "frames 5");
        var spike = PoolManager.Instance.GetBlockOfType(BlockType.Spike);
        // A spike 0.8 units below the player kills it, and across 30 frames the death animation
        // plays only once.
        spike.transform.position = scene.Player.At() - new Vector3(0, 0.8f, 0);
        Game.Do("frames 30");
        Assert.False(scene.Player.GetComponent<PlayerDeathCheck>().isAlive);
        Assert.Equal(1, Game.Count("Player animator: PlayerDeath"));

        scene = Game.Load();
        Game.Do("start", "frames 5");
        var block = PoolManager.Instance.GetBlockOfType(BlockType.Grass);
        // Running into a grass block 1.5 units ahead also kills the player, again with a single
        // death animation.
        block.transform.position = scene.Player.At() + new Vector3(1.5f, 0, 0);
        Game.Do("frames 30");
        Assert.Equal(1, Game.Count("Player animator: PlayerDeath"));
    }
}
