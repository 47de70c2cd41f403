using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A debug row that jumps to an island: its button reaches the explorer with the island as data.
/// </summary>
public class jumptest : MonoBehaviour
{
    public _island_type jump;
    public Text text;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<canvas_button>().receiver = game_data.Instance()._explorer.transform;
        text.text = jump.ToString();
    }
}
