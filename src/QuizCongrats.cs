/*
 * Shows the star count stored by the quiz for the current language and gallery, and lets the
 * player share the result through Facebook's feed dialog in the browser.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuizCongrats : MonoBehaviour {

    AudioSource _audioSource0;
    int levelStars;
    string _currentLanguage, Link, Name, Caption, Description;
    string AppID = "YOUR_FACEBOOK_APP_ID";

	void Start () {
        Link = XMLReader.XMLData["AssetNames"]["FacebookUrl"];
        // This language must match a LanguageName key in XMLData, or the lookups below throw.
        _currentLanguage = PlayerPrefs.GetString("language");
        Name = XMLReader.XMLData[_currentLanguage]["FacebookName"];
        // GetInt returns 0 when the key is absent, so the "star0" sprite is shown then.
        levelStars = PlayerPrefs.GetInt(XMLReader.XMLData["AssetNames"]["AssetBundleName"] + "gallery" + _currentLanguage + LoadOnClick.galleryName);
        Description = XMLReader.XMLData[_currentLanguage]["FacebookDescription"];
        Image _image = GameObject.Find("Stars").GetComponent<Image>();
        Sprite _starImage = (Sprite)LoadAssetsBundle._assetBundle.LoadAsset("star" + levelStars, typeof(Sprite));
        _image.sprite = _starImage;
    }

    public void onClick()
    {
        ShareScoreOnFB();
    }

    private void ShareScoreOnFB()
    {
        // Name and Description are escaped through ReplaceSpace.
        Application.OpenURL("https://www.facebook.com/dialog/feed?app_id=" + AppID + "&link=" + Link + "&name=" + ReplaceSpace(Name) +
            "&description=" + ReplaceSpace(Description) + "&redirect_uri=https://facebook.com/");
    }

    private string ReplaceSpace(string val)
    {
        // Spaces become %20, and &, = and other reserved characters are escaped too, so the text
        // stays one value of the URL query.
        return System.Uri.EscapeDataString(val);
    }

}
