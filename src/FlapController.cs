/*
 * Lets the user drag a flap on a cord and counts each release as a pull. While the primary button
 * is held and no dialog is on top, touching this collider starts a drag and the flap follows the
 * touch. On release the pull count stored in PlayerPrefs goes up and OnPulled is broadcast.
 * Otherwise the flap eases back to its parent, faces the parent while away and then turns back to
 * its home rotation. Each frame the cord endpoints are set, and the sound is unmuted only while
 * the flap is dragged further out.
 */
using Tiny;
using UnityEngine;
public class FlapController : MonoBehaviour {
    public float moveSpeed;
    public float rotateSpeed;
    public Line2D cord;
    public float cordWidth;
    Collider2D componentCollider;
    AudioSource audioSource;
    Quaternion homeRotation;
    bool dragging;
    float lastDistance;
	/// <summary>
	/// Each get and set goes straight to PlayerPrefs, so other classes see the same persisted
	/// value.
	/// </summary>
	public static int pullCount {
		get {return PlayerPrefs.GetInt(Key.PULL_COUNT, 0);}
		set {PlayerPrefs.SetInt(Key.PULL_COUNT, value);}
	}
	/// <summary>
	/// Holds the last bucket label sent, so a repeat disable in the same bucket logs nothing.
	/// </summary>
	string lastLogPullCount;

	void Awake() {
		audioSource = GetComponent<AudioSource>();
		componentCollider = GetComponent<Collider2D>();
	}

	void Start() {
		homeRotation = transform.rotation;
		AudioListener.pause = false;
		Debug.Log("pull count = " + pullCount);
	}

	void OnDisable() {
		LogPullCount();
	}

    Vector3 touchWorldPoint {
        get {return Toolkit.WorldPoint(TouchInput.PrimaryTouchPosition(), Camera.main);}
    }

    Collider2D touchCollider {
        get {return Physics2D.OverlapPoint(touchWorldPoint);}
    }

    void Update() {
		if (Input.GetMouseButton(0) && UIDialog.TopDialog == null) {
			if (touchCollider == componentCollider) {
				dragging = true;
				if (InstructionsController.IsInstantiated) InstructionsController.Instance.Remove();
				AnswerController.Instance.BlendOut();
				AudioListener.pause = false;
			}
		} else {
			// Only the first frame after a drag counts a pull, because dragging is cleared right
			// after.
			if (dragging) {
				pullCount++;
                Toolkit.BroadcastAll("OnPulled");
			}
            dragging = false;
		}
		if (dragging) transform.position = touchWorldPoint;
        Vector3 point = transform.parent.transform.position;
        float distance = Vector3.Distance(point, transform.position);
        if (!dragging) {
            // The step grows with distance, so the flap eases in; with moveSpeed 2 and distance 1
            // it moves 2 units per second.
            transform.position = Vector3.MoveTowards(transform.position, point, moveSpeed * distance *
                Time.deltaTime);
            distance = Vector3.Distance(point, transform.position);
        }
		if (distance > 0.1) {
			Vector3 diff = point - transform.position;
			float atan2 = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
			// Rotates the flap 90 degrees off the direction toward the parent so it lines up with
			// the cord.
			atan2 += 90;
			transform.eulerAngles = new Vector3(0, 0, atan2);
		} else {
			float diff = homeRotation.eulerAngles.z - transform.eulerAngles.z;
			// Wraps the difference into -180..180 so it turns the short way: home 10 and current
			// 350 give -340, then +20.
			if (diff > 180) diff = diff - 360;
			if (diff < -180) diff = diff + 360;
			if (Mathf.Abs(diff) > 0.1) transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z +
                diff * rotateSpeed * Time.deltaTime);
			else transform.eulerAngles = homeRotation.eulerAngles;
		}
        cord.p1 = transform.position;
        cord.p2 = point;
        // Sound plays only while dragging and the distance grew since the last frame.
        audioSource.mute = !dragging || distance <= lastDistance;
        lastDistance = distance;
	}

	void LogPullCount() {
		string name = "?";
		// Lower bounds are inclusive, so 50 pulls log "50 - 100".
		if (pullCount < 10) name = "0 - 10"; else
			if (pullCount < 50) name = "10 - 50"; else
			if (pullCount < 100) name = "50 - 100"; else
			if (pullCount < 500) name = "100 - 500"; else
			if (pullCount < 1000) name = "500 - 1000"; else
			if (pullCount < 5000) name = "1000 - 5000"; else
			name = "> 5000";
		if (name != lastLogPullCount) Analytics.LogEvent(Analytics.CATEGORY_APP, Analytics.ACTION_APP_PULL_COUNT, name);
		lastLogPullCount = name;
	}
}
