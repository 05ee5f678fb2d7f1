/*
 * Increment cycles UserData.LanguageId through 0 and 1, wrapping from 1 back to 0, then saves and
 * reloads the settings. Start caches the child Text component.
 */
using UnityEngine;
using UnityEngine.UI;
public class LanguageButton : MonoBehaviour
{
    private Text Text;

    // Use this for initialization
    void Start ()
    {
         Text = transform.FindChild("Text").GetComponent<Text>();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnEnable()
    {
    }

    public void Increment()
    {
        UserData.LanguageId++;
        if (UserData.LanguageId > 1)
        {
            UserData.LanguageId = 0;
        }

        UserData.SaveSettings();
        UserData.LoadSettings();
    }
}
