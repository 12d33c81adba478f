using System;
using UnityEngine;

/// <summary>
/// Singelton.cs
/// Singelton derived MonoBehaviour Container
/// automatically generates GameObject if hierarchy does not contain matching Singelton
/// to use derive from this Singelton class
/// </summary>
public class Singelton<T> : MonoBehaviour where T : MonoBehaviour {
	// MonoBehaviour instance field just like any other MonoBehaviour
	static T instance;

	// Singelton<T>.Instance allows simple access
	public static T Instance {
		get
		{
			// ensure instance is initialized and valid
			EnsureInstance();
			// return instance
			return instance;
		}
	}

	/// <summary>
	/// once set by OnApplicationQuit this is never cleared, so Instance returns null after quit
	/// instead of building a new object during teardown.
	/// </summary>
	static bool shuttingDown = false;
	// makes sure instance is valid
	static void EnsureInstance()
	{
		// if is never set, will get set in here
		if (!shuttingDown &&	// only when application is running
            Application.isPlaying &&	// only when object hasn't been created, yet
			instance == null)
		{
			Debug.Log("instantiating " + typeof(T));
			// look for existing instance in scene
			instance = Toolkit.FindObjectOfType<T>(true);

			// if not create one
			if (instance == null)
			{
				Debug.Log ("creating GameObject for Singelton of type: " + typeof(T));
				GameObject singeltonGameObject = new GameObject(typeof(T).ToString());
				instance = singeltonGameObject.AddComponent<T>();
				// keeps the created manager alive across scene loads.
				DontDestroyOnLoad(instance);
			}

			if (instance == null)
            {
                Debug.LogError("couldn't create Singelton form: " + typeof(T));
            }
		}
	}

	/// <summary>
	/// Raises the application quit event.
	/// Derived classes shall always call base.OnApplicationQuit().
	/// After having called base.OnApplicationQuit() the instance does not exists anymore
	/// </summary>
	virtual public void OnApplicationQuit()
	{
		Debug.Log ("destroying GameObject for Singelton of type: " + typeof(T));
		// destroy instance
		shuttingDown = true;
		// with shuttingDown already set, clearing this makes later Instance calls return null
		// rather than recreate the object.
		instance = null;
		Destroy(gameObject);
	}

	// checks for instantiated MonoBehaviour
	public static bool IsInstantiated{
		get
		{
			return instance != null
				// or in Scene
				|| Toolkit.FindObjectOfType<T>(true);
		}
	}

	/// <summary>
	/// Guards the Singelton instance.
	/// If there are more than one singelton instances (for instance using Awake, after using
	/// Singelton<T>.Instance) all additional instances will be destroyed
	/// </summary>
	public bool GuardInstance (){
		// finds or creates the instance first, so IsInstantiated below is normally true while
		// playing.
		EnsureInstance ();
		// if there is more than one MonoBehaviour in scene delete self
		if (IsInstantiated) {
			DontDestroyOnLoad(this);
			// counts every live object of this exact type; any extra copy but the instance removes
			// its whole GameObject and returns false.
			if (instance != this && FindObjectsOfType(this.GetType()).Length > 1)
			{
				Destroy(this.gameObject);
				// if one of the others was the what the Class is all about
				return false;
			}
			return true;
		}
		// no instance yet
		return false;
	}
};
