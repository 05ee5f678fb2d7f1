/*
 * Shows the child that matches the saved screen orientation and switches the orientation when
 * pressed. It refreshes on enable and on every settings change.
 */
using UnityEngine;

public class OrientationButton : MonoBehaviour {
    // Use this for initialization
    void Start()
    {
        ChangeText();

        UserData.SettingsChanged += UserData_SettingsChanged;
    }

    private void UserData_SettingsChanged(object sender, System.EventArgs e)
    {
        ChangeText();
    }

    // Update is called once per frame
    void Update () {
	    
	}

    private void ChangeText()
    {
        int index = -1;
        // Children are used by position: the first for Portrait, the second for Landscape, the
        // third for AutoRotation. Any other orientation leaves index -1, which hides them all.
        switch (UserData.Orientation)
        {
            case ScreenOrientation.Portrait:
                index = 0;
                break;
            case ScreenOrientation.Landscape:
                index = 1;
                break;
            case ScreenOrientation.AutoRotation:
                index = 2;
                break;
        }
        int currentIndex = 0;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(currentIndex == index);
            currentIndex++;
        }
        
    }

    public void Increment()
    {
        // Only Portrait and Landscape alternate. AutoRotation goes to Portrait and cannot be
        // reached from here.
        switch (UserData.Orientation)
        {
            case ScreenOrientation.Portrait:
                UserData.Orientation = ScreenOrientation.Landscape;
                break;
            case ScreenOrientation.Landscape:
                UserData.Orientation = ScreenOrientation.Portrait;
                break;
            case ScreenOrientation.AutoRotation:
                UserData.Orientation = ScreenOrientation.Portrait;
                break;
        }
        // Persists the new orientation. The label changes only through the SettingsChanged
        // handler.
        UserData.SaveSettings();
    }

    void OnEnable()
    {
        ChangeText();
    }
}
