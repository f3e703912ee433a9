/*
 * Fills the main menu from the XML data. Start sets each gallery button's sprite and name. If a
 * star rank is stored for that gallery and language, it also shows the matching star sprite. A
 * speech cloud hidden in Awake is shown after sec seconds by one coroutine and hidden again at
 * three times sec by another. Both coroutines start together. Sprites come from the asset bundle,
 * so it must be loaded before this scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class MenuHandling : MonoBehaviour {
	[Tooltip ("List od Game Object Text elements for displaying gallery names")]
	public List <Text> _galleryNameTextList;
	[Tooltip ("List od Game Object Image elements for displaying gallery image")]
	public List <Image> _galleryImageList;
	[Tooltip ("List od Game Object Button elements for displaying gallery image")]
	public List <Button> _galleryButtonList;
	[Tooltip ("List od Game Object Button elements for displaying gallery image")]
	public Image _tapirCloudImage;
	[Tooltip ("List od Game Object Button elements for displaying gallery image")]
	public Text _tapirCloudText;

	/// <summary>
	/// Both timers count from Start, so the cloud appears at 4 s, hides at 12 s, and stays visible
	/// for 8 s.
	/// </summary>
	float sec = 4;

	private void Awake () {
		foreach (Image galleryImage in _galleryImageList) {
			galleryImage.enabled = false;
		}
		_tapirCloudImage.enabled = false;
		_tapirCloudText.enabled = false;
	}

	private void Start () {
		string currentLanguage = PlayerPrefs.GetString("language");
		List <string> galleryNames = XMLReader.XMLData[currentLanguage]["GalleryNames"].Split(',').ToList <string>();
		List <string> galleryImagesList = XMLReader.XMLData["AssetNames"]["MainMenuGaleryImagesList"].Split(',').ToList <string>();
		_tapirCloudText.text = XMLReader.XMLData[currentLanguage]["MenuTapirSay"];

		// The loop runs over the name texts. The button list, star image list and both
		// comma-separated XML lists need at least that many entries, in the same order.
		for (int i = 0; i < _galleryNameTextList.Count; i++) {
			//Adding main gallery image
			_galleryButtonList[i].image.sprite = LoadAssetsBundle._assetBundle.LoadAsset (galleryImagesList[i], typeof(Sprite)) as Sprite;
			//Adding gallery name
			_galleryNameTextList [i].text = galleryNames [i];
			//Adding word rank image
			if (PlayerPrefs.HasKey (XMLReader.XMLData["AssetNames"]["AssetBundleName"] + "gallery" + currentLanguage + i.ToString())) {
				// The key joins the bundle name, "gallery", the language and the index: bundle
				// "b", language "English" and index 2 give "bgalleryEnglish2".
				int _starRank = PlayerPrefs.GetInt (XMLReader.XMLData["AssetNames"]["AssetBundleName"] + "gallery" + currentLanguage + i.ToString ());
				// The stored rank selects the asset by name, so rank 3 loads "star3".
				Sprite spriteStar = LoadAssetsBundle._assetBundle.LoadAsset ("star" + _starRank, typeof(Sprite)) as Sprite;
				_galleryImageList[i].sprite = spriteStar;
				_galleryImageList[i].enabled = true;
			}
		}
		StartCoroutine (LateCallEnable ());
		StartCoroutine (LateCallDisable ());
	}

	public void onTapirClick () {
		Application.OpenURL(XMLReader.XMLData["AssetNames"]["MainMenuURL"]);
	}

	IEnumerator LateCallEnable () {
		yield return new WaitForSeconds (sec);
		_tapirCloudImage.enabled = true;
		_tapirCloudText.enabled = true;
	}

	IEnumerator LateCallDisable () {
		yield return new WaitForSeconds (sec * 3);
		_tapirCloudImage.enabled = false;
		_tapirCloudText.enabled = false;
	}
}
