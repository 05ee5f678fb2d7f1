/*
 * Each time the panel is shown, it pairs its button children in order with UserData results after
 * the first Skip entries, so buttons for unlocked levels refresh.
 */
using UnityEngine;
using System.Linq;

public class LevelMenuScript : GeneralBehaviour {
	public int Skip;
	
	public override void Start() {
		OnEnable();
	}
	
	public override void Update () {
	}
	
	public void OnEnable()
	{
		var results = UserData.Results.Skip(Skip).GetEnumerator();
		foreach(Transform child in transform) {
			if (results.MoveNext())
			{
				child.GetComponent<LevelButtonScript>().SetResult(results.Current);
			}
			else
			{
				// Buttons beyond the last result are left locked.
				break;
			}
		}
	}
}
