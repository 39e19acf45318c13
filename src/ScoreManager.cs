/*
 * Posts scores to, and fetches the high-score list from, web endpoints using Unity's WWW class
 * inside coroutines, which callers must run with StartCoroutine. Awake finds the high-score text
 * and hides its parent panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{

	Text textOutput;
	public string addScoreURL = "http://scores.example/index.php?";
	public string highscoreURL = "http://scores.example/displayunity.php?";

	void Awake ()
	{
		textOutput = GameObject.Find("HSPanelText").GetComponent<Text>();
		textOutput.transform.parent.gameObject.SetActive(false);
	}

	public void ShowHS()
	{
		StartCoroutine(GetScores()); 
	}

	public IEnumerator PostScores(string name, int score)
	{
		// The name is URL-escaped so that spaces or symbols don't break the query string.
		string post_url = addScoreURL + "name=" + WWW.EscapeURL(name) + "&score=" + score;

        WWW hs_post = new WWW(post_url);
        yield return hs_post;

        // Errors are only logged; the coroutine ends either way.
        if (hs_post.error != null)
		{ 
			print ("There was an error posting the high score: " + hs_post.error);
		}
        else
        {
            print("poslane");
        }
	}


	public IEnumerator GetScores()
	{
		textOutput.text = "Loading Scores";
		WWW hs_get = new WWW(highscoreURL);
		yield return hs_get;

		if (hs_get.error != null)
		{
            print ("There was an error getting the high score: " + hs_get.error);
		}            
		else
		{
                     
				// A response equal to the whitespace string compared against is shown as No
				// scores!; anything else is shown as it came back.
				textOutput.text = hs_get.text != "     " ? hs_get.text : "No scores!";
		}
	}
}
