using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the island's name and a subtitle for a few seconds.
/// </summary>
public class hud_island_name : MonoBehaviour
{
    public Text title;
    public Text subtitle;
    public float show_time = 3f;
    float timer;

    public void show(string t, string s)
    {
        title.text = t;
        subtitle.text = s;
        timer = show_time;
    }

    public void hide()
    {
        timer = 0;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                hide();
            }
        }
    }
}
