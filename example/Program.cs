// The host example: does the engine's part for the game's scripts. It loads the scene, lets frames
// pass and delivers a player's taps and keys, read as typed lines from standard input (README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Drives the game from standard input. Main points PlayerPrefs at a file, registers the scene
/// builder with the keyboard flag taken from the arguments, and loads the scene. It then hands each
/// line to Run until input ends, printing the usage text after any line Run rejects. Run turns one
/// command into a call on the current scene's UIManager, input keys, ball cards, scroll snap, ball
/// manager or ads, and only the frames command advances time. State builds one status line from the
/// scene's public fields and from private fields read through Field.
/// </summary>
public static class Program
{
    public const string PrefsFile = "PlayerPrefs.txt";
    private const string Usage = "usage: frames N | start | jump | restart | mute | unmute | key space|w down|up"
        + " | ball N | drag DX | unlock | rewarded | state";

    public static void Main(string[] args)
    {
        PlayerPrefs.UseFile(PrefsFile);
        GameScene.Register(args.Contains("keyboard"));
        SceneManager.LoadScene(GameScene.Name);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line))
            {
                Console.WriteLine(Usage);
            }
        }
        Application.Quit();
    }

    /// <summary>Carries out one typed command; false when it is unknown or malformed.</summary>
    public static bool Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var scene = GameScene.Current;
        // An empty or blank line leaves no words, so command is empty, no case matches and Run
        // returns false.
        string command = words.Length > 0 ? words[0] : "";
        // True only for exactly two words whose second parses as a float in invariant culture, for
        // example drag -200 or frames 60.
        bool number = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        switch (command)
        {
            case "frames" when number:
                Engine.Frames(int.Parse(words[1]));
                return true;
            case "start" when words.Length == 1:
                scene.UIManager.StartGamePressed();
                return true;
            case "jump" when words.Length == 1:
                scene.UIManager.JumpButtonPressed();
                return true;
            case "restart" when words.Length == 1:
                scene.UIManager.RestartPressed();
                return true;
            case "mute" when words.Length == 1:
                scene.UIManager.MuteButtonPressed();
                return true;
            case "unmute" when words.Length == 1:
                scene.UIManager.UnmuteButtonPressed();
                return true;
            // Needs exactly three words, the key and its new state; key w down holds W until key w
            // up.
            case "key" when words.Length == 3 && (words[1] == "space" || words[1] == "w") && (words[2] == "down" || words[2] == "up"):
                Input.SetKey(words[1] == "space" ? KeyCode.Space : KeyCode.W, words[2] == "down");
                return true;
            case "ball" when number:
                var cards = scene.BallShop.ballsContainer.GetComponentsInChildren<UIBall>();
                int card = int.Parse(words[1]);
                // Cards are counted in child order under ballsContainer. An index outside that
                // range rejects the line, so with three cards ball 3 prints the usage text.
                if (card < 0 || card >= cards.Length)
                {
                    return false;
                }
                cards[card].OnClick();
                return true;
            case "drag" when number:
                // A drag is replayed as begin, a shift of the panel's anchored x by DX, then end,
                // so the snap sees one finished drag.
                scene.Snap.OnBeginDrag(new PointerEventData());
                scene.Snap.panel.anchoredPosition += new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), 0);
                scene.Snap.OnEndDrag(new PointerEventData());
                return true;
            case "unlock" when words.Length == 1:
                scene.BallManager.UnlockRandomBall();
                return true;
            case "rewarded" when words.Length == 1:
                var ads = DunkJumpAds.Instance.GetComponent<AdManager>();
                // Requests a video only when none is loaded, then shows it at once without waiting
                // for a frame.
                if (!ads.IsRewardVideoLoaded())
                {
                    ads.RequestRewardBasedVideo();
                }
                ads.ShowRewardedVideo();
                return true;
            case "state" when words.Length == 1:
                Console.WriteLine(State(scene));
                return true;
        }
        return false;
    }

    /// <summary>One line of what the screen shows.</summary>
    public static string State(GameScene scene)
    {
        // Only the three screens that have fields are listed. Several can be active at once and
        // are joined with commas.
        var screens = new[] { scene.StartScreen, scene.GameplayScreen, scene.GameOverScreen }.Where(s => s.activeInHierarchy).Select(s => s.name);
        var player = scene.Player;
        // Only one of the two scripts exists, depending on the variant BuildPlayer chose; ?? picks
        // whichever is present.
        var alive = Field(player.GetComponent<PlayerDeathCheck>() ?? (object)player.GetComponent<PlayerController>(), "isAlive");
        var layouts = scene.Course.GetComponentsInChildren<Obstacle>();
        // Spans every obstacle under the course, from the smallest MinXPosition to the largest
        // MaxXPosition, or shows - when there are none.
        string range = layouts.Length == 0 ? "-" : $"{layouts.Min(o => o.MinXPosition):0.00}..{layouts.Max(o => o.MaxXPosition):0.00}";
        return $"state: screens={string.Join(",", screens)} score={scene.GameplayScore.text} gameover={scene.GameOverScore.text}"
            + $" highscore={scene.HighScore.text} gems={scene.GemCount.text} combo=\"{scene.ComboText.text}\""
            + $" jump={OnOff(scene.JumpButton)} mute={OnOff(scene.MuteButton)} unmute={OnOff(scene.UnmuteButton)}"
            + $" player={player.transform.position} velocity={player.GetComponent<Rigidbody2D>().velocity} alive={alive}"
            + $" world={scene.GameController.currentWorld} visual={scene.GameController.currentVisualWorld} timescale={Time.timeScale:0.00}"
            + $" layouts={layouts.Length} x={range} ball={Field(scene.BallShop, "currentBall")} sprite={player.GetComponent<SpriteRenderer>().sprite?.name}";
    }

    private static string OnOff(GameObject button) => button.activeInHierarchy ? "on" : "off";

    /// <summary>A field's value, private ones too, as an inspector shows it.</summary>
    public static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
}
