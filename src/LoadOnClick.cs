/*
 * Menu button handlers. ChooseGallery stores the gallery name in a static field that the gallery
 * scene reads, and ClickExit or Escape quits the app.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadOnClick : MonoBehaviour {

	public static string galleryName;

	public void ChooseGallery(string gallery) {
		galleryName = gallery;
	}

	public void LoadScene(int level) {
		UnityEngine.SceneManagement.SceneManager.LoadScene(level);
	}

	public void ClickExit() {
		Application.Quit();
	}

	private void Update() {
		if (Input.GetKeyDown("escape"))
			Application.Quit();
	}
}
