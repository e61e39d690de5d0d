/*
 * Holds one enemy's four directional sprites: bottom, left, right and top.
 */
using UnityEngine;

[System.Serializable]
public class EnemySpriteSet
{
    public Sprite spriteBottom;
    public Sprite spriteLeft;
    public Sprite spriteRight;
    public Sprite spriteTop;
}
