using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A debug row for one collectible: btn_add adds one, btn_sub takes one away.
/// </summary>
public class coltest : MonoBehaviour
{
    public ItemType type;
    public Text text;
    game_data _gamedata;

    // Start is called before the first frame update
    void Start()
    {
        _gamedata = game_data.Instance();
    }

    public void button_click(int[] fn)
    {
        switch (fn[0])
        {
            case 1:
                _gamedata.plr_data.collectibles_count[(int)type]++;
                break;
            case 2:
                _gamedata._game.consume_item((int)type, 1);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        text.text = type.ToString() + " " + _gamedata.plr_data.collectibles_count[(int)type];
    }
}
