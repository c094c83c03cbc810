/*
 * Loads scenes by name and clears the race flag on the shared Helpers object first. Start loads UI
 * in single mode. Only the first instance to wake becomes the static reference.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TTSceneManager : MonoBehaviour 
{
	public static TTSceneManager instance;
	
	////////////////////////////////////////////////////////////////////////////////////
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		} 
	}

	void Start(){ SceneManager.LoadScene("UI"); Helpers.instance.IsInRace = false; }

    public void LoadMainScene(bool additive = true)
    {
		Helpers.instance.IsInRace = false;

		// Additive keeps already loaded scenes such as UI; otherwise Main replaces them all.
		if ( additive == true )
			SceneManager.LoadScene("Main", LoadSceneMode.Additive);
		else
			LoadScene("Main");
    }
    
    public void LoadScene(string levelName) 
	{ 
		SceneManager.LoadScene(levelName);
	}
}
