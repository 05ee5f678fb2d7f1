/*
 * Every half second, checks whether the attached particle system or its children still have live
 * particles; once none do, it deactivates the object if OnlyDeactivate is set and otherwise
 * destroys it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
    public bool OnlyDeactivate;

    void OnEnable()
    {
        // Restarted on each enable because deactivating the object stops its coroutines, so a
        // reused object polls again.
        StartCoroutine("CheckIfAlive");
    }
	
	IEnumerator CheckIfAlive ()
	{
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (particleSystem.IsAlive(true) == false)
            {
                if (OnlyDeactivate)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    GameObject.Destroy(this.gameObject);
                }

                break;
            }
        }
	}
}
