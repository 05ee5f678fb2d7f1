/*
 * Sets a Text to the entry of Translations chosen by UserData.LanguageId, and updates it whenever
 * the settings change while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Translate : MonoBehaviour {

    private Text _Text;
    public Text Text
    {
        get
        {
            if (_Text == null)
                _Text = GetComponent<Text>();
            return _Text;
        }
    }

    public string[] Translations = new string[2];

    // Use this for initialization
    void Start ()
    {
        // Unity runs OnEnable before Start, when this handler is still null, so Start assigns the
        // handler and calls OnEnable again to subscribe.
        OnSettingsChanged = UserData_SettingsChanged;

        if (gameObject.activeSelf)
            OnEnable();
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}


    void OnEnable()
    {
        if (Text != null)
        {
            UserData.SettingsChanged += OnSettingsChanged;
            // Literal backslash-n sequences in the stored strings become line breaks; LanguageId
            // must index within the array, which has two entries by default.
            Text.text = Translations[UserData.LanguageId].Replace("\\n", "\n");
        }
    }

    System.EventHandler OnSettingsChanged;

    void UserData_SettingsChanged(object sender, System.EventArgs e)
    {
        if (Text != null)
            Text.text = Translations[UserData.LanguageId].Replace("\\n", "\n");
    }
    
    void OnDisable()
    {
        // Removes the same stored delegate that OnEnable added.
        UserData.SettingsChanged -= OnSettingsChanged;
    }
}
