using UnityEngine;

public class Rotation : MonoBehaviour {
	public float speed = 180f;

	void Start () {
	}

	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf)
		{
			transform.Rotate(new Vector3(0, 0, 1), speed * Time.smoothDeltaTime);
		}
		
	}
}
