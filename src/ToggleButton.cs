/*
 * Binds a button to a child Toggle whose state is stored in PlayerPrefs under PropertyName,
 * loading that state when enabled and writing it back on each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour {

    private Toggle _Toggle;
    public Toggle Toggle
    {
        get
        {
            if (_Toggle == null)
                _Toggle = transform.FindChild("Toggle").GetComponent<Toggle>();
            return _Toggle;
        }
    }

    public string PropertyName;

    // Use this for initialization
    void Start ()
    {
        // Loads the stored state, then replaces any existing click listeners with one that flips
        // the toggle and saves.
        OnEnable();
        var rt = GetComponent<Button>();
        rt.onClick.RemoveAllListeners();
        rt.onClick.AddListener(() =>
        {
            Toggle.isOn = !Toggle.isOn;
            Save();
        });
    }

    // Update is called once per frame
    void Update () 
    {
	    
	}

    public void Save()
    {
        PlayerPrefs.SetInt(PropertyName, Toggle.isOn ? 1 : 0);
        // Reloads the settings so UserData raises SettingsChanged when a stored value now differs.
        UserData.LoadSettings();
    }

    void OnEnable()
    {
        // A missing key defaults to 1, so the toggle starts on.
        Toggle.isOn = PlayerPrefs.GetInt(PropertyName, 1) > 0;
    }
}
