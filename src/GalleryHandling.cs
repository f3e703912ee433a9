/*
 * Shows one gallery image at a time with its translated label and sounds. Start reads the chosen
 * gallery's asset names and translations from the XML data and picks a random starting index.
 * UpdateImage then loads that item's sprite from the shared asset bundle and plays its sounds.
 * MovePrev and MoveNext change the index and call UpdateImage again. In the free version Awake
 * requests an interstitial ad, and Update tries to show it every frame until it has been shown
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using GoogleMobileAds.Api;

public class GalleryHandling : MonoBehaviour {
	//------------------
	//Public
	[Tooltip("Text with image Name ex. Dog")]
	public Text _imageLabel;
	public static List <string> _assetNames;
	public static Dictionary <string, string> _languageSpecificItemNamesDict;

	//Private
	private string _currentGallery;
	private string _assetBundleName;
	private int _galleryLength;
	private int _currentImage;
	public static string _currentLanguage;
	private Image _img;
	private AudioSource _audioSource0;
	private AudioSource _audioSource1;

	//Admob
	private bool _isAddShown = false;
	/// <summary>
	/// Runs when the component is created, so the XML data must already be loaded.
	/// Convert.ToBoolean accepts only "True" or "False" in any letter case.
	/// </summary>
	private bool _isFreeVersion = Convert.ToBoolean (XMLReader.XMLData["AssetNames"]["IsFreeVersion"]);
	private InterstitialAd _interstitial;

	void Awake () {
		//Create InterstitialAd
		if (_isFreeVersion) {
			RequestInterstitial ();
		}
	}

	void Update () {
		//Admob
		if (!_isAddShown && _isFreeVersion) {
			// Called every frame until the ad has loaded, so the "not ready" message is logged on
			// each frame while it waits.
			ShowInterstitial ();	
		}
	}

	//Admob
	public void ShowInterstitial () {
		// Needs RequestInterstitial to have run first, because that is the only place that creates
		// _interstitial.
		if (_interstitial.IsLoaded ()) {
			_interstitial.Show ();
			_isAddShown = true;
		} else {
			UnityEngine.Debug.Log ("Interstitial is not ready yet.");
		}
	}

	private void RequestInterstitial () {
		string AdUnitId = XMLReader.XMLData["AssetNames"]["AndroidadUnitId"];
		UnityEngine.Debug.Log ("Interstellar ID : " + AdUnitId);

		//Initialize an InterstitialAd.
		_interstitial = new InterstitialAd (AdUnitId);

		//Create an empty ad request.
		AdRequest request = new AdRequest.Builder ().Build ();

		//Load the interstitial with the request.
		_interstitial.LoadAd (request);
	}

	void OnDestroy () {
		if (_interstitial != null) {
			_interstitial.Destroy ();
		}
	}

	void Start () {
		_assetBundleName = LoadAssetsBundle._assetBundleName;
		_currentLanguage = PlayerPrefs.GetString ("language");
		_currentGallery = LoadOnClick.galleryName;
		// The order of the comma-separated list sets the browsing order. Entries are not trimmed,
		// so any spaces stay part of the asset name.
		_assetNames = XMLReader.XMLData["AssetNames"][_currentGallery].Split(',').ToList <string>();
		// The keys must match the asset names exactly, because UpdateImage looks up each label by
		// its asset name.
		_languageSpecificItemNamesDict = XMLReader.XMLDataTranslation[_currentLanguage][_currentGallery];
		_galleryLength = _assetNames.Count;
		// The integer Random.Range excludes its upper bound, so any image can be the first one.
		_currentImage = UnityEngine.Random.Range (0, _galleryLength);
		_img = GetComponent <Image>();
		// Two separate sources let the language-specific voice clip and the common sound be
		// scheduled one after the other.
		_audioSource0 = gameObject.AddComponent<AudioSource>();
		_audioSource1 = gameObject.AddComponent<AudioSource>();

		UpdateImage ();
	}

	void UpdateImage () {
		Sprite l_sprite = LoadAssetsBundle._assetBundle.LoadAsset (_assetNames[_currentImage], typeof(Sprite)) as Sprite;
		_img.sprite = l_sprite;
		_imageLabel.text = _languageSpecificItemNamesDict[_assetNames[_currentImage]].ToUpper();
		PlaySound ();
	}

	public void PlaySound () {
		UnityEngine.Debug.Log ("assets/" + _assetBundleName + "/language/" + _currentLanguage + "/" + _currentGallery + "/" +
			_assetNames [_currentImage] + ".mp3");

		// For example, bundle "b", language "English", gallery "g" and item "x" give the path
		// "assets/b/language/English/g/x.mp3".
		_audioSource0.clip = LoadAssetsBundle._assetBundle.LoadAsset ("assets/" + _assetBundleName + "/language/" + _currentLanguage + "/" + _currentGallery + "/" +
		_assetNames [_currentImage] + ".mp3", typeof(AudioClip)) as AudioClip;

		if (_audioSource0.clip != null) {
			_audioSource0.Play ();
		}

		GetComponent <Animator> ().SetTrigger ("start");

		_audioSource1.clip = LoadAssetsBundle._assetBundle.LoadAsset ("assets/" + _assetBundleName + "/common/sounds/" + _currentGallery + "/" +
		_assetNames [_currentImage] + ".mp3", typeof(AudioClip)) as AudioClip;

		// The common sound starts once the voice clip has finished, because it is delayed by that
		// clip's length. If the voice clip is missing, neither sound is scheduled.
		if (_audioSource1.clip != null && _audioSource0.clip != null) {
			_audioSource1.PlayDelayed (_audioSource0.clip.length);
		}
		GetComponent <Animator> ().SetTrigger ("stop");
	}

	public void MovePrev () {
		// Wraps around at the start: with 5 images, index 0 moves to 4.
		if (_currentImage == 0) { //First image
			_currentImage = _galleryLength - 1; //Last image
			UpdateImage ();
		} else {
			_currentImage--;
			UpdateImage ();
		}
	}

	public void MoveNext () {
		// Wraps around at the end: with 5 images, index 4 moves to 0.
		if (_currentImage == _galleryLength - 1) { //Last image
			_currentImage = 0;  //First image
			UpdateImage ();
		} else {
			_currentImage++;
			UpdateImage ();
		}
	}
}
