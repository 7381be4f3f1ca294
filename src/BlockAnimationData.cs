/*
 * Holds one block's animation settings and turns the one-letter codes read from an obstacle file
 * into enum values. BlockData builds it from the colon-separated fields of a cell, and Obstacle
 * passes it to each grass or spike block's animation controller. The setters stay public, so
 * values can still be changed after parsing.
 */
using UnityEngine;

public class BlockAnimationData
{
    private Enums.BlockAnimationType animationType;
    private Enums.BlockAnimationStartTrigger animationTrigger;
    private int moveDistance;
    private float animationTime;
    private float animationDelay;
    private bool fadeIn;
    /// <summary>
    /// Passed on to the animation code. BlockData sets it to 1 when the cell's flags contain "Z1"
    /// and to 0 otherwise.
    /// </summary>
    private int sound;

    /// <summary>
    /// Numeric values are stored as given; only the two letter codes are translated. An unknown
    /// code is logged and leaves that property at its enum default.
    /// </summary>
    public BlockAnimationData(string animationType, string animationTrigger, int moveDistance, float animationTime,
        float animationDelay, bool fadeIn, int sound)
    {
        MoveDistance = moveDistance;
        AnimationTime = animationTime;
        AnimationDelay = animationDelay;
        FadeIn = fadeIn;
        Sound = sound;
        
        switch (animationType)
        {
            case "R":
                AnimationType = Enums.BlockAnimationType.LeftToRight;
                break;
            case "L":
                AnimationType = Enums.BlockAnimationType.RightToLeft;
                break;
            case "U":
                AnimationType = Enums.BlockAnimationType.BottomUp;
                break;
            case "D":
                AnimationType = Enums.BlockAnimationType.TopDown;
                break;
            case "F":
                AnimationType = Enums.BlockAnimationType.Fall;
                break;
            default:
                Debug.LogError("Unsupported animationType: " + animationType);
                break;
        }
        
        // "C" maps to Player, not PlayerTrigger. It is written straight to the field, which has
        // the same effect as going through the setter.
        switch (animationTrigger)
        {
            case "F":
                AnimationTrigger = Enums.BlockAnimationStartTrigger.FrontTrigger;
                break;
            case "M":
                AnimationTrigger = Enums.BlockAnimationStartTrigger.MidTrigger;
                break;
            case "P":
                AnimationTrigger = Enums.BlockAnimationStartTrigger.PlayerTrigger;
                break;
            case "C":
                this.animationTrigger = Enums.BlockAnimationStartTrigger.Player;
                break;
            default:
                Debug.LogError("Unsupported animationTrigger: " + animationTrigger);
                break;
        }
    }

    public Enums.BlockAnimationType AnimationType {
        get { return animationType; }
        set { animationType = value; }
    }

    public Enums.BlockAnimationStartTrigger AnimationTrigger {
        get { return animationTrigger; }
        set { animationTrigger = value; }
    }

    public int MoveDistance {
        get { return moveDistance; }
        set { moveDistance = value; }
    }

    public float AnimationTime {
        get { return animationTime; }
        set { animationTime = value; }
    }

    public float AnimationDelay {
        get { return animationDelay; }
        set { animationDelay = value; }
    }

    public bool FadeIn {
        get { return fadeIn; }
        set { fadeIn = value; }
    }

    public int Sound
    {
        get { return sound; }
        set { sound = value; }
    }
}
