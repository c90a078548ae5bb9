/*
 * Runs a row of about, more-games, rate and share buttons. Setting kind shows or hides only the
 * about and more-games buttons. Colors and labels follow the settings and language events. About
 * opens the about scene, and more-games and rate open addresses from Settings. Share writes a
 * bundled image to storage and, outside the editor, hands it to an Android share chooser.
 */
using System.Collections;
using System.IO;
using System;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class SocialButtons:MonoBehaviour
{
	[Space]
	public GameObject aboutButton;
	public GameObject moreGamesButton;
	public GameObject rateButton;
	public GameObject shareButton;
	
	[Space]
	public Text aboutLabel;
	public Text moreGamesLabel;
	public Text rateLabel;
	public Text shareLabel;
	
	private SocialButtonsKind mKind;
	public SocialButtonsKind kind
	{
		get { return mKind; }
		// The setter applies visibility at once, so the button fields must be assigned before kind
		// is set.
		set
		{
			mKind = value;
			UpdateButtons();
		}
	}

	/// <summary>
	/// Set by the windows that hold these buttons; not read here.
	/// </summary>
	[HideInInspector]
	public AchievementInfo achievement;
	[HideInInspector]
	public LevelInfo level;

	private void Start()
	{
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}
	
	private void OnDestroy()
	{
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	private void UpdateButtons()
	{
		// Only the Menu kind shows these two buttons; any other kind hides both, and rate and
		// share keep their state.
		aboutButton.SetActive(mKind == SocialButtonsKind.Menu);
		moreGamesButton.SetActive(mKind == SocialButtonsKind.Menu);
	}
	
	private void OnColorSchemeChange()
	{
		aboutButton.GetComponent<Image>().color = Settings.GetColor("magenta");
		moreGamesButton.GetComponent<Image>().color = Settings.GetColor("yellow");
		rateButton.GetComponent<Image>().color = Settings.GetColor("red");
		shareButton.GetComponent<Image>().color = Settings.GetColor("blue");
	}
	
	private void OnLanguageChange()
	{
		aboutLabel.text = Strings.Get("Info");
		moreGamesLabel.text = Strings.Get("OurGames");
		rateLabel.text = Strings.Get("Rate");
		shareLabel.text = Strings.Get("Share");
	}
	
	public void OnAboutButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		App.ShowScene(SceneType.About);
	}

	public void OnMoreGameButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		Application.OpenURL(Settings.moreGamesUrl);
	}
	
	public void OnRateButtonClick()
	{
		SoundManager.PlaySoundFX(SoundFX.Tap);
		Application.OpenURL(Settings.googlePlayUrl);
	}
	
	public void OnShareButtonClick()
	{
		// Runs as a coroutine so the work can wait for the end of the frame.
		StartCoroutine(ShareScreenshot());
	}
	
	public IEnumerator ShareScreenshot()
	{
		yield return new WaitForEndOfFrame();
		
		// The shared image is a bundled texture resource; EncodeToPNG needs that texture to be
		// readable.
		Texture2D texture = Resources.Load<Texture2D>("symmetry");
		
		byte[] dataToSave = texture.EncodeToPNG();

		// The name carries the time down to the second, so two shares within the same second write
		// the same file.
		string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
		File.WriteAllBytes(destination, dataToSave);

		// In the editor only the file is written; elsewhere Android classes are called through
		// Unity's Java bridge.
		if (!Application.isEditor)
		{
			//create new intent
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			
			//create file object of the screenshot captured
			AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");   
			// The intent points at the written file through a file URI built from its full path.
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse","file://" + destination);
			
			//set strings
			string shareSubject = Strings.Get("ShareSubject");
			string sharePost = Strings.Get("SharePost");

			//create intent instance
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			// setAction and putExtra return the intent, which is taken as an object and discarded.
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));  
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject); //put image
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), sharePost); //put text
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), shareSubject); //put subject
			intentObject.Call<AndroidJavaObject> ("setType", "image/jpeg"); //set MIME type
			
			//Grab current native activity
			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
			
			//instantiate and create chooser title
			AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Symmetry - Drawing Puzzles");
			
			//launch the new intent
			currentActivity.Call ("startActivity", jChooser);
		}
	}
}
