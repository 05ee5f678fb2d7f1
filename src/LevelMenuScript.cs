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
		var enumer = UserData.Results.Skip(Skip).GetEnumerator();
		foreach(Transform child in transform) {
			if (enumer.MoveNext())
			{
				child.GetComponent<LevelButtonScript>().SetResult(enumer.Current);;
			}
			else
			{
				break;
			}
		}
	}
}
