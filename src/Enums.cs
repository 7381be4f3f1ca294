/*
 * Holds game-wide tuning values, the tag strings that collision code compares against
 * GameObject.tag, and the enums for game state, block kind, platform and block animation, plus a
 * Shuffle extension for IList<T>.
 */
using UnityEngine;

public static class Enums
{
    /// <summary>
    /// These are mutable statics rather than const, so any code can change them at runtime.
    /// </summary>
    public static int WorldCount = 6;

    public static Vector2 GridSize = new Vector2(1f, 0.89f);
    public static float GridXOffset = 0.286f;
    public static int GridRowCount = 5;
    public static float ObstacleGenerationCameraOffset = 10;

    public static float GemProbability = 0.1f;

    public static int UnlockBallPrice = 200;

    public static class Tags
    {
        /// <summary>
        /// Each string must match a tag defined in the Unity project exactly, or the tag
        /// comparisons never succeed.
        /// </summary>
        public const string Player = "Player";
        public const string Block = "Block";
        public const string PlayerDeath = "PlayerDeath";
        public const string KillZone = "KillZone";
        public const string BlockAnimTrigger = "BlockAnimTrigger";
        public const string Hoop = "Hoop";
    }

    public enum GameState
    {
        Playing,
        GameOver,
        MainMenu
    }

    public enum BlockType
    {
        Grass,
        Spike,
        Gem
    }

    public enum OS {
        Android,
        iOS
    }


    public enum BlockAnimationStartTrigger
    {
        None,
        PlayerTrigger,
        MidTrigger,
        FrontTrigger,
        Player    
    }

    public enum BlockAnimationType
    {
        None,
        BottomUp,
        TopDown,
        LeftToRight,
        RightToLeft,
        Fall
    }

    public enum BlockAnimationSound
    {
        None,
        BlockMove
    }

}

public static class ExtensionMethods
{
    /// <summary>
    /// One shared generator serves all calls, so rapid successive shuffles don't reuse the same
    /// time-based seed.
    /// </summary>
    private static System.Random rng = new System.Random();

    public static void Shuffle<T>(this System.Collections.Generic.IList<T> list)
    {
        if (list == null)
            return;

        int n = list.Count;
        // Fisher–Yates: as n walks down to 1, slot n swaps with a random index from 0 to n. For
        // three items, n=2 picks from 0..2, then n=1 picks from 0..1. Lists of zero or one item
        // are left unchanged.
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
