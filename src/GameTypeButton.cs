using UnityEngine;

public class GameTypeButton : MonoBehaviour
{
    public int Skip;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Rechecked on every enable; the child Image hides only once MaxLevelNumber exceeds Skip.
    /// </summary>
    void OnEnable()
    {
        if (UserData.MaxLevelNumber > Skip)
        {
            var image = transform.FindChild("Image");
            if (image != null)
            {
                image.gameObject.SetActive(false);
            }
        }
    }
}
