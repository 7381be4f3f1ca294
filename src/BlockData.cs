/*
 * Parses one cell of an obstacle grid, a colon-separated code such as "GH:R:F:2:0.5", into a block
 * type, hoop and gem flags and optional animation settings. The first field holds the block-type
 * letter followed by flag letters. The four or five fields after it are passed to
 * BlockAnimationData. CanHaveGem is set later by ObstacleData and is combined with the flags read
 * here.
 */
using System.Globalization;
using UnityEngine;

public class BlockData
{
    private Enums.BlockType blockType;
    private bool hasHoop;
    private bool canHaveGem;
    private bool forceDisableGem;
    private BlockAnimationData animationData;

    public BlockData(string obstacleCode)
    {
        string[] splitObstacle = obstacleCode.Split(':');
        // An empty first field leaves the block at the default type, with no hoop and no
        // animation.
        if (splitObstacle[0].Length < 1)
        {
            Debug.LogError("Empty obstacle code!");
            return;
        }

        // Flags are searched anywhere in the first field, so "GH" and "GDH" both get a hoop. None
        // of the type letters G, S or C match the flag letters H, D, F or Z1.
        HasHoop = splitObstacle[0].Contains("H");
        forceDisableGem = splitObstacle[0].Contains("D");
        char blockCode = splitObstacle[0][0];
        
        switch (blockCode)
        {
            case 'G':
                BlockType = Enums.BlockType.Grass;
                break;
            case 'S':
                BlockType = Enums.BlockType.Spike;
                break;
            case 'C':
                BlockType = Enums.BlockType.Gem;
                break;
            default:
                BlockType = Enums.BlockType.Grass;
                Debug.LogError("Unsupported block type: " + blockCode);
                break;
        }

        // Fewer than five fields means no animation. The sixth field, the delay, is optional and
        // defaults to 0.
        if (splitObstacle.Length < 5)
        {
            AnimationData = null;
            return;
        }

        int sound = 0;
        if (splitObstacle[0].Contains("Z1"))
        {
            sound = 1;
        }
        AnimationData = new BlockAnimationData(splitObstacle[1], splitObstacle[2],
                                                    int.Parse(splitObstacle[3]),
                                                    float.Parse(splitObstacle[4], CultureInfo.InvariantCulture),
                                            splitObstacle.Length >= 6 ? float.Parse(splitObstacle[5], CultureInfo.InvariantCulture) : 0.0f,
                                                    splitObstacle[0].Contains("F"),
                                                    sound);
    }

    public Enums.BlockType BlockType
    {
        get { return blockType; }
        private set { blockType = value; }
    }

    public bool HasHoop
    {
        get { return hasHoop; }
        private set { hasHoop = value; }
    }

    public BlockAnimationData AnimationData
    {
        get { return animationData; }
        private set { animationData = value; }
    }

    public bool CanHaveGem {
        get { return !forceDisableGem && !hasHoop && canHaveGem; }
        set { canHaveGem = value; }
    }
}
