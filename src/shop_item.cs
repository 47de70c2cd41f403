/*
 * Drives one entry of a shop list. init reads the descriptor to fill texts, icons and prices,
 * picks which short buttons show, and then folds the entry. A click on the entry broadcasts
 * fold_all to its siblings and toggles fold or unfold. Update animates extend_time between 0 and 1
 * and resizes the rect, showing the full-size buttons once the entry is open and the short ones
 * once it is closed. Child buttons report presses through add_button_clicked, and LateUpdate
 * passes the press with the lowest priority number to button_click, which forwards the action to
 * receiver by message.
 */
using UnityEngine;
using UnityEngine.UI;

public class shop_item : MonoBehaviour {
	public int _id;
	public Sprite[] icons;
	public Sprite[] backs;
	public shop_item_descriptor descriptor;

	int action_id;

	Text title_big;
	Text title;
	Text short_desc;
	Text long_desc;

	Transform completion_panel;

	/// <summary>
	/// Scratch list of indexes into pressed_buttons, filled by LateUpdate in priority order; -1
	/// marks an empty slot, and all five slots are reset to -1 after each frame.
	/// </summary>
	int[] btns;
	Transform discount;
	Transform buy;
	Transform buy_short;

	Transform get;
	Transform get_short;

	Transform skip;
	Transform skip_short;

	Transform set_short;

	Transform icn;
	Transform halo_icn;
	Transform halo_title;

	Transform price;
	Transform coins_price;
	Transform coll_price;
	Transform daily_price;

	Vector2 pos;
	/// <summary>
	/// Open fraction from 0 (folded) to 1 (fully open), moved by Update at 4 per second; the rect
	/// height is item_size times one plus this value.
	/// </summary>
	float extend_time = 0f;
	/// <summary>
	/// Starts true so that the fold call at the end of init actually runs and hides the full-size
	/// controls.
	/// </summary>
	bool unfolded = true;

	public int override_icon = -1;

	float item_size = 100f;

	bool _button_over = false;

	game_data _gamedata;
	game _game;

	public Transform receiver;

	/// <summary>
	/// Buttons pressed during the current frame, up to four, collected by add_button_clicked and
	/// consumed and cleared by LateUpdate.
	/// </summary>
	canvas_button[] pressed_buttons;
	int num_pressed_buttons;

	RectTransform _rtt;

	public void add_button_clicked(canvas_button _btn) {
		pressed_buttons[num_pressed_buttons++] = _btn;
	}
	public void set_size(float s) {
		item_size = s;
	}
	public float get_size() {
		return item_size;
	}
	public bool get_unfolded() {
		return this.unfolded;
	}
	/// <summary>
	/// Consumable items keep their buy controls; every other item switches to the owned look, with
	/// the halo shown and the price and buy buttons hidden.
	/// </summary>
	public void bought() {
		if(descriptor != null && descriptor.consumable)
			return;

		halo_icn.gameObject.SetActive(true);
		price.gameObject.SetActive(false);
		buy.gameObject.SetActive(false);
		buy_short.gameObject.SetActive(false);
		set_short.gameObject.SetActive(false);
	}
	public void get_off() {
		this.get.gameObject.SetActive(false);
		this.get_short.gameObject.SetActive(false);
		coins_price.gameObject.SetActive(false);
		coll_price.gameObject.SetActive(false);
		daily_price.gameObject.SetActive(false);
	}
	/// <summary>
	/// Besides hiding the skip buttons and prices, this marks the task as finished by setting the
	/// percentage to 1 and done to the target, then redraws the progress bar.
	/// </summary>
	public void skip_off() {
		this.skip.gameObject.SetActive(false);
		this.skip_short.gameObject.SetActive(false);
		coins_price.gameObject.SetActive(false);
		coll_price.gameObject.SetActive(false);
		daily_price.gameObject.SetActive(false);
		descriptor.completion_percentage = 1f;
		descriptor.completion_done = descriptor.completion_tobedone;
		update_completion();
	}

	public float get_extend_time() {
		return extend_time;
	}

	/// <summary>
	/// The extra height a discounted entry reserves for its discount banner, 50 or 0; get_extension
	/// adds the same amount.
	/// </summary>
	public float get_offset() {
		return descriptor.discounted ? 50 : 0;
	}

	/// <summary>
	/// Example: item_size 100, discounted and half open (extend_time 0.5) gives 100 + 50 + 50 =
	/// 200. The rect height set in Update leaves out the 50.
	/// </summary>
	public float get_extension() {
		return item_size + (descriptor.discounted ? 50 : 0 )+ extend_time * item_size;
	}

	/// <summary>
	/// Only for completion entries: hides the short description and shows a progress bar, plus a
	/// label that reads done / tobedone.
	/// </summary>
	public void update_completion(){
		if(descriptor.completion) {
			short_desc.gameObject.SetActive(false);
			completion_panel.gameObject.SetActive(true);
			float percent = descriptor.completion_percentage;
			RectTransform t = completion_panel.transform.Find("timer").gameObject.GetComponent<RectTransform>();
			t.localScale = new Vector3(percent, 1f, 1f);
			// The timer is scaled in x by the percentage and placed at (width/2) * percent.
			// Example: width 200 and percent 0.25 give scale 0.25 and x = 100 - 75 = 25.
			t.anchoredPosition3D = new Vector3(t.sizeDelta.x/2f-(t.sizeDelta.x/2f ) * ( 1f - percent ),0f,0f);
			completion_panel.transform.Find("txt").gameObject.GetComponent<Text>().text = descriptor.completion_done.ToString() + " / " + descriptor.completion_tobedone.ToString();
		}
	}

	public void mini_folded(){
	}
	public void mini_unfolded(){
	}
	/// <summary>
	/// Must run before fold, unfold or Update, which use the child references it finds here by
	/// name; Start calls it.
	/// </summary>
	public void init() {
		btns = new int[5];
		for(int i=0; i<5; i++)
			btns[i] = -1;

		_gamedata = game_data.Instance();
		this._rtt = this.GetComponent<RectTransform>();

		GameObject g = GameObject.Find("game");
		if(g) {
			this._game = g.GetComponent<game>();
		}

		this.pressed_buttons = new canvas_button[4];
		this.num_pressed_buttons = 0;

		discount = this.transform.Find("discount");
		discount.gameObject.SetActive(false);
		// The banner shows the descriptor's discount text and a timer text of zeros.
		if(descriptor.discounted) {
			this.discount.transform.Find("txt").gameObject.GetComponent<Text>().text = descriptor.discount_amount;
			this.discount.transform.Find("timer").transform.Find("txt").gameObject.GetComponent<Text>().text = "00:00:00";
			if(!discount.gameObject.activeSelf) {
				this.discount.gameObject.SetActive(true);
			}
		}

		title = this.transform.Find("title").gameObject.GetComponent<Text>();
		title_big = this.transform.Find("title_big").gameObject.GetComponent<Text>();
		short_desc = this.transform.Find("short_description").gameObject.GetComponent<Text>();
		long_desc = this.transform.Find("long_description").gameObject.GetComponent<Text>();

		buy = this.transform.Find("buy");
		buy_short = this.transform.Find("buy_short");
		get = this.transform.Find("get");
		get_short = this.transform.Find("get_short");
		set_short = this.transform.Find("set_short");
		skip = this.transform.Find("skip");
		skip_short = this.transform.Find("skip_short");

		icn = this.transform.Find("icon");
		halo_icn = this.transform.Find("halo_icn");
		halo_title = this.transform.Find("halo_title");
		price = this.transform.Find("price");
		coins_price = this.transform.Find("coins_price");
		coll_price = this.transform.Find("coll_price");
		daily_price = this.transform.Find("daily_price");
		completion_panel = this.transform.Find("completion");

		completion_panel.gameObject.SetActive(false);
		buy.gameObject.SetActive(false);
		buy_short.gameObject.SetActive(false);
		set_short.gameObject.SetActive(false);
		get.gameObject.SetActive(false);
		get_short.gameObject.SetActive(false);
		skip.gameObject.SetActive(false);
		skip_short.gameObject.SetActive(false);

		halo_icn.gameObject.SetActive(false);
		halo_title.gameObject.SetActive(false);
		coll_price.gameObject.SetActive(false);
		daily_price.gameObject.SetActive(false);

		this.transform.Find("armour_info").gameObject.SetActive(false);
		this.transform.Find("weapon_info").gameObject.SetActive(false);
		this.transform.Find("shield_info").gameObject.SetActive(false);
		this.transform.Find("owl_info").gameObject.SetActive(false);
		this.transform.Find("char_info").gameObject.SetActive(false);



		// Each child button uses the same camera as the entry's own canvas_button.
		get.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		get_short.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		buy.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		buy_short.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		skip.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		skip_short.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;

		// Ownership comes from player data by sku_id, but an entry with an SKU string and no
		// positive sku_id uses the descriptor's own bought flag instead.
		bool sku_bought = _gamedata.plr_data.check_bought(descriptor.sku_id);
		if(descriptor != null) {
			if(descriptor.sku != null && descriptor.sku.Length > 0 && descriptor.sku_id <= 0) {
				sku_bought = descriptor.bought;
			}
			// Short buttons are chosen only for coin-priced or owned entries, by the first kind
			// that applies. Skippable shows skip_short while unfinished; buy_short shows set_short
			// when owned and buy_short otherwise; prize shows get_short when finished and not yet
			// deployed.
			if(descriptor.coins_price > 0f || sku_bought) {
				if(descriptor.skippable) {
					if(descriptor.completion_percentage < 1f) {
						skip_short.gameObject.SetActive(true);
					}
				} else
				if(descriptor.buy_short) {
					if(sku_bought) {
						set_short.gameObject.SetActive(true);
						buy_short.gameObject.SetActive(false);
					} else {
						set_short.gameObject.SetActive(false);
						buy_short.gameObject.SetActive(true);
					}
				}
				else if(descriptor.prize) {
					if(!descriptor.deployed && descriptor.completion_percentage >= 1f) {
						get_short.gameObject.SetActive(true);
					}
				}
			}

			title.text = descriptor.title;
			title_big.text = descriptor.title;
			short_desc.text = descriptor.short_description;
			long_desc.text = descriptor.long_description;

			// This is a second route to buy_short. It applies to an entry with no long description
			// or with an SKU, when that entry is not a prize, not owned, and has no collectible or
			// daily price.
			if(!descriptor.title_only) {
				if(long_desc.text == null || long_desc.text.Length == 0 ||
				   (descriptor.sku != null && descriptor.sku.Length > 0)) {
					if(!descriptor.prize && !sku_bought && descriptor.collectible_price <= 0f && descriptor.daily_price <= 0f)
						buy_short.gameObject.SetActive(true);
				}
			}

			update_completion();

			price.gameObject.GetComponent<Text>().text = descriptor.price.ToString();


			if(!descriptor.deployed)
				coins_price.gameObject.GetComponent<Text>().text = descriptor.coins_price.ToString();
		}
		pos = this._rtt.anchoredPosition;

		// Title-only entries show just the big title; every other entry hides it and uses the
		// normal title.
		if(descriptor.title_only) {
			buy.gameObject.SetActive(false);
			short_desc.gameObject.SetActive(false);
			long_desc.gameObject.SetActive(false);
			title.gameObject.SetActive(false);
			icn.gameObject.SetActive(false);
			price.gameObject.SetActive(false);
			coins_price.gameObject.SetActive(false);
			coll_price.gameObject.SetActive(false);
			daily_price.gameObject.SetActive(false);
		} else {
			title_big.gameObject.SetActive(false);
		}

		// Background 0 means no background image; other values are 1-based, so background 2 uses
		// backs[1].
		if(descriptor.background == 0) {
			this.gameObject.GetComponent<Image>().enabled = false;
		} else {
			this.gameObject.GetComponent<Image>().sprite = this.backs[descriptor.background - 1];
		}

		// override_icon, when not -1, replaces the descriptor's icon index.
		if(override_icon != -1)
			icn.gameObject.GetComponent<Image>().sprite = this.icons[override_icon];
		else
			icn.gameObject.GetComponent<Image>().sprite = this.icons[descriptor.icon];

		// Price text shows only for entries not owned. The coin price also needs a not-deployed
		// entry with a positive price, and a skippable entry shows it only while unfinished.
		price.gameObject.SetActive(false);
		coins_price.gameObject.SetActive(false);
		if(!sku_bought && descriptor.price != null) {
			price.gameObject.SetActive(true);
		}

		if(!sku_bought && !descriptor.deployed && descriptor.coins_price > 0f) {
			if(!descriptor.skippable || ( descriptor.skippable && descriptor.completion_percentage < 1f) ) {
				coins_price.gameObject.SetActive(true);
			}
		}

		// The rotating halo marks deployed, finished or owned SKU entries.
		if(descriptor.deployed || descriptor.completion_percentage >= 1f || (sku_bought && descriptor.sku != null &&  descriptor.sku.Length > 0 )) {
			halo_icn.gameObject.SetActive(true);
		}

		fold ();
	}

	void Start () {
		init ();
	}

	/// <summary>
	/// Hides the long description and the full-size buttons at once; the height then shrinks in
	/// Update, and the short buttons return when it reaches zero.
	/// </summary>
	public void fold() {
		if(unfolded) {
			long_desc.gameObject.SetActive(false);
			buy.gameObject.SetActive(false);
			skip.gameObject.SetActive(false);
			get.gameObject.SetActive(false);
			unfolded = false;
		}
	}

	/// <summary>
	/// Does nothing for an entry with no long description. Otherwise it hides the short skip or get
	/// button, which the full-size one replaces once Update finishes opening. A buy_short entry is
	/// never marked unfolded, so it never grows.
	/// </summary>
	public void unfold() {
		if(long_desc.text == null || long_desc.text.Length == 0)
			return;
		if(descriptor.skippable) {
			if(descriptor.completion_percentage < 1f) {
				skip.gameObject.SetActive(false);
				skip_short.gameObject.SetActive(false);
			}
		} else
		if(descriptor.prize) {
			if(descriptor.completion_percentage >= 1f) {
				get.gameObject.SetActive(false);
				get_short.gameObject.SetActive(false);
			}
		} 

		if(!descriptor.buy_short)
			unfolded = true;
	}
	
	/// <summary>
	/// Runs after all Update calls of the frame. Indexes are sorted by priority 0 to 3, and only
	/// btns[0] is dispatched. Example: if pressed_buttons[0] has priority 2 and pressed_buttons[1]
	/// has priority 0, then btns[0] = 1 and btns[1] = 0, so only the priority 0 button acts. A
	/// press with a priority outside 0 to 3 is never dispatched.
	/// </summary>
	void LateUpdate () {
		this._button_over = false;
		if(num_pressed_buttons > 0) {
			int[] fn = new int[4];

			canvas_button _btn = null;
			int j=0;
			for(int i=0; i<4; i++)
				for(int k=0; k<num_pressed_buttons; k++) {
					if(pressed_buttons[k].priority == i) {
						btns[j++] = k;
					}
				}

			for(int i=0; i<1; i++) {
				if(btns[i] == -1)
					continue;

				_btn = pressed_buttons[btns[i]];
				if(_btn != null) {
					// fn[0] is the button's function id and fn[1] its data; button_click reads
					// only fn[0].
					fn[0] = _btn.function_id;
					fn[1] = _btn.data;

					button_click(fn);
				}
			}
		}

		// The press list and btns are cleared every frame, so presses never carry over to the next
		// one.
		num_pressed_buttons = 0;
		for(int i=0; i<5; i++) {
			btns[i] = -1;
		}

		if(descriptor.deployed || descriptor.completion_percentage >= 1f) {
			halo_icn.gameObject.SetActive(true);
		}

		// The halo turns 15 degrees per second of real time, so it keeps turning when game time is
		// scaled.
		halo_icn.transform.localRotation = Quaternion.Euler(0,0,Time.realtimeSinceStartup * 15);
	}

	/// <summary>
	/// Deployed entries are drawn at half alpha every frame, and the bought_update flag is consumed
	/// once to apply bought.
	/// </summary>
	void Update () {
		if(this.descriptor != null && this.descriptor.deployed) {
			this.gameObject.GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
		}

		if(descriptor.bought_update) {
			descriptor.bought_update = false;
			bought();
		}

		if(this.unfolded) {
			// At 4 per second a full open takes a quarter second. On reaching 1, the long
			// description appears along with the one full-size button for the entry's kind: skip
			// while unfinished, get for an undeployed finished prize, or otherwise buy for a coin
			// price.
			if(this.extend_time < 1f) {
				this.extend_time += Time.deltaTime * 4f;
				if(this.extend_time >= 1f) {
					this.extend_time = 1f;
					if(long_desc.text != null && long_desc.text.Length > 0) {
						long_desc.gameObject.SetActive(true);
					}
					if(descriptor.skippable) {
						if(descriptor.completion_percentage < 1f) {
							skip.gameObject.SetActive(true);
						}
					} else
					if(descriptor.prize) {
						if(!descriptor.deployed && descriptor.completion_percentage >= 1f) {
							get.gameObject.SetActive(true);
						}
					} else {
						if(descriptor.coins_price > 0f)
							buy.gameObject.SetActive(true);
					}
				}
			}
		} else {	
			// On closing fully, the short get or skip button comes back under the same prize and
			// skip conditions.
			if(this.extend_time > 0f) {
				this.extend_time -= Time.deltaTime * 4f;
				if(this.extend_time <= 0f) {
					this.extend_time = 0;
					if(!descriptor.deployed && descriptor.prize && descriptor.completion_percentage >= 1f) {
						get_short.gameObject.SetActive(true);
					}
					if(descriptor.skippable && descriptor.completion_percentage < 1f) {
						skip_short.gameObject.SetActive(true);
					}
				}
			}	
		}

		if(discount.gameObject.activeSelf && !descriptor.discounted) {
			// The discount banner enabled in init is hidden once the entry is no longer discounted.
			discount.gameObject.SetActive(false);
		}

		// Height is item_size times (1 + extend_time): with item_size 100 that is 100 folded and
		// 200 fully open.
		Vector2 s = this._rtt.sizeDelta;

		s.y = this.item_size + this.extend_time * this.item_size;
		_rtt.sizeDelta = s;
	}

	public void button_over() {
	}

	/// <summary>
	/// title_only entries ignore every click. Codes 10000 and 100 to 103 forward to receiver, and
	/// 100 also hides the get buttons and the coin price at once.
	/// </summary>
	public void button_click(int[] fn) {
		if(this.descriptor != null) {
			if(!descriptor.title_only) {
				switch(fn[0]) {
				case 10000:
					receiver.gameObject.BroadcastMessage("legenda_show_hide");
					break;
				case 100:
					receiver.gameObject.BroadcastMessage("button_get",transform);
					get_short.gameObject.SetActive(false);
					get.gameObject.SetActive(false);
					coins_price.gameObject.SetActive(false);
					break;
				case 101:
					receiver.gameObject.BroadcastMessage("button_buy",transform);
					break;
				case 102:
					receiver.gameObject.BroadcastMessage("button_set",this._id);
					break;
				case 103:
					receiver.gameObject.BroadcastMessage("button_skip",transform);
					break;

				case 0: // player clicked on the product
					// Siblings receive fold_all with this id before this entry toggles; buy_short
					// entries never toggle.
					if(!descriptor.buy_short) {
						this.transform.parent.BroadcastMessage("fold_all",this._id);
						if (unfolded) {
							fold ();
						} else {
							unfold ();
						}
					}
					break;
				}
			}
		}
	}
}
