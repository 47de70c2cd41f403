using UnityEngine;

/// <summary>
/// A clickable rect: a click sends button_click(function_id, data) to the receiver, or queues the button on the shop
/// card it belongs to, which handles the top-priority click of the frame.
/// </summary>
public class canvas_button : MonoBehaviour {
	public Canvas canvas;
	public Camera camera;
	public Transform receiver;
	public int function_id;
	public int data;
	public int priority;

	// Update is called once per frame
	void Update () {
		if(!Input.GetMouseButtonDown(0))
			return;
		if(!RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, camera))
			return;

		shop_item card = GetComponentInParent<shop_item>();
		if(card != null)
			card.add_button_clicked(this);
		else if(receiver != null)
			receiver.SendMessage("button_click", new int[] { function_id, data });
	}
}
