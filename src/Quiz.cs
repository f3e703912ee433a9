/*
 * Runs a picture quiz and, in the free version, also shows one interstitial ad. Start shuffles the
 * gallery's asset names into a fixed set of questions, and each UpdateQuiz call takes the next
 * one. UpdateQuiz puts the correct sprite on a random button and fills the other buttons with
 * distinct wrong sprites. askQuestion speaks the question on a timer, and AnswearClick either
 * counts a wrong tap or starts the delayed move to the next question. When the questions run out,
 * the error rate becomes a star count, which is stored in PlayerPrefs before scene 5 loads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;

public class Quiz : MonoBehaviour {

    /// <summary>
    /// Static, so it is read once, when the class is first used, and XMLReader.XMLData must already
    /// hold the AssetNames group by then; the instance fields below that read config have the same
    /// need when the component is created.
    /// </summary>
    private static int QUIZ_SIZE = int.Parse(XMLReader.XMLData["AssetNames"]["QuizSize"]);

    [Tooltip("List of all buttons in quiz")]
    public List<Button> _listOfAllQuizButtonsInUI;
    [Tooltip("List of all wrong image prefabs")]
    public List<Image> _listOfwrongImageIconPrefabs;

    List<string> _assetNames = GalleryHandling._assetNames;
    List<string> listOfQuizQuetions;
    int _correctImageId;
    string _currentQuestion;
    float _timeBetweenQuestions = 1;
    private string _currentLanguage = GalleryHandling._currentLanguage;
	private List<string>  _congratulationAssetNamesList = XMLReader.XMLData["AssetNames"]["Congratulations"].Split(',').ToList();
    AudioSource _audioSource0, _audioSource1, _audioSource2;
    int _numberOfWrongAnswears;
    int _levelStars;
    bool _isAnswered;
    /// <summary>
    /// Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException for any
    /// other text.
    /// </summary>
    private bool _isFreeVersion = System.Convert.ToBoolean(XMLReader.XMLData["AssetNames"]["IsFreeVersion"]);
    private bool _isAddShown;
    private GoogleMobileAds.Api.InterstitialAd _interstitial;

    void Awake()
    {
        if (_isFreeVersion)
        {
            this.RequestInterstitial();
        }
    }

    void Update()
    {
        // Polls every frame until the ad has loaded; once it is shown, _isAddShown stays true, so
        // the ad appears at most once per quiz scene.
        if (!_isAddShown && _isFreeVersion)
        {
            this.ShowInterstitial();
        }
    }

    public void ShowInterstitial()
    {
        if (_interstitial.IsLoaded())
        {
            _interstitial.Show();
            _isAddShown = true;
        }
        else
        {
            Debug.Log("Interstitial is not ready yet.");
        }
    }


    private void RequestInterstitial()
    {
        var adUnitId = XMLReader.XMLData["AssetNames"]["AndroidadUnitId"];
        Debug.Log("Interstellar ID : " + adUnitId);

        // Initialize an InterstitialAd.
        this._interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);

        // Create an empty ad request.
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();

        // Load the interstitial with the request.
        this._interstitial.LoadAd(request);
    }

    void OnDestroy()
    {
        // The interstitial is only created in the free version, so it can be null here.
        if (_interstitial != null)
        {
            _interstitial.Destroy();
        }
    }

    void Start()
    {
        // Sorting by a random key shuffles the names, and the first QUIZ_SIZE of them become the
        // questions; if there are fewer names, Take returns all of them.
        listOfQuizQuetions = _assetNames.OrderBy(a => Random.Range(0, _assetNames.Count)).Take(QUIZ_SIZE).ToList();
        _audioSource0 = gameObject.AddComponent<AudioSource>();
        _audioSource1 = gameObject.AddComponent<AudioSource>();
        _audioSource2 = gameObject.AddComponent<AudioSource>();
        UpdateQuiz();
    }

    IEnumerator TransitionToNextQuestion()
    {
        yield return new WaitForSeconds(_timeBetweenQuestions);
        UpdateQuiz();
    }

    void UpdateQuiz()
    {
        // Stops the previous question's repeating askQuestion before a new one is scheduled.
        CancelInvoke();
        _isAnswered = false;
        // These ids assume four buttons; the correct id is removed, and the other three get wrong
        // images.
        List<int> _listOfAllQuizButtonsIds = new List<int>() { 0, 1, 2, 3 };
        // Working copy without the current question, so a wrong option never shows the correct
        // image; removing each pick keeps the wrong images distinct, which needs at least three
        // other names.
        List<string> _tmpAssetNamesList = new List<string>(_assetNames);
        if (listOfQuizQuetions.Count > 0)
        {
            _currentQuestion = listOfQuizQuetions[0];
            listOfQuizQuetions.Remove(_currentQuestion);
            _tmpAssetNamesList.Remove(_currentQuestion);
            _correctImageId = Random.Range(0, _listOfAllQuizButtonsInUI.Count);
            Sprite currImage = (Sprite)LoadAssetsBundle._assetBundle.LoadAsset(_currentQuestion, typeof(Sprite));
            // Every button and wrong icon is reset here, because wrong taps on the previous
            // question disabled them.
            _listOfAllQuizButtonsInUI[_correctImageId].interactable = true;
            _listOfwrongImageIconPrefabs[_correctImageId].enabled = false;
            _listOfAllQuizButtonsInUI[_correctImageId].GetComponent<Image>().sprite = currImage;
            _listOfAllQuizButtonsIds.Remove(_correctImageId);
            foreach (int index in _listOfAllQuizButtonsIds)
            {
                _listOfAllQuizButtonsInUI[index].interactable = true;
                _listOfwrongImageIconPrefabs[index].enabled = false;
                int rnd = Random.Range(0, _tmpAssetNamesList.Count);
                currImage = (Sprite)LoadAssetsBundle._assetBundle.LoadAsset(_tmpAssetNamesList[rnd], typeof(Sprite));
                _listOfAllQuizButtonsInUI[index].GetComponent<Image>().sprite = currImage;
                _tmpAssetNamesList.RemoveAt(rnd);
            }
            // Asks the question at once, then repeats it every 12 seconds until the next
            // UpdateQuiz cancels it.
            InvokeRepeating("askQuestion", 0.0f, 12.0f);
        }
        else
        {
            // Each question has three wrong buttons, and a wrong button is disabled after one tap,
            // so a question can add at most 3 errors.
            int _maxNumberOfPossibleErrors = 3 * QUIZ_SIZE;
            // The division is done in integers before the result becomes float. With QUIZ_SIZE 10
            // and 2 errors, 200 / 30 gives 6, which earns 2 stars, while 1 error gives 3, which
            // earns 3 stars.
            float percentageOfWrongAnswear = (_numberOfWrongAnswears * 100) / (_maxNumberOfPossibleErrors);
            if (percentageOfWrongAnswear <= 5)
            {
                _levelStars = 3;

            }
            else if (percentageOfWrongAnswear > 5 && percentageOfWrongAnswear < 50)
            {
                _levelStars = 2;
            }
            else if (percentageOfWrongAnswear > 5 && percentageOfWrongAnswear < 80)
            {
                _levelStars = 1;
            }
            else
            {
                _levelStars = 0;
            }
            // QuizCongrats reads the star count back with this same key.
            PlayerPrefs.SetInt(XMLReader.XMLData["AssetNames"]["AssetBundleName"] + "gallery" + _currentLanguage + LoadOnClick.galleryName, _levelStars);
            SceneManager.LoadScene(5);
        }
    }

    public void askQuestion()
    {
        // Plays the "where is" prompt, then the question's own clip, delayed by the prompt's
        // length so the two play in sequence; the second clip plays only when both clips loaded.
        _audioSource0.clip = (AudioClip)LoadAssetsBundle._assetBundle.LoadAsset("assets/" + LoadAssetsBundle._assetBundleName + "/language/" + _currentLanguage + "/where_is.mp3", typeof(AudioClip));
        if (_audioSource0.clip != null)
        {
            _audioSource0.Play();
        }
        _audioSource1.clip = (AudioClip)LoadAssetsBundle._assetBundle.LoadAsset("assets/" + LoadAssetsBundle._assetBundleName + "/language/" + _currentLanguage + "/" + LoadOnClick.galleryName + "/" + _currentQuestion + ".mp3", typeof(AudioClip));
        if (_audioSource1.clip != null && _audioSource0.clip != null)
        {
            _audioSource1.PlayDelayed(_audioSource0.clip.length);
        }
    }

    public void sayCongratulations()
    {
		// The int overload of Random.Range excludes the upper bound, so the index is always inside
		// the list of configured names.
		var _r = Random.Range (0, _congratulationAssetNamesList.Count);
		_audioSource2.clip = (AudioClip)LoadAssetsBundle._assetBundle.LoadAsset ("assets/" + LoadAssetsBundle._assetBundleName + "/language/" + _currentLanguage + "/congrats/"+_congratulationAssetNamesList[_r]+".mp3", typeof(AudioClip));
        _audioSource2.Play();
    }

    public void AnswearClick(int answearId)
    {
        // Taps while waiting for the next question are ignored.
        if (_isAnswered)
        {
            return;
        }
        // answearId indexes both button lists. A correct tap sets _isAnswered, which blocks
        // further taps until UpdateQuiz clears it after the delay.
        if (answearId == _correctImageId)
        {
            _isAnswered = true;
            sayCongratulations();
            StartCoroutine(TransitionToNextQuestion());
        }
        else
        {
            _listOfAllQuizButtonsInUI[answearId].interactable = false;
            _listOfwrongImageIconPrefabs[answearId].enabled = true;
            _numberOfWrongAnswears++;
        }
    }
}
