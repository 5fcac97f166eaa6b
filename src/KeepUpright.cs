using UnityEngine;

public class KeepUpright : MonoBehaviour {

	public Transform ball;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		// Cancels the rotation inherited from the rolling ball every frame.
		transform.rotation = Quaternion.identity;

		//Only for UI textes in the scene
		if (GetComponent<RectTransform> ()) {
			// UI text is placed so that its rect is centred horizontally on the ball.
			transform.position = ball.position - new Vector3(GetComponent<RectTransform> ().sizeDelta.x / 2, 0, 0);
		}
	}
}
