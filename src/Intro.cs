/*
 * Walks the player through intro tips, which are the children of IntroPanel sorted by name. Play
 * shows the panel and the first tip. Each mouse release while the cube is not moving calls Next.
 * Next shows a hidden tip; on a visible tip it runs that tip's cube action, hides the tip,
 * advances current and schedules another Next one second later. Past the last tip, Next hides the
 * panel, marks the cube initialized and removes this component.
 */
using UnityEngine;
using System.Linq;

public class Intro : GeneralBehaviour
{
    public GameObject IntroPanel;
    /// <summary>
    /// Stays null until the last tip is reached, so the three-second automatic Next is scheduled
    /// only once.
    /// </summary>
    private bool? isPlayed;


    public Transform[] Tips;

    public int current;

    // Use this for initialization
    public override void Start()
    {
        Tips = IntroPanel.transform.Cast<Transform>().OrderBy(t => t.name).ToArray();
        HideAll();
        IntroPanel.SetActive(false);
    }

    public void HideAll()
    {
        foreach (var tip in Tips)
        {
            tip.gameObject.SetActive(false);
        }
    }

    public void Play()
    {
        IntroPanel.SetActive(true);
        Tips[0].gameObject.SetActive(true);
    }

    // Update is called once per frame
    public override void Update()
    {

        if (!Level.Cube.IsMoving && Input.GetMouseButtonUp(0))
        {
            Next();
        }
        else if(current == Tips.GetUpperBound(0) && isPlayed == null)
        {
            isPlayed = true;
            SetTimeoutAction(3, () => { Next(); });
        }
    }


    public void Next()
    {
        // current reaches Tips.Length after the last visible tip is hidden and incremented.
        if (Tips.Length <= current)
        {
            IntroPanel.SetActive(false);
            enabled = false;
            Level.Cube.IsInitialized = true;

            Destroy(gameObject.GetComponent<Intro>());
            return;
        }

        // On levels after the first, the component is destroyed here, but Destroy takes effect at
        // the end of the frame, so the rest of this call still runs.
        if (Level.LevelNumber > 1)
        {
            Destroy(gameObject.GetComponent<Intro>());
        }

        if (Tips[current].gameObject.activeSelf)
        {

            if (current == 0)
            {
                Level.Cube.TargetRotation = Quaternion.Euler(Vector3.down*90);
            }
            else if (current == 1)
            {
                Level.Cube.Cubes.Where(c => c.name == "cube__1")
                    .First().Move();
            }


            Tips[current].gameObject.SetActive(false);
            current++;
            SetTimeoutAction(1f, ()=>{Next();});
        }
        else
        {
            Tips[current].gameObject.SetActive(true);
        }

    }
}
