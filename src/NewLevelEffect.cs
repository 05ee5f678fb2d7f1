/*
 * Animates a new-level stamp that shrinks from scale 10 to 2 while spinning and moving to the
 * centre. OnDisable resets the scale so the animation plays again on each enable.
 */
using UnityEngine;

public class NewLevelEffect : GeneralBehaviour {
	private float speed;

	public override void Start() {
		RectTransform rt = GetComponent<RectTransform>();
		// Per second: the stamp reaches the centre in the 1 s that its scale takes.
		speed = Vector3.Distance(rt.transform.localPosition, Vector3.zero);
	}
	
	public override void Update ()
	{
		RectTransform rt = GetComponent<RectTransform>();
        if (rt.localScale.x > 2f)
        {
            // Shrinking at 8 per second takes 1 second to go from 10 to 2, and the spin makes one
            // full turn in that time.
            rt.localScale = new Vector3(rt.localScale.x - 8 * Time.deltaTime, rt.localScale.y - 8 * Time.deltaTime, 1f);
            rt.transform.localPosition = Vector3.MoveTowards(rt.transform.localPosition, Vector3.zero, speed * Time.deltaTime);
            rt.transform.Rotate(new Vector3(0.0f, 0.0f, 1.0f), 360f * Time.deltaTime);
        }
        // The last frame may overshoot below 2, so the scale is clamped and the rotation cleared,
        // leaving the stamp upright.
        if (rt.localScale.x < 2f)
        {
            rt.localScale = new Vector3(2f, 2f, 1f);
            rt.transform.eulerAngles = Vector3.zero;
        }
	}
	
	public void OnDisable()
	{
		RectTransform rt = GetComponent<RectTransform>();
		rt.localScale = new Vector3(10.0f, 10.0f, 1f);		
	}

	public void OnEnable()
	{
		GameObject.Find("NewLevelSound").GetComponent<AudioSource>().Play();
		// The stamp sound is delayed to 0.9 s so it lands near the end of the 1 second shrink.
		GameObject.Find("NewLevelStampSound").GetComponent<AudioSource>().PlayDelayed(0.9f);
	}
}
