/*
 * Drives the talking shell by picking a random cached answer, showing its text, playing its clip
 * and triggering an animation. Each frame it then checks the output level to switch the bubbles
 * and the animator's Talking flag on and off. Background music is turned down while an answer
 * plays. Entries come from BundleManager's cache, and clips are downloaded one at a time, either
 * while idle below the pre-download target or after an answer's clip has had time to finish.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class AnswerController : Singelton<AnswerController> {
	
	private const int MAX_RANDOM_ANIMATIONS = 5;
	private const int PICK_RETRY_COUNT = 10;
	/// <summary>
	/// Idle pre-downloading stops once this many entries are cached.
	/// </summary>
	private const int PRE_DOWNLOAD = 10;
	
	/// <summary>
	/// The last 0.04 seconds of a clip count as silent, so the Talking state ends slightly before
	/// playback does.
	/// </summary>
	public const float SILENT_END = 0.04f;
	/// <summary>
	/// Average absolute sample level below which the output is treated as silent.
	/// </summary>
	private const float SILENT = 0.001f;

	public TextMeshPro answerText;
	public AudioSource backgroundMusic;
	public float backgroundMusicVolumeFalloff;
	public ParticleSystem bubbles;
	public AudioClip[] fallback;
	
	private Animator animator;
	private AudioSource audioSource;
	
	private float defaultVolume;
	
	public static Entry picked;
	
	/// <summary>
	/// Starts true so the first spoken frame registers as a change; _StartTalking sets it to false
	/// to match the state PlayAnimation sets up.
	/// </summary>
	private bool lastSilent = true;

	/// <summary>
	/// Texts of recent picks, oldest first; PickRandom trims it to fewer than half the cache size.
	/// </summary>
	private List<string> alreadyPicked = new List<string> ();
	
	/// <summary>
	/// -1 lets any fallback index be chosen on the first call.
	/// </summary>
	private int lastFallbackIndex = -1;
	
	void Awake() {
		animator = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
	}
	
	void Start() {
		defaultVolume = backgroundMusic.volume;
		
		BundleManager.LoadBundles ();
		
		Analytics.StartSession ();
		Analytics.LogScreen (Analytics.Screen.Main);
	}

	void OnDestroy() {
		Analytics.StopSession();
	}

	void Update() {
		if (audioSource.isPlaying) {
			backgroundMusic.volume = defaultVolume * backgroundMusicVolumeFalloff;
		} else {
			backgroundMusic.volume = defaultVolume;
		}
		
		// The clip length is read only while playing, because || stops at the first true term.
		var silent = !audioSource.isPlaying
			|| audioSource.time > (audioSource.clip.length - SILENT_END)
			|| AvrgSamples(0.15f, 0.05f, 0.01f) < SILENT;
		
		// Bubbles and the animator flag change only when the silent state flips, not every frame.
		if (silent != lastSilent) {
			lastSilent = silent;
			
			if (silent) {
				bubbles.Stop();
				
				if (animator != null) {
					animator.SetBool("Talking", false);
				}
			} else {
				bubbles.Play();
				
				if (animator != null) {
					animator.SetBool("Talking", true);
				}
			}
		}
		
		// While nothing plays, downloads one clip at a time until PRE_DOWNLOAD entries are cached
		// or none are left uncached.
		if (!audioSource.isPlaying && BundleManager.downloadingCount == 0 && BundleManager.UncachedEntriesCount > 0 && BundleManager.CachedEntriesCount < PRE_DOWNLOAD) {
			BundleManager.DownloadNextClip ();
		}
	}
	
	/// <summary>
	/// Averages the absolute level of every resolution-th sample after skipping the first skip
	/// seconds; at 44100 Hz with 0.15/0.05/0.01 that reads 8820 samples (of a power-of-two array, as
	/// GetOutputData needs) and checks 20 of them.
	/// </summary>
	private float AvrgSamples(float duration, float skip = 0, float resolution = 0.01f)
	{
		var clipLength = audioSource.clip.length;
		var samples = audioSource.clip.samples;
		
		var samplesPerSecond = samples / clipLength;
		var durationSample = (int)(duration * samplesPerSecond);
		var skipSample = (int)(skip * samplesPerSecond);
		var resolutionSample = (int)(resolution * samplesPerSecond);
		
		var data = new float[Mathf.NextPowerOfTwo(skipSample + durationSample)];
		audioSource.GetOutputData(data, 0);
		
		var avrg = 0f;
		var c = 0;
		
		for (var i = skipSample; i < skipSample + durationSample; i += resolutionSample) {
			var sample = data[i];
			c++;
			avrg += Mathf.Abs(sample);
		}
		
		// With no samples read, c stays 0 and the result is 0, which Update treats as silent.
		if (c > 0) {
			avrg = avrg / c;
		}

		return avrg;
	}

	/// <summary>
	/// Avoids repeating the last fallback clip by stepping to the next index with wraparound: with
	/// 3 clips, a last index of 2 and a roll of 2, idx becomes 3 and then 0.
	/// </summary>
	private AudioClip FallbackClip() {
		var idx = UnityEngine.Random.Range(0, fallback.Length);
		
		if (idx == lastFallbackIndex) {
			idx++;
		}
		
		idx %= fallback.Length;
		lastFallbackIndex = idx;
		
		return fallback[idx];
	}
	
	private Entry PickRandom() {
		Entry entry = null;
		var cache = BundleManager.CachedEntries;
		
		if (cache.Count > 0) {
			// Keeps fewer than half the cache count remembered: with 10 cached entries the list is
			// cut to 4 before this pick is added, and with 1 entry half is 0, so the list is
			// emptied each time.
			while (alreadyPicked.Count > 0 && alreadyPicked.Count >= cache.Count / 2) {
				alreadyPicked.RemoveAt(0);
			}
			
			Debug.Log ("picking from " + cache.Count + " cached entries...");
			
			var retryCount = 0;
			
			entry = cache[UnityEngine.Random.Range(0, cache.Count)];
			
			// Redraws at most 11 times while the text was picked recently; after that a repeat is
			// accepted.
			while (alreadyPicked.Contains(entry.text) && retryCount++ <= PICK_RETRY_COUNT) {
				entry = cache[UnityEngine.Random.Range(0, cache.Count)];
			}
			
			if (retryCount > 0) {
				Debug.Log ("retried " + retryCount + " times");
			}

			alreadyPicked.Add (entry.text);
		}

		// An entry whose text normalizes to nothing is also replaced by a fallback entry.
		if (entry == null || string.IsNullOrEmpty(Text.Normalize(entry.text))) { // no entry or not entries at all
			Debug.Log ("fallback (" + cache.Count + ")");

			entry = new Entry ();
			entry.text = "...";
			entry.bundleId = "DefaultNeutral";
			entry.clip = FallbackClip();
			
			Analytics.LogEvent(Analytics.CATEGORY_TALKING, Analytics.ACTION_TALKING_FALLBACK);
		}
		
		// Schedules the next download for when this answer's clip should have finished, and checks
		// again at that point so it does not start while another download runs.
		if (BundleManager.downloadingCount == 0 && entry.clip != null) {
			Toolkit.InvokeDelayedAction (entry.clip.length, () => {
				if (BundleManager.downloadingCount == 0) {
					BundleManager.DownloadNextClip ();
				}
			});
		}

		return entry;
	}
	
	private void OnPulled() {
		var entry = PickRandom();
		StartTalking (entry);
		Toolkit.BroadcastAll ("OnPicked", entry);
	}

	public void StartTalking(Entry entry) {
		StartCoroutine(_StartTalking(entry));
	}

	private IEnumerator _StartTalking(Entry entry) {
		Analytics.LogEvent(Analytics.CATEGORY_TALKING, Analytics.ACTION_TALKING_TEXT, "(" + entry.language + ") " + entry.text);
		
		answerText.text = entry.text;
		answerText.GetComponent<Tiny.TextBlender>().BlendIn();

		// A clip that is cached but not loaded is loaded first, and playback waits for that
		// coroutine to finish.
		if (entry.clip == null && BundleManager.IsCached (entry)) {
			yield return StartCoroutine (BundleManager._LoadAudioClip (entry));
		}

		Toolkit.PlayAudioClip (entry.clip, audioSource, false);
		lastSilent = false;

		PlayAnimation (entry);
	}
	
	private void PlayAnimation(Entry entry) {
		this.bubbles.Play ();
		
		if (animator != null) {
			int idx = UnityEngine.Random.Range (0, MAX_RANDOM_ANIMATIONS);
			
			// Avoids repeating the current Random value by stepping up with wraparound, so a
			// current 4 rolled again becomes 0.
			if (idx == animator.GetInteger ("Random")) {
				idx = (idx + 1) % MAX_RANDOM_ANIMATIONS;
			}
			
			var bundleId = entry.bundleId;
			if (!bundleId.StartsWith ("Default")) { // only play default animation, they are made for every shell
				bundleId = "DefaultNeutral";
			}
			
			animator.SetTrigger (bundleId);
			animator.SetInteger ("Random", idx);
			animator.SetBool ("Talking", true);
		}
	}
	
	public void BlendOut() {
		answerText.GetComponent<Tiny.TextBlender>().BlendOut();
	}
}
