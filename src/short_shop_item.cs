/*
 * Drives a compact shop entry that toggles between a 60-high bar and a 240-high panel holding
 * three buy buttons, a, b and c. init finds the child parts and folds the entry; fold and unfold
 * call it first if Start has not yet run, and report the change to receiver as mini_folded or
 * mini_unfolded. Update animates extend_time, resizes the rect, and shows the buttons only once
 * the panel is fully open, while button_click forwards the three buy codes to receiver.
 */
using UnityEngine;
using UnityEngine.UI;

public class short_shop_item : MonoBehaviour {

	public bool alert;
	public int _id;

	public Sprite[] backs;
	public Sprite[] icons;

	Text title;

	Transform buttons;
	/// <summary>
	/// Three entries each, indexes 0 to 2 for the a, b and c children.
	/// </summary>
	Transform[] buy;
	Transform icn;
	Transform[] coins_price;

	Vector2 pos;
	float extend_time = 0f;
	bool unfolded = false;

	float item_size = 60f;
	float item_large_size = 240f;

	game_data _gamedata;

	public Transform receiver;

	bool initialized = false;

	public float get_size() {
		return item_size;
	}
	public bool get_unfolded() {
		return this.unfolded;
	}
	public float get_extend_time() {
		return extend_time;
	}
	public float get_extension() {
		// Example: item_size 60, fully open, gives 60 + 180 = 240, the size Update gives it.
		return item_size + extend_time * ( item_large_size - item_size );
	}

	public void init() {
		_gamedata = game_data.Instance();

		title = this.transform.Find("title").gameObject.GetComponent<Text>();

		buy = new Transform[3];
		coins_price = new Transform[3];

		buttons = this.transform.Find("buttons");
		buy[0] = buttons.transform.Find("buy_short_a");
		buy[1] = buttons.transform.Find("buy_short_b");
		buy[2] = buttons.transform.Find("buy_short_c");

		icn = this.transform.Find("icon");

		coins_price[0] = buttons.transform.Find("coins_price_a");
		coins_price[1] = buttons.transform.Find("coins_price_b");
		coins_price[2] = buttons.transform.Find("coins_price_c");

		initialized = true;

		fold();
	}

	void Start () {
		RectTransform rtt = this.GetComponent<RectTransform>();
		pos = rtt.anchoredPosition;

		// fold or unfold may have initialised the entry already; its state is kept.
		if(!initialized)
			init();
	}

	public void alert_off() {
		alert = false;
		icn.transform.Find("dot").gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the buttons immediately and marks the entry closed, while the height shrinks in
	/// Update. The alert dot mirrors the alert flag.
	/// </summary>
	public void fold() {
		if(!initialized) {
			init();
		}
		if(buttons != null)
			buttons.gameObject.SetActive(false);
		this.unfolded = false;
		if(this.receiver != null && receiver.gameObject.activeSelf) {
			receiver.SendMessage("mini_folded");
		}

		if(alert) {
			icn.transform.Find("dot").gameObject.SetActive(true);
		} else {
			icn.transform.Find("dot").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Marks the entry open; the buttons stay hidden until Update finishes growing it.
	/// </summary>
	public void unfold() {
		if(!initialized) {
			init();
		}

		this.unfolded = true;

		if(this.receiver != null && receiver.gameObject.activeSelf) {
			receiver.SendMessage("mini_unfolded");
		}
		if(alert) {
			icn.transform.Find("dot").gameObject.SetActive(true);
		} else {
			icn.transform.Find("dot").gameObject.SetActive(false);
		}
	}
	
	void Update () {
		if(this.unfolded) {
			if(this.extend_time < 1f) {
				// Opens at 8 per second, an eighth of a second in all, but closes at 4 per second,
				// a quarter second.
				this.extend_time += Time.deltaTime * 8f;
				if(this.extend_time >= 1f) {
					this.extend_time = 1f;
					buttons.gameObject.SetActive(true);
				}
			}
		} else {	
			if(this.extend_time > 0f) {
				this.extend_time -= Time.deltaTime * 4f;
				if(this.extend_time <= 0f) {
					this.extend_time = 0;
				}
			}
		}

		RectTransform rtt = this.GetComponent<RectTransform>();
		Vector2 s = rtt.sizeDelta;

		s.y = this.item_size + this.extend_time * ( this.item_large_size - item_size );
		// The rect moves down by half its height from the position read in Start; for example,
		// fully open at height 240 it sits at pos.y - 120.
		rtt.anchoredPosition = new Vector2(pos.x, pos.y - s.y / 2f);
		rtt.sizeDelta = s;
	}

	/// <summary>
	/// Codes 200, 201 and 202 all send button_buy_charge with fn[1] as the argument, and code 0
	/// toggles the entry.
	/// </summary>
	public void button_click(int[] fn) {
		switch(fn[0]) {
		case 200:
		case 201:
		case 202:
			receiver.gameObject.BroadcastMessage("button_buy_charge",fn[1]);
			break;
		case 0:
			if (unfolded) {
				fold ();
			} else {
				unfold ();
			}
			break;

		}
	}
}
