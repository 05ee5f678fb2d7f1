/*
 * Shows a particle effect that follows the pointer while the primary mouse button is held. A press
 * activates the particle object and the listed children. Each later frame moves the particle to
 * the pointer and restarts it if it has stopped. A release stops it and hides the children.
 * Nothing happens while more than one touch is active.
 */
using UnityEngine;

public class Highlight : GeneralBehaviour
{
    public GameObject Particle;
    public GameObject[] Childs;

    Camera camera;
    ParticleSystem particle;

    bool Show;

    // Use this for initialization
    public override void Start()
    {
        // The camera must sit on this same object, since pointer positions are converted through
        // it.
        camera = GetComponent<Camera>();
        particle = Particle.GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    public override void Update()
    {
        if (Input.touchCount <= 1)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (!Particle.activeSelf)
                    Particle.SetActive(true);

                foreach (var child in Childs)
                {
                    child.SetActive(true);
                }

                Show = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                Show = false;

                particle.Stop(true);

                foreach (var child in Childs)
                {
                    child.SetActive(false);
                }
            }
            else if (Show)
            {

                // Converts the pointer to a world point 11.5 units in front of the camera, then
                // keeps its x and y but fixes z at 11.5 in world space.
                var worldPoint = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 11.5f));

                Particle.transform.position = new Vector3(worldPoint.x, worldPoint.y, 11.5f);

                if (particle.isStopped)
                {
                    particle.Play(true);
                }

            }
        }
    }
}
