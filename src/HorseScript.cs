/*
 * Moves a horse along a fixed path of waypoints, taking a set time for each segment.
 * SetTimeOfHorse resets the horse and builds eleven segment durations. StartAGame sets the first
 * velocity. After that, each Update moves the transform, adds up the distance travelled, and when
 * the next waypoint is passed it snaps the horse onto it and calls UpdateVelocity for the next
 * segment. Start must split the waypoint string before StartAGame runs, because UpdateVelocity
 * reads the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class HorseScript : MonoBehaviour
{
    List<string> timeOfRaces = new List<string>();
    Vector2 currentVelocity = new Vector2(0, 0);
    Vector2 prePos = new Vector2(0, 0);
    Vector2 nexPos = new Vector2(0, 0);
    public int numberOfHorse = 1;
    public float consOy;
    /// <summary>
    /// Holds 13 waypoints as flat x,y pairs. Waypoint i sits at entries 2i and 2i+1, so segment i
    /// runs from waypoint i to waypoint i+1.
    /// </summary>
    public static string sOfRace = "-5,0,70,0,145,0,220,0,230,-5,240,-15,240,-29,230,-39,220,-44,145,-44,70,-44,-5,-44,-80,44";
    int iOfHorse = 0;
    string[] arrayPoss;
    bool isNgangua = false;
    public bool isRunning = false;
    /// <summary>
    /// Adds up the absolute x movement each frame. When x velocity is zero it subtracts the y
    /// movement instead, so downward travel also counts as positive distance.
    /// </summary>
    public float dOfHorse = 0;
    bool isFinish = false;
    private void UpdateVelocity()
    {
        if(isNgangua){return;}
        if (iOfHorse < timeOfRaces.Count)
        {
            //Horse
            if(iOfHorse >= 8){
                if(numberOfHorse == FindObjectOfType<GameScript>().ngangua){
                    // Status 8 is used only for this stop. Other segments get statuses 0 to 7 and
                    // 9 upward.
                    GetComponent<Animator>().SetInteger("HorseStatus", 8);
                    FindObjectOfType<GameScript>().ShowNgaNgua();
                    audioSource = GetComponent<AudioSource>();
                    audioSource.PlayOneShot(nnSound);
                    isNgangua = true;
                    dOfHorse = 0;
                    currentVelocity = new Vector2(0, 0);
                    return;
                }
                else{
                     GetComponent<Animator>().SetInteger("HorseStatus", iOfHorse+1);
                }

            }
            else{
                GetComponent<Animator>().SetInteger("HorseStatus", iOfHorse+0);
            }
            
            //Animation

            float delta = float.Parse(timeOfRaces[iOfHorse]);
            prePos = new Vector2(float.Parse(arrayPoss[iOfHorse * 2]), float.Parse(arrayPoss[iOfHorse * 2 + 1]) + consOy );
            nexPos = new Vector2(float.Parse(arrayPoss[(iOfHorse + 1) * 2]), float.Parse(arrayPoss[(iOfHorse + 1) * 2 + 1]) + consOy);
            // Velocity is the segment displacement divided by its duration. For example, going
            // from (-5,0) to (70,0) in 10 seconds gives 7.5 units per second along x.
            currentVelocity = new Vector2((nexPos.x - prePos.x) / delta, (nexPos.y - prePos.y) / delta);
            return;
        }
        // Runs once, after the last segment.
        if (!isFinish)
        {
            isFinish = true;
            prePos = nexPos;
            nexPos.x -= 70f;
            FindObjectOfType<GameScript>().HorseFinishRequest();
        }
    }
    void Start()
    {
        arrayPoss = sOfRace.Split(new string[] { "," }, System.StringSplitOptions.None);
    }

    void Update()
    {
        if (isRunning)
        {
            Vector3 newPos = transform.localPosition;

                newPos.x += currentVelocity.x * Time.deltaTime;
            
                newPos.y += currentVelocity.y * Time.deltaTime;
            transform.localPosition = newPos;

            if(currentVelocity.x > 0)
            {
                    dOfHorse += currentVelocity.x*Time.deltaTime;
            }
            else if(currentVelocity.x < 0)
            {
                dOfHorse -= currentVelocity.x * Time.deltaTime;
            }
            else
            {
                dOfHorse -= currentVelocity.y * Time.deltaTime;
            }

            // Each check matches the segment's direction of travel. Snapping to the waypoint stops
            // the overshoot from adding up over segments.
            if ((currentVelocity.x > 0) && (newPos.x > nexPos.x))
            {
                transform.localPosition = new Vector3(nexPos.x, nexPos.y, transform.localPosition.z);
                iOfHorse++;
                UpdateVelocity();
                return;
            }
            if ((currentVelocity.x < 0) && (newPos.x < nexPos.x))
            {
                transform.localPosition = new Vector3(nexPos.x, nexPos.y, transform.localPosition.z);
                iOfHorse++;
                UpdateVelocity();
                return;
            }
            // Covers vertical segments, where x velocity is zero and the horse moves downward.
            if (newPos.y < nexPos.y)
            {
                transform.localPosition = new Vector3(nexPos.x, nexPos.y, transform.localPosition.z);
                iOfHorse++;
                UpdateVelocity();
            }
        }
    }
    /// <summary>
    /// Resets all per-race state so the same horse can race again.
    /// </summary>
    public void SetTimeOfHorse(float timeOfHorse)
    {
        isRunning = false;
        iOfHorse = 0;
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().Rebind();
        isNgangua = false;
        currentVelocity = new Vector2(0, 0);
        prePos = new Vector2(0, 0);
        nexPos = new Vector2(0, 0);
        dOfHorse = 0;
        isFinish = false;

        timeOfRaces.Clear();
        // Range with ints excludes the max, so A adds 0.2 to 0.7, B adds 0.4 to 1.0 and C adds 0.6
        // to 1.3. The first three segments use C, B and A, and the last three subtract A, B and C
        // from T/4. Each random offset is added once and subtracted once, so with T=35 the first
        // and last segments always sum to 8.75.
        float delta = timeOfHorse / 7;
        double deltaA = delta + UnityEngine.Random.Range(2, 8) * 0.1f;
        double deltaB = delta + UnityEngine.Random.Range(4, 11) * 0.1f;
        double deltaC = delta + UnityEngine.Random.Range(6, 14) * 0.1f;
        timeOfRaces.Add("" + deltaC);
        timeOfRaces.Add("" + deltaB);
        timeOfRaces.Add("" + deltaA);
        timeOfRaces.Add("" + timeOfHorse / 35);
        timeOfRaces.Add("" + timeOfHorse / 35);
        timeOfRaces.Add("" + timeOfHorse / 35);
        timeOfRaces.Add("" + timeOfHorse / 35);
        timeOfRaces.Add("" + timeOfHorse / 35);
        timeOfRaces.Add("" + (timeOfHorse / 4 - deltaA));
        timeOfRaces.Add("" + (timeOfHorse / 4 - deltaB));
        timeOfRaces.Add("" + (timeOfHorse / 4 - deltaC));
    }
    public void StartAGame(){
        isRunning = true;
        // Sets the velocity for segment 0. The transform is not moved to waypoint 0 here.
        UpdateVelocity();
    }
    public AudioClip nnSound;
    private AudioSource audioSource;
}
