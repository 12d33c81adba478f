/*
 * Gathers shared static helpers for a Unity app: choosing and writing to persistent storage
 * directories, walking the scene from its root objects, running coroutines and delayed actions,
 * fading audio, hashing and encoding strings, copying objects by reflection, and reading or
 * applying renderer sorting values. Storage candidates are probed once and cached in
 * persistentDataPaths, which GetPersistentFile and SaveData then search in order. Coroutines
 * started here go through StartCoroutine, which uses a Coroutiner instance in play mode and
 * EditorCoroutiner otherwise. Volume fades are recorded per AudioSource in fadingSources, so
 * starting a new fade on a source first stops the one recorded for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

/**
 * Toolkit containing fields and methods for common, usefull behaviour.
 * This class is static and can be accessed directly using the class name.
 * e.g.
 * Toolkit.CrossFade(Clip_Sample_2, MusicObject, audioSourceBackup);
*/
public static class Toolkit {

	/// METHODS ///
	
	public static bool IsDirectoryWritable(string path)
	{
		// Probes writability by creating and then deleting a randomly named file; any exception,
		// such as a missing permission, yields false instead of propagating.
		try {
			if(!Directory.Exists(path)){
				return false;
			}
			
			string file = Path.Combine(path, Path.GetRandomFileName());		
			// The using block closes the handle before the file is deleted; buffer size 1 keeps
			// the probe small.
			using(Stream s = File.Create(file, 1)){}
				File.Delete(file);
			return true;
		}
		catch {
			return false;
		}
	}
	
	private static string GetPersistentDataPath(params string[] components)
	{
		try {
			// Builds an absolute path from the file system root, e.g. ("data", "data", id,
			// "files") gives "/data/data/<id>/files" where the separator is '/'.
			string path = Path.DirectorySeparatorChar + string.Join(""+Path.DirectorySeparatorChar, components);
			// Only the last directory may be created here: if its parent is missing the candidate
			// is rejected, so paths on absent storage are skipped rather than built up.
			if(!Directory.GetParent(path).Exists){
				return null;
			}
			if(!Directory.Exists(path)){
				Debug.Log("creating directory: "+path);
				Directory.CreateDirectory(path);
			}
			
			// A directory that exists but can't be written to is rejected as well, letting the
			// callers move on to their next candidate.
			if(!IsDirectoryWritable(path)){
				Debug.LogWarning("persistent data path not writable: "+path);
				return null;
			}
			
			return path;
		}
		catch(Exception e){
			Debug.LogException(e);
			return null;
		}
	}
	
	public static string persistentDataPathInternal {
		get {
			// In the editor, or when not playing, Unity's own path is returned and the Android
			// candidates below are never probed.
			if(Application.isEditor || !Application.isPlaying){
				return Application.persistentDataPath;
			}

			string path = null;
			// Candidates are tried in order and the first usable one wins; a failed probe returns
			// null, which triggers the next line. Both may fail, leaving null.
			if(string.IsNullOrEmpty(path)) path = GetPersistentDataPath("storage", "emulated", "0", "Android", "data", Application.bundleIdentifier, "files");
			if(string.IsNullOrEmpty(path)) path = GetPersistentDataPath("data", "data", Application.bundleIdentifier, "files");
			return path;
		}
	}

	public static string persistentDataPathExternal {
		get {
			// Null in the editor, so there only the internal and Unity paths end up in
			// persistentDataPaths.
			if(Application.isEditor || !Application.isPlaying){
				return null;
			}

			string path = null;
			// Tried in order: the first removable-storage location whose parent exists and that is
			// writable is returned; null if none is.
			if(string.IsNullOrEmpty(path)) path = GetPersistentDataPath("storage", "sdcard0", "Android", "data", Application.bundleIdentifier, "files");
			if(string.IsNullOrEmpty(path)) path = GetPersistentDataPath("storage", "sdcard1", "Android", "data", Application.bundleIdentifier, "files");
			if(string.IsNullOrEmpty(path)) path = GetPersistentDataPath("mnt", "sdcard", "Android", "data", Application.bundleIdentifier, "files");
			return path;
		}
	}

	/// <summary>
	/// Cache of usable storage roots in priority order, built on first access and never rebuilt, so
	/// storage that appears later is not picked up.
	/// </summary>
	private static string[] _persistentDataPaths;
	public static string[] persistentDataPaths {
		get {
			if(_persistentDataPaths == null){
				List<string> paths = new List<string>();

				// Order is internal, external, then Unity's path unless it is already listed; each
				// getter is evaluated again inside Add, repeating its file system probe.
				if(!string.IsNullOrEmpty(persistentDataPathInternal)) paths.Add(persistentDataPathInternal);
				if(!string.IsNullOrEmpty(persistentDataPathExternal)) paths.Add(persistentDataPathExternal);
				if(!string.IsNullOrEmpty(Application.persistentDataPath) && !paths.Contains(Application.persistentDataPath)) paths.Add(Application.persistentDataPath);
				
				_persistentDataPaths = paths.ToArray();
			}
			return _persistentDataPaths;
		}
	}

	public static string persistentDataPath {
		get {
			// Null when no candidate was usable; otherwise the highest-priority root.
			return persistentDataPaths.Length > 0 ? persistentDataPaths[0] : null;
		}
	}
	
	public static string GetPersistentFile(string relativePath)
	{
		if(string.IsNullOrEmpty(relativePath)){
			return null;
		}
		// Returns the first root, in priority order, that already holds the file, so a copy in a
		// higher-priority root shadows copies in later ones.
		foreach(string path in persistentDataPaths){
			if(FileExists(path, relativePath)) {
				return Path.Combine(path, relativePath);
			}
		}
		return null;
	}

	public static bool SaveData(string relativePath, byte[] data)
	{
		// An existing copy is overwritten in place so GetPersistentFile keeps finding the same
		// file; a new file goes to the highest-priority root that accepts it.
		string path = GetPersistentFile(relativePath);
		if(string.IsNullOrEmpty(path)){
			return SaveData(relativePath, data, 0);
		}
		else {
			try {
				File.WriteAllBytes(path, data);
				return true;
			}
			catch(Exception e){
				Debug.LogWarning("couldn't save data to: "+path);
				Debug.LogException(e);
				
				// A partial write is deleted before falling back, and the chain then restarts from
				// index 0, which can retry this same root.
				if(File.Exists(path)) File.Delete(path);
				
				return SaveData(relativePath, data, 0);
			}
		}
	}
	
	private static bool SaveData(string relativePath, byte[] data, int pathIndex)
	{
		// Recursion advances one root per failure: with three roots all failing, calls run for
		// indices 0, 1 and 2, then index 3 logs and returns false.
		if(pathIndex < persistentDataPaths.Length){
			string path = Path.Combine(persistentDataPaths[pathIndex], relativePath);

			try {
				// Creates the intermediate directories named in relativePath, e.g.
				// "saves/slot1.dat" needs "saves" under the root.
				string dirName = Path.GetDirectoryName(path);
				if(!Directory.Exists(dirName)){
					Debug.Log("creating directory: "+dirName);
					Directory.CreateDirectory(dirName);
				}

				File.WriteAllBytes(path, data);

				return true;
			}
			catch(Exception e){
				Debug.LogWarning("couldn't save data to: "+path);
				Debug.LogException(e);
				
				if(File.Exists(path)) File.Delete(path);
				
				return SaveData(relativePath, data, pathIndex+1);
			}
		}
		else {
			Debug.LogWarning("couldn't save data to any persistent data path");
			return false;
		}
	}
	
	public static bool FileExists(string path, string relativePath)
	{
		return Directory.Exists(path) 
			&& File.Exists(Path.Combine(path, relativePath));
	}
	
	/*
	* Calls the method on all root game objects and their children.
	* Example:
	* Toolkit.BroadcastAll("Stop");
	* 
	* methodName is the name of the method to call
	* parameter is the optional value to pass with the method
	* */
	public static void BroadcastAll(string methodName, object parameter=null)
	{
		// FindObjectsOfType returns only active objects, so inactive roots get no message; keeping
		// only objects without a parent sends each hierarchy a single broadcast, since
		// BroadcastMessage itself descends into children.
		GameObject[] roots = MonoBehaviour.FindObjectsOfType<GameObject>();
		foreach(GameObject root in roots){
			if(root.transform.parent == null){
				root.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public static T FindObjectOfType<T>(bool includeInactive=false)
	{
		// includeInactive only matters below active roots. The first match from the first root
		// holding any is returned, and root order comes from FindObjectsOfType, so with matches in
		// several hierarchies this code doesn't fix which one wins.
		GameObject[] roots = MonoBehaviour.FindObjectsOfType<GameObject>();
		foreach(GameObject root in roots){
			if(root.transform.parent == null){
				T[] found = root.GetComponentsInChildren<T>(includeInactive);
				if(found.Length > 0){
					return found[0];
				}
			}
		}
		return default(T);
	}
	
	public static T[] FindObjectsOfType<T>(bool includeInactive=false)
	{
		List<T> objects = new List<T>();
		GameObject[] roots = MonoBehaviour.FindObjectsOfType<GameObject>();
		foreach(GameObject root in roots){
			if(root.transform.parent == null){
				// Results are concatenated root by root, each in GetComponentsInChildren order.
				objects.AddRange(root.GetComponentsInChildren<T>(includeInactive));
			}
		}
		return objects.ToArray();
	}

	/// <summary>
	/// Gives the static methods a MonoBehaviour instance to run play-mode coroutines on.
	/// </summary>
	private class Coroutiner : Singelton<MonoBehaviour>
	{
	}
	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		// Outside play mode the routine goes to EditorCoroutiner and null is returned, so such
		// routines can't be stopped through StopCoroutine below, which only logs there.
		if(Application.isPlaying){
			if(Coroutiner.Instance != null)
				return Coroutiner.Instance.StartCoroutine(routine);
			else {
				Debug.LogError("couldn't start coroutine");
				return null;
			}
		}
		else {
			EditorCoroutiner.StartCoroutine(routine);
			return null;
		}
	}
	
	public static void StopCoroutine(Coroutine routine)
	{
		if(Application.isPlaying){
			if(Coroutiner.Instance != null)
				Coroutiner.Instance.StopCoroutine(routine);
			else {
				Debug.LogError("couldn't stop coroutine");
			}
		}
		else {
			Debug.Log("couldn't stop coroutine in editor");
		}
	}

	/// WAITING COROUTINES
	private static IEnumerator _DelayedAction(float delay, Action action)
	{
		// Waits the given seconds, then runs the action once.
		yield return new WaitForSeconds(delay);
		action();
	}
	
	/// <summary>
	/// Polls wait once per frame and runs the action on the first check that returns false, which
	/// is the very first check if it is false from the start.
	/// </summary>
	private static IEnumerator _DelayedAction(Func<bool> wait, Action action)
	{
		while(wait()){
			yield return null;
		}
		action();
	}
	
	private static IEnumerator _DelayedAction(Coroutine wait, Action action)
	{
		// Yielding another Coroutine resumes this one after that coroutine has finished.
		yield return wait;
		action();
	}
	
	public static void InvokeDelayedAction(Action action)
	{
		// A zero-second wait still puts the action behind a yield instead of running it inside
		// this call.
		Toolkit.StartCoroutine(_DelayedAction(0, action));
	}
	
	public static void InvokeDelayedAction(float delay, Action action)
	{
		Toolkit.StartCoroutine(_DelayedAction(delay, action));
	}
	
	public static void InvokeDelayedAction(Func<bool> wait, Action action)
	{
		Toolkit.StartCoroutine(_DelayedAction(wait, action));
	}
	
	public static void InvokeDelayedAction(Coroutine wait, Action action)
	{
		Toolkit.StartCoroutine(_DelayedAction(wait, action));
	}
	
	/// AUDIO ///
	private static readonly Dictionary<AudioSource, Coroutine> fadingSources = new Dictionary<AudioSource, Coroutine>();
	
	/// <summary>
	/// Unix epoch in UTC; both clocks below subtract it from UtcNow, so the local time zone doesn't
	/// shift them.
	/// </summary>
	private static readonly DateTime jan1st1970 = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	
	public static long CurrentTimeMillis()
	{
		return (long)(DateTime.UtcNow - jan1st1970).TotalMilliseconds;
	}
	
	public static double CurrentTimeSeconds()
	{
		return (DateTime.UtcNow - jan1st1970).TotalSeconds;
	}
	
	public static AudioSource GetCameraAudioSource()
	{
		// Adds an AudioSource to the main camera on first use, so the audio helpers that default
		// to it have a source; a camera tagged as main must exist.
		if(Camera.main.GetComponent<AudioSource>() == null)
			Camera.main.gameObject.AddComponent<AudioSource>();
		return Camera.main.GetComponent<AudioSource>();
	}
	
	public static AudioClip PlayAudioClip(AudioClip clip, AudioSource source = null, bool loop = false, float startTime = 0)
	{
		if(source == null) source = GetCameraAudioSource();
		
		source.loop = loop;
		source.clip = clip;
		// Only positive start times are applied; otherwise the source's position is left as it
		// was.
		if (startTime > 0)
				source.time = startTime;
		source.Play();
		return clip;
	}
	
	public static AudioClip FadeIn(AudioClip clip, AudioSource source = null, bool loop = false, float targetVolume = 1f, float fadeDuration = 1.0f)
	{
		if(source == null) source = GetCameraAudioSource();
		
		source.loop = loop;
		source.clip = clip;
		// Volume is zeroed before Play so the clip doesn't start audibly before the fade coroutine
		// takes over.
		source.volume = 0;
		source.Play();
		
		FadeVolume(source, 0, targetVolume, fadeDuration);
		
		return clip;
	}
	
	public static AudioClip FadeOut(AudioSource audioSource = null, float fadeDuration = 1.0f)
	{
		if(audioSource == null) audioSource = GetCameraAudioSource();
		
		// stop=true makes the fade call Stop once volume reaches 0; the clip is returned at once
		// while the fade is still running.
		FadeVolume(audioSource, audioSource.volume, 0, fadeDuration, true);
		
		return audioSource.clip;
	}
		
	public static AudioClip CrossFade(AudioClip clip, AudioSource source, AudioSource sourceFadeOut, float targetVolume = 1f, float fadeDuration = 1.0f, bool loop = false)
	{
		//send the active source music to the backup source
		sourceFadeOut.clip = source.clip;
		// E.g. a source 12 s into a clip at 0.8 volume continues on sourceFadeOut from 12 s fading
		// 0.8 to 0, while source restarts with the new clip fading 0 to targetVolume.
		sourceFadeOut.volume = source.volume;
		sourceFadeOut.time = source.time;
		sourceFadeOut.Play();
		FadeOut(sourceFadeOut, fadeDuration);
		
		//send the backup to the active source music
		FadeIn(clip, source, loop, targetVolume, fadeDuration);

		return clip;
	}
	
	public static AudioSource PlayOneShot(AudioClip clip, AudioSource source = null, float volumeScale = 1)
	{
		if(source == null) source = GetCameraAudioSource();

		source.PlayOneShot(clip, volumeScale);
		return source;
	}

	public static bool IsFadingVolume(AudioSource audioSource)
	{
		// fadingSources maps a source to the coroutine fading it; the entry exists from FadeVolume
		// until that fade finishes or is stopped.
		return fadingSources.ContainsKey(audioSource);
	}
	
	public static void StopFadingVolume(AudioSource audioSource)
	{
		if(IsFadingVolume(audioSource)){
			// Outside play mode StopCoroutine only logs, so there this step just drops the entry.
			StopCoroutine(fadingSources[audioSource]);
			fadingSources.Remove(audioSource);
		}
	}
	
	public static void FadeVolume(AudioSource source, float startVolume, float endVolume, float duration, bool stop=false)
	{
		if(source != null){
			// The fade already recorded for this source is stopped first, so in play mode two
			// fades don't drive the same volume.
			StopFadingVolume(source);
			fadingSources[source] = StartCoroutine(_FadeVolume(source, startVolume, endVolume, duration, stop));
		}
	}

	private static IEnumerator _FadeVolume(AudioSource source, float startVolume, float endVolume, float duration, bool stop)
	{
		// Equal volumes skip the ramp and go straight to the optional Stop and cleanup.
		if(startVolume != endVolume){
			float startFade = Time.time;
			source.volume = startVolume;
			
			// Wait till next frame.
			yield return null;
			
			float t = 0;
			
			do {
				// Unity's null comparison also catches a destroyed source, ending the fade without
				// touching it.
				if(source == null){
					yield break;
				}
				
				// t is elapsed time over duration, clamped to 0..1: fading 1 to 0 over 2 s, at 0.5
				// s t is 0.25 and volume 0.75. The loop ends on the frame t reaches 1.
				t = Mathf.Clamp01 ((Time.time - startFade) / duration); 
				source.volume = Mathf.Lerp (startVolume, endVolume, t);
				yield return null;
			} while (t < 1.0f);
			
			source.volume = endVolume;
		}
		
		if(source == null){
			yield break;
		}
		
		if(stop) source.Stop();
		
		// Removes its own entry so IsFadingVolume reports false once the fade completes.
		if(fadingSources.ContainsKey(source)){
			fadingSources.Remove(source);
		}
	}
	
	public static bool IsPlaying(AudioSource source=null)
	{
		if(source == null) source = GetCameraAudioSource();
		
		return source.isPlaying;
	}
	
	public static AudioClip StopAudioClip(AudioSource source=null, AudioClip clip=null)
	{
		if(source == null) source = GetCameraAudioSource();
		
		// Stops only when no clip is given or the given clip is the one loaded, so a source that
		// has moved on to another clip keeps playing; the loaded clip is returned either way.
		if(clip == null || clip == source.clip){
			source.Stop();
		}
		
		return source.clip;
	}
	
	/// MATH HELPERS ///
	
	public static string MD5Hash(string s)
	{
		// Null or empty input yields null rather than a hash.
		if(string.IsNullOrEmpty(s)){
			return null;
		}
		var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		var inputBytes = System.Text.Encoding.UTF8.GetBytes(s);
		var hash = md5.ComputeHash(inputBytes);
		// BitConverter gives dash-separated uppercase pairs such as "AB-CD"; removing the dashes
		// leaves 32 uppercase hex characters.
		return BitConverter.ToString(hash).Replace("-",string.Empty);
	}
	
	public static string Base64Encode(string plainText) 
	{
		// UTF-8 is used both ways, so Base64Decode(Base64Encode(s)) returns s; input that isn't
		// valid Base64 makes FromBase64String throw.
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
		return Convert.ToBase64String(plainTextBytes);
	}
	
	public static string Base64Decode(string base64EncodedData)
    {
		var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
		return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
	}
	
	/// REFLECTION ///
	public static void CopyObjectValues<T>(T source, T destination) 
	{
		// Reflects over source's runtime type and copies public fields plus writable public
		// instance properties; reference values end up shared, not cloned.
		var fields = source.GetType().GetFields();
		foreach (var field in fields) {
			field.SetValue(destination, field.GetValue(source));
		}

		var props = source.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
		foreach (var prop in props){
			if (prop.CanWrite){
				prop.SetValue(destination, prop.GetValue(source, null), null);
			}
		}
	}

	public static int GetParentSortingLayerID(Transform parent)
	{
		// Starts at the given transform itself and climbs; the nearest Renderer's layer wins, and
		// 0 means none was found.
		while(parent) {
			if(parent.GetComponent<Renderer>()) {
				return parent.GetComponent<Renderer>().sortingLayerID;
			}
			parent = parent.parent;
		}
		return 0;
	}
	
	public static int GetChildSortingLayerID(Transform transform, bool recursive=true)
	{
		// A Renderer on this transform is returned even when its layer ID is 0.
		if(transform.GetComponent<Renderer>()) {
			return transform.GetComponent<Renderer>().sortingLayerID;
		}
		
		// Direct children are checked first without recursion, then each child's whole subtree in
		// order, so a renderer on a direct child wins over deeper ones; values of 0 or less count
		// as not found.
		if(recursive){
			for(int i = 0; i < transform.childCount; i++){
				int layerId = GetChildSortingLayerID(transform.GetChild(i), false);
				if(layerId > 0) return layerId;
			}
			
			for(int i = 0; i < transform.childCount; i++){
				int layerId = GetChildSortingLayerID(transform.GetChild(i));
				if(layerId > 0) return layerId;
			}
		}

		return 0;
	}
	
	public static int GetChildSortingOrder(Transform transform, bool recursive=true)
	{
		if(transform.GetComponent<Renderer>()) {
			return transform.GetComponent<Renderer>().sortingOrder;
		}
		
		// Same search as GetChildSortingLayerID: direct children first, then subtrees, with orders
		// of 0 or less skipped, so a zero or negative order is never returned from a child.
		if(recursive){
			for(int i = 0; i < transform.childCount; i++){
				int order = GetChildSortingOrder(transform.GetChild(i), false);
				if(order > 0) return order;
			}
			
			for(int i = 0; i < transform.childCount; i++){
				int order = GetChildSortingOrder(transform.GetChild(i));
				if(order > 0) return order;
			}
		}
		
		return 0;
	}
	
	public static void ApplySortingLayerID(Transform transform, int sortingLayerId)
	{
		if(transform.GetComponent<Renderer>()) {
			transform.GetComponent<Renderer>().sortingLayerID = sortingLayerId;
		}
		// Recurses into every descendant, whether or not it has a Renderer.
		for(int i = 0; i < transform.childCount; i++){
			ApplySortingLayerID(transform.GetChild(i), sortingLayerId);
		}
	}

	public static bool ContainsChild(Transform root, Transform test)
	{
		// Depth-first over all descendants; root itself is not counted, so ContainsChild(t, t) is
		// false.
		for (int i = 0; i < root.childCount; i ++) {
			Transform child = root.GetChild(i);
			if (child == test)
				return true;
			if (ContainsChild(child, test))
				return true;
		}
		return false;
	}

	public static Camera FindUICamera()
	{
		var cameras = MonoBehaviour.FindObjectsOfType<Camera>();
		// NameToLayer returns -1 when no layer is named "UI", so no camera matches and Camera.main
		// is returned.
		int layer = LayerMask.NameToLayer("UI");
		foreach(var camera in cameras){
			if(camera.gameObject.layer == layer){
				return camera;
			}
		}

		return Camera.main;
	}

	/// <summary>
	/// The z = 0 plane with normal +z; screen points are projected onto it.
	/// </summary>
	static readonly Plane plane = new Plane(Vector3.forward, Vector3.zero);
	public static Vector3 WorldPoint(Vector2 screenPoint, Camera camera)
	{
		Vector3 worldPosition = Vector3.zero;
		var ray = camera.ScreenPointToRay(screenPoint);
		float distance = 0f;
		// If the ray doesn't hit, e.g. it runs parallel to the plane, the result stays at the
		// origin.
		if(plane.Raycast(ray, out distance)) {
			worldPosition = ray.GetPoint(distance);
		}
		worldPosition.z = 0;
		return worldPosition;
	}
}
