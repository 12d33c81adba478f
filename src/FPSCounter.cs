/*
 * Every skip frames, takes the frame rate from that single frame's delta time, sorts it into a
 * bucket and logs an event only when the bucket changes.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
	
	public int skip = 600;
	private int frame;
	
	private float fps = -1;

	void Update () {
		frame++;
		
		if (frame % skip == 0) {
			fps = 1/Time.deltaTime;
			LogFPS();
		}
	}
	
	private string lastLogFps;
	
	private void LogFPS() {
		string fpsLabel = "?";
		
		// A delta of 0.025 s gives 40 fps and the "30 - 45" bucket; any rate from 45 up lands in
		// "45 - 60".
		if (fps < 15) {
			fpsLabel = "0 - 15";
		} else if (fps < 30) {
			fpsLabel = "15 - 30";
		} else if (fps < 45) {
			fpsLabel = "30 - 45";
		} else {
			fpsLabel = "45 - 60";
		}
		
		if (fpsLabel != lastLogFps) {
			Analytics.LogEvent(Analytics.CATEGORY_APP, Analytics.ACTION_APP_FPS, fpsLabel);
		}
		
		lastLogFps = fpsLabel;
	}
}
