/*
 * Lets the user pick the app language, which is saved in PlayerPrefs under "language". It marks
 * the chosen label red and the previous one gray, finding each label by a GameObject named after
 * the language. It also toggles an info panel with translated rate text and opens a rate URL from
 * the XML.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LangOnClick : MonoBehaviour
{
    bool _isInforVisible;
    public GameObject _InfoPanel;
    public Text rateWarningText;
    public void SetColor(string previousLanguage)
    {
        string currentLanguage = PlayerPrefs.GetString("language");
        // A GameObject whose name equals the language name must exist in the scene.
        Text prev = GameObject.Find(previousLanguage).GetComponent<Text>();
        prev.color = Color.gray;
        Text cur = GameObject.Find(currentLanguage).GetComponent<Text>();
        cur.color = Color.red;
    }

    public void Awake()
    {
        _InfoPanel.SetActive(false);
        // Passing the current language as "previous" grays its label and then turns the same label
        // red, so it ends up red.
        SetColor(PlayerPrefs.GetString("language"));
    }
    public void SetLanguage(string language)
    {
        string previousLanguage = PlayerPrefs.GetString("language");
        // This must be saved before SetColor runs, because SetColor reads the current language
        // back from PlayerPrefs.
        PlayerPrefs.SetString("language", language);
        SetColor(previousLanguage);
    }

    public void ShowInfo()
    {
        if (!_isInforVisible)
        {
            _isInforVisible = true;
            _InfoPanel.SetActive(true);
            // GameObject.Find only finds active objects, so the panel has to be activated first.
            Text tRateApp = GameObject.Find("RateAppText").GetComponent<Text>();
            tRateApp.text = XMLReader.XMLData[PlayerPrefs.GetString("language")]["AndroidRateAppText"];//language specific data
        }
        else
        {
            _isInforVisible = false;
            _InfoPanel.SetActive(false);
        }
    }

    public void RateAppClick()
    {
        Application.OpenURL(XMLReader.XMLData["AssetNames"]["AndroidRateAppUrl"]);
    }
}
