using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references to one collectible slot's count text, icon and info panel, which hud fills in.
/// </summary>
public class hud_collectible : MonoBehaviour
{
    public Text value;
    public Transform image;
    public Transform info;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
