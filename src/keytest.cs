using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A debug row for one key: its btn toggles the key, its btn_add adds one to the item that uses the key.
/// </summary>
public class keytest : MonoBehaviour
{
    public _keys operates_on_key;
    public Text text;
    item associated;
    game_data _gamedata;

    // Start is called before the first frame update
    void Start()
    {
        _gamedata = game_data.Instance();
    }

    public void associate_item(item itm)
    {
        associated = itm;
    }

    public void button_click(int[] fn)
    {
        switch (fn[0])
        {
            case 1:
                _gamedata._explorer.set_key(operates_on_key, !_gamedata._explorer.get_key(operates_on_key), false);
                break;
            case 2:
                if (associated != null)
                {
                    _gamedata.plr_data.collectibles_count[(int)associated.type]++;
                }
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        text.text = operates_on_key.ToString() + (_gamedata._explorer.get_key(operates_on_key) ? " on" : " off");
    }
}
