/*
 * Parses an obstacle text file into a grid of BlockData and derives the values used to join
 * obstacles and place gems. The first line gives world, height, width and name. Each of the next
 * Height lines gives one row, top first, as comma-separated cell codes.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class ObstacleData {
    private int world;
    private int height;
    private int width;
    private string name;

    private int startOffset;
    private int endOffset;

    private bool isWorldStartObstacle;
    private BlockData[,] blocks;

    public ObstacleData(string obstacleText)
    {
        // Only CRLF separates lines, so a file with bare LF line endings is read as a single line.
        string[] lines = Regex.Split(obstacleText, "\r\n");

        // First line contains size of the grid
        string[] properties = lines[0].Split(',');
        World = Int32.Parse(properties[0]);
        Height = Int32.Parse(properties[1]);
        Width = Int32.Parse(properties[2]);
        Name = properties[3];
        IsWorldStartObstacle = Name.Contains("Start");

        Blocks = new BlockData[Height, Width];
        
        // Parse all blocks
        for (int y = 1; y <= Height; y++)
        {
            string[] line = lines[y].Split(',');
            for (int x = 0; x < Width; x++) {
                // An empty cell means no block. Each row needs at least Width cells.
                Blocks[y-1, x] = line[x] == string.Empty ? null : new BlockData(line[x]);
            }
        }

        // Find the starting row
        for (int y = 0; y < Height; y++)
        {
            // StartOffset is the row index, counted from the top, of the first filled cell in the
            // left column; an empty column leaves it at 0. EndOffset below is found the same way
            // for the right column.
            if (Blocks[y, 0] != null)
            {
                StartOffset = y;
                break;
            }
        }

        // Find the ending row
        for (int y = 0; y < Height; y++)
        {
            if (Blocks[y, Width - 1] != null)
            {
                EndOffset = y;
                break;
            }
        }

        // Find the first block in every column and, if it is grass, set its CanHaveGem field to true
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                // Only the topmost block of a column is considered. A spike there ends the search,
                // so a column topped by a spike gets no gem.
                if (Blocks[y, x] == null) {
                    continue;
                }
                if (Blocks[y, x].BlockType != Enums.BlockType.Grass) {
                    break;
                }
                Blocks[y, x].CanHaveGem = true;
                break;
            }
        }
    }

    public int World
    {
        get { return world; }
        set { world = value; }
    }

    public int Height
    {
        get { return height; }
        set { height = value; }
    }

    public int Width
    {
        get { return width; }
        set { width = value; }
    }

    public String Name
    {
        get { return name; }
        set { name = value; }
    }

    public int StartOffset
    {
        get { return startOffset; }
        set { startOffset = value; }
    }

    public int EndOffset
    {
        get { return endOffset; }
        set { endOffset = value; }
    }

    public BlockData[,] Blocks
    {
        get { return blocks; }
        set { blocks = value; }
    }

    public bool IsWorldStartObstacle
    {
        get { return isWorldStartObstacle; }
        set { isWorldStartObstacle = value; }
    }
}
