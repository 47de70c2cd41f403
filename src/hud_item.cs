using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references to one inventory slot's icon, check mark, count panel and count text, which hud fills in.
/// </summary>
public class hud_item : MonoBehaviour
{
    public Transform image;
    public Transform check;
    public Transform info;
    public Text value;
}
