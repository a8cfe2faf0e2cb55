// Replacement for 2D Toolkit's sprite: it keeps its colour. Nothing is drawn.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public Color color = Color.white;
}
