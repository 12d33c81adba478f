/*
 * Keeps the text of a TextMesh or TextMeshPro component, reached by reflection, in the current
 * language, and does so in edit mode too. ApplyTranslation runs on Start, on an OnLanguageSwitch
 * message and whenever defaultText changes. It picks the translation entry that matches
 * Localize.Language and otherwise falls back to defaultText.
 */
using UnityEngine;
using System.Reflection;

namespace Tiny
{
	[ExecuteInEditMode]
	public class TextMultiLang : MonoBehaviour {

		[System.Serializable] 
		public class Translation
		{
			public SystemLanguage language;
			[Multiline]
			public string text;
		}
		[Multiline]
		public string defaultText;
		public Translation[] translations;

		private Component textComnponent;
		private PropertyInfo textMeshProperty;

		private string lastText;
		private string lastDefaultText;

		private Component textMesh
		{
			get {
				if (textComnponent == null) {
					textComnponent = GetComponent<TextMesh> ();
					if (textComnponent == null) {				
						textComnponent = GetComponent("TMPro.TextMeshPro");		// non dependant support for TextMeshPro
					}
				}
				return textComnponent;
			}
		}

		private PropertyInfo textProperty
		{
			get {
				if (textMeshProperty == null) {
					textMeshProperty = textMesh.GetType ().GetProperty ("text");
				}
				return textMeshProperty;
			}
		}

		public string text
		{
			get {				
				return (string)textProperty.GetValue (textMesh, null);
			}
			set
			{				
				textProperty.SetValue (textMesh, value, null);	
				// Remembered so that ApplyTranslation can skip writing a text that is already
				// shown.
				lastText = value;
			}
		}

		void Start () {
			ApplyTranslation ();        
		}

		void Update () {			
			if (lastDefaultText!=defaultText) {
				ApplyTranslation ();
			}
		}

		void OnLanguageSwitch()
		{			
			ApplyTranslation ();
		}

		private Translation GetTranslation()
		{			
			foreach (Translation t in translations) {
				if (t.language == Localize.Language) {					
					return t;
				}
			}
			return null;
		}

		public void ApplyTranslation()
		{			
			if (string.IsNullOrEmpty (defaultText)) {
				// An empty defaultText takes over whatever text the component already shows.
				defaultText = text;
			}

			if (translations.Length == 0) {
				// With no translation entries, defaultText is used as a key for Localize.Text
				// rather than shown as it is.
				text = Localize.Text (defaultText);
                lastDefaultText = defaultText;				
			} else {
				Translation translation = GetTranslation();	
				if (translation != null) {									
					// The first entry matching the language wins; an empty translation is still
					// written, but only after a warning.
					if (lastText != translation.text) {
						if (!string.IsNullOrEmpty (defaultText) && string.IsNullOrEmpty (translation.text)) {
							Debug.LogWarning ("translation missing for " + Localize.Language);
						}

						text = translation.text;
						lastDefaultText = defaultText;
					}
				} else if (defaultText != null) {
					if (lastText != defaultText) {
						text = defaultText;
						lastDefaultText = defaultText;
					}
				}   
			}
		}        
	}
}
