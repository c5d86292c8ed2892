// Stands in for 2D Toolkit's tk2dTextMesh: a text label; nothing is rendered.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}
