/*
 * Startup loader. Awake reads the XML text asset, chooses and stores the app language, and shows
 * the translated loading message. It then starts a coroutine that loads the asset bundle from
 * StreamingAssets through Unity's cache. While the request exists, Update shows its progress as a
 * percentage. On success the bundle goes into the static _assetBundle, which the menu and gallery
 * scenes read, and the "menu" scene loads. On an error the app stays on this scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using System.Linq;

public class LoadAssetsBundle : MonoBehaviour
{
    public TextAsset _XMLDocument;
    public static AssetBundle _assetBundle;
    public Text _loadingMessage;
    public Text _downloadProgressText;
    private float _downloadProgress;
    public static string _assetBundleName;

    private WWW www;

    private void Awake()
    {
        XMLReader XMLReader = new XMLReader(_XMLDocument);//Loading xml Document
        _assetBundleName = XMLReader.XMLData["AssetNames"]["AssetBundleName"];//Loading assetbundle name
        string systemLanguage = Application.systemLanguage.ToString();
        Debug.Log("Language detected by systemLanguage" + systemLanguage);

        // On the first run, the system language name (for example "German") is used if it is a
        // top-level XML key, and English otherwise.
        if (!PlayerPrefs.HasKey("language"))//Sets applocation language first time
        {
            if (XMLReader.XMLData.ContainsKey(systemLanguage))//if system language is available in XML
            {
                Debug.Log("ContainsKey(systemLanguage) Using Language: " + systemLanguage);
                PlayerPrefs.SetString("language", systemLanguage);//sets location language to system language
            }
            else//sets location language to Default : English if its not available in XML
            {
                Debug.Log("DO NOT ContainsKey(systemLanguage) Using Default: English");
                PlayerPrefs.SetString("language", "English");//sets location language to Default : English
            }
        }
        else if (!XMLReader.XMLData.ContainsKey(PlayerPrefs.GetString("language")) )//check if locationlanguage is in XML if not sets default locationlanguage to english
        {
            Debug.Log("DO NOT ContainsKey(PlayerPrefs.GetString(language)) Using Default: English");
            PlayerPrefs.SetString("language", "English");
        }
        _loadingMessage.text = XMLReader.XMLData[PlayerPrefs.GetString("language")]["LoadingMessageText"];
        Debug.Log("Awake in LoadAssetsBundle...");
        StartCoroutine(DownloadAssetBundle());
    }

    void Update()
    {
        if(www != null)
        {
            _downloadProgress = www.progress;
            // Progress runs from 0 to 1, so multiplying by 100 gives a percentage: 0.5 shows as
            // 50.
            _downloadProgressText.text = (_downloadProgress * 100).ToString("0.") + " %";
        }
    }

    void OnDestroy()
    {
        if (www != null)
        {
            www.Dispose();
        }
    }

    public static string GetBundlePathFor(string relativePath)
    {
        string basePath = Application.streamingAssetsPath;
        return Path.Combine(basePath, relativePath);
    }

    void GetAssetBundleLoadFromFile()//Gets Asset bundle from archive
    {
        Debug.Log("Starting...");
        _assetBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, _assetBundleName));
        if (_assetBundle == null)
        {
            Debug.Log("Failed to load AssetBundle!");
            return;
        }
        Debug.Log(string.Join("\n", _assetBundle.GetAllAssetNames()));
    }

    IEnumerator DownloadAssetBundle()
    {
        // Waits one frame at a time until the cache can be used by LoadFromCacheOrDownload.
        while (!Caching.ready)
        {
            yield return null;
        }
        Debug.Log("Loading bundle...");
        var startTime = Time.realtimeSinceStartup;
        Debug.Log("StartTime : " + startTime);
        // A cached bundle is reused only while this version number is unchanged. Raising it makes
        // the bundle load again.
        int latestBundleVersion = 9;
        www = WWW.LoadFromCacheOrDownload(GetBundlePathFor(_assetBundleName), latestBundleVersion);

        // Resumes when the request has finished, whether it succeeded or failed.
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
        }
        else
        {
            _assetBundle = www.assetBundle;
            if (_assetBundle == null)
            {
                Debug.Log("Failed to load AssetBundle!");
                yield break;
            }
            Debug.Log(string.Join("\n", _assetBundle.GetAllAssetNames()));

            var elapsedTime = Time.realtimeSinceStartup - startTime;
            Debug.Log("elapsedTime : " + elapsedTime);//Prints time to load the scene
            // The menu is loaded only after _assetBundle is set, because the menu reads sprites
            // from it right away.
            UnityEngine.SceneManagement.SceneManager.LoadScene("menu");
        }
    }
}
