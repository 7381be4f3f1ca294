/*
 * Serializable settings pairing a hoop count with a colored combo text.
 */
using UnityEngine;

[System.Serializable]
public class Combo
{
    public int hoopCount;
    public Color textColor;
    public string text = "Cool!";
}
