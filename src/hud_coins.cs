using UnityEngine;
using UnityEngine.UI;

public class hud_coins : MonoBehaviour
{
    float frame;
    Text text;
    game_data _gamedata;
    // Start is called before the first frame update
    void Start()
    {
        text = transform.Find("text").gameObject.GetComponent<Text>();
        _gamedata = game_data.Instance();
    }

    // Update is called once per frame
    void Update()
    {
        RawImage img = GetComponent<RawImage>();
        
        // The animation runs at 25 frames per second of life_time_delta over a 4×4 sprite sheet.
        frame += _gamedata.life_time_delta * 25;
        // Frame 5 gives x = 1 and y = 1, so the uv origin is (0.25, -0.25). The rect offset is
        // 0.25 minus row.
        float x = Mathf.FloorToInt(frame)%4;
        float y = Mathf.FloorToInt(frame/4)%4;
        float col = x * 0.25f;
        float row = 0.25f * y + 0.25f;
        img.uvRect = new Rect(col,0.25f - row,0.25f,0.25f);
        text.text = _gamedata.plr_data.collectibles_count[(int)collectible_type.ITEM_COIN].ToString();
    }
}
