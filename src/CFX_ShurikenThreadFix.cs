/*
 * On enable, turns off emission on this object's particle systems and its children's, then one
 * frame later turns emission back on and restarts each one along with its children.
 */
using UnityEngine;
using System.Collections;


public class CFX_ShurikenThreadFix : MonoBehaviour {

    ParticleSystem[] systems;

    void OnEnable () {
        systems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in systems) {
            ps.enableEmission = false;
        }
        StartCoroutine("WaitFrame");
    }

	
	IEnumerator WaitFrame ()
	{
        yield return null; //wait a frame to let system init
        foreach (ParticleSystem ps in systems) {
            ps.enableEmission = true;
            ps.Play(true);
		}
	}
}
