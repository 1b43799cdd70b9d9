/*
 * Drives a boss model from public inspector fields. Each frame Update passes LeftRightRotate to
 * the Animator, turns one-shot bool flags into Animator triggers, spawns wound smoke, handles
 * death, and moves up to two laser beams toward target objects. The bool flags act as commands:
 * setting one fires it once, because each is cleared when it is used. Start shuffles which smoke
 * anchors each side uses before any wound is handled. The laser code keeps per-side references
 * between frames, so each beam is built once and then moved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossTwins : MonoBehaviour
{
    [Header("              Drive boss Twin1")]
    [Space]
    [Range (-1,1)]
    public float LeftRightRotate;

    [Space]
    public bool ShealdOn;
    /// <summary>
    /// ShealdReaction fires the same shealdOn trigger as ShealdOn.
    /// </summary>
    public bool ShealdReaction;
    public bool ShealdOff;

    [Space]
    public bool ShootLeft;
    /// <summary>
    /// While ShootLeft is true and LaserGoalL is set, the left beam end tracks this object;
    /// clearing ShootLeft starts the retract.
    /// </summary>
    public GameObject LaserGoalL;
    public bool ShootRhigt;
    public GameObject LaserGoalR;

    [Space]
    public bool PlayMissedL;
    public bool PlayMissedR;
    public bool PlayMissedC;

    [Space]
    public bool PlayAnimWoundL;
    public bool PlayAnimWoundR;
    public bool PlayAnimWoundC;

    [Space]
    public bool Dead;


    [Header("           Content for the Twin1")]
    [SerializeField] GameObject prtExplosion;
    [SerializeField] GameObject prtSmoke;
    [SerializeField] GameObject prtDeath;
    [SerializeField] GameObject prtAttack;
    [SerializeField] GameObject Laser;


    public Transform LaserL;
    public Transform LaserR;
    public Animator Anim;

    /// <summary>
    /// Anchors are read by index: 0-2 for the left side, 3-5 for the right and 6-8 for the center,
    /// so the array needs at least nine entries. Entry 0 is also where the death effect spawns.
    /// </summary>
    [SerializeField]GameObject[] prtPosSmokePosition;

    private GameObject LaserStartL;
    private GameObject LaserStartLPrt;

    private GameObject LaserEndL;
    private GameObject LaserStartR;
    private GameObject LaserStartRPrt;

    private GameObject LaserEndR;
    GameObject LaserWiaponL;
    GameObject LaserWiaponR;

    /// <summary>
    /// Scales the per-frame Lerp factor. At 60 fps, Time.deltaTime * 20 is about 0.33, so the beam
    /// end covers about a third of the remaining gap each frame.
    /// </summary>
    private float speedLaser = 20f;

    private float distanceL;
    private float distanceR;

    /// <summary>
    /// These hold the shuffled anchor indices for the first, second and third wound on each side,
    /// filled by randSmokePosition.
    /// </summary>
    private int l1;
    private int l2;
    private int l3;
    private int r1;
    private int r2;
    private int r3;
    private int c1;
    private int c2;
    private int c3;

    /// <summary>
    /// Scratch output of RandomForSwich_012, copied into the side fields right after each call.
    /// </summary>
    private int k1; private int k2; private int k3;


    /// <summary>
    /// Smokes spawned per side so far, capped at 3 by woundOn.
    /// </summary>
    int CounterSmokeL;
    int CounterSmokeR;
    int CounterSmokeC;

    int l;
    int r;
    int c;

    GameObject prtWound;

    private void shootingLaser()
    {
        if (ShootLeft && LaserGoalL != null)
        {
            // The weapon is instantiated only once per shot; later frames reuse the cached start,
            // end and particle references.
            if(LaserWiaponL == null)
            {
            LaserWiaponL = Instantiate(Laser);
            LaserStartL = LaserWiaponL.GetComponent<LaserOnOff>().startLaserPos;
            // With worldPositionStays false the start keeps its local offsets, now relative to the
            // LaserL muzzle, so it follows the boss.
            LaserStartL.transform.SetParent(LaserL, false);
            LaserEndL = LaserWiaponL.GetComponent<LaserOnOff>().goalLaserPos;
            // The end starts at the muzzle, so the beam grows out toward the target instead of
            // appearing at full length.
            LaserEndL.transform.position = LaserL.position;
            
            LaserStartLPrt = LaserWiaponL.GetComponent<LaserOnOff>().laserPrtStart;
            }           
            // The end moves a fixed fraction of the remaining distance each frame, so it also
            // keeps following a goal that moves.
            LaserEndL.transform.position = Vector3.Lerp(LaserEndL.transform.position, LaserGoalL.transform.position, Time.deltaTime * speedLaser);
            LaserEndL.transform.LookAt(LaserL.transform);          
            LaserStartL.transform.transform.LookAt(LaserGoalL.transform);
        }
        if (ShootRhigt && LaserGoalR != null)
        {
            if (LaserWiaponR == null)
            {
            LaserWiaponR = Instantiate(Laser);
            LaserStartR = LaserWiaponR.GetComponent<LaserOnOff>().startLaserPos;
            LaserStartR.transform.SetParent(LaserR, false);
            LaserEndR = LaserWiaponR.GetComponent<LaserOnOff>().goalLaserPos;
            LaserEndR.transform.position = LaserR.position;
            LaserStartRPrt = LaserWiaponR.GetComponent<LaserOnOff>().laserPrtStart;
            }          
            LaserEndR.transform.position = Vector3.Lerp(LaserEndR.transform.position, LaserGoalR.transform.position, Time.deltaTime * speedLaser);          
            LaserEndR.transform.LookAt(LaserR.transform);            
            LaserStartR.transform.transform.LookAt(LaserGoalR.transform);
        }



        // On retract the beam start slides toward the goal and the start particles are removed.
        // Within 0.1 units, the weapon is destroyed along with the start object, which now sits
        // under LaserL instead of the weapon.
        if (!ShootLeft &&  LaserWiaponL != null)
        {
            LaserStartL.transform.position = Vector3.Lerp(LaserStartL.transform.position, LaserGoalL.transform.position, Time.deltaTime * speedLaser);
            distanceL = Vector3.Distance(LaserStartL.transform.position, LaserGoalL.transform.position);
            
            Destroy(LaserStartLPrt);
            if(distanceL < 0.1)
            {
            Destroy(LaserWiaponL);
            Destroy(LaserStartL);
            }
        }
        if (!ShootRhigt && LaserWiaponR != null)
        {
            LaserStartR.transform.position = Vector3.Lerp(LaserStartR.transform.position, LaserGoalR.transform.position, Time.deltaTime * speedLaser);
            distanceR = Vector3.Distance(LaserStartR.transform.position, LaserGoalR.transform.position);
            
            Destroy(LaserStartRPrt);
            if (distanceR < 0.1)
            {
                Destroy(LaserWiaponR);
                Destroy(LaserStartR);
            }
        }
        
    }

    private void leftRight()
    {
        Anim.SetFloat("LeftRight", LeftRightRotate);
    }
    /// <summary>
    /// Each flag is cleared before its trigger is set, so one request fires its trigger once.
    /// </summary>
    private void shealdAnimation()
    {
        if (ShealdOn)
        {
            ShealdOn = false;
            Anim.SetTrigger("shealdOn");
  
        }
        if (ShealdOff)
        {
            ShealdOff = false;
            Anim.SetTrigger("shealdOff");
  
        }
        if (ShealdReaction)
        {
            ShealdReaction = false;
            Anim.SetTrigger("shealdOn");
        }
    }
    /// <summary>
    /// Uses the same consume-then-trigger pattern for the three miss reactions.
    /// </summary>
    private void missedDamage()
    {
        if (PlayMissedL)
        {
            PlayMissedL = false;
            Anim.SetTrigger("missedL1");
        }
        if (PlayMissedR)
        {
            PlayMissedR = false;
            Anim.SetTrigger("missedR1");
        }
        if (PlayMissedC)
        {
            PlayMissedC = false;
            Anim.SetTrigger("missedC1");
        }
    }

    /// <summary>
    /// Picks one of three rotations of 0, 1, 2 into k1..k3, so the three values always differ. The
    /// int overload of Random.Range excludes 3, so only cases 0-2 are drawn.
    /// </summary>
    private void RandomForSwich_012()
    {
        int RandomForSwich = Random.Range(0, 3);
        switch (RandomForSwich)
        {
            case 0:
                k1 = 0;k2 = 1;k3 = 2;
                break;
            case 1:
                k1 = 1; k2 = 2; k3 = 0;
                break;
            case 2:
                k1 = 2; k2 = 0; k3 = 1;
                break;
            default:
                k1 = 0; k2 = 1; k3 = 2;
                break;
        }
    }

    /// <summary>
    /// Adding 3 or 6 shifts into the right and center anchor ranges. For example, draws of 1, 0 and
    /// 2 give l = 1,2,0, r = 3,4,5 and c = 8,6,7.
    /// </summary>
    private void randSmokePosition()
    {
        RandomForSwich_012();
        l1 = k1; l2 = k2; l3 = k3;

        RandomForSwich_012();
        r1 = k1+3; r2 = k2+3; r3 = k3+3;

        RandomForSwich_012();
        c1 = k1+6; c2 = k2+6; c3 = k3+6;
    }


    private void woundOn()
    {
        // The counter picks which shuffled anchor gets the next smoke. Once it reaches 3, the
        // request flag stays set and that side spawns no more smoke.
        if (PlayAnimWoundL && CounterSmokeL < 3)
        {
            PlayAnimWoundL = false;
            if (CounterSmokeL == 0)
                l = l1;
            if (CounterSmokeL == 1)
                l = l2;
            if (CounterSmokeL == 2)
                l = l3;

            // Parenting with false keeps the prefab's local offset, so the smoke follows the
            // anchor as the boss moves.
            prtWound = Instantiate(prtSmoke);
            prtWound.transform.SetParent(prtPosSmokePosition[l].transform, false);
            CounterSmokeL++;
        }


        if (PlayAnimWoundR && CounterSmokeR < 3)
        {
            PlayAnimWoundR = false;
            if (CounterSmokeR == 0)
                r = r1;
            if (CounterSmokeR == 1)
                r = r2;
            if (CounterSmokeR == 2)
                r = r3;

            prtWound = Instantiate(prtSmoke);
            prtWound.transform.SetParent(prtPosSmokePosition[r].transform, false);
            CounterSmokeR++;
        }


        if (PlayAnimWoundC && CounterSmokeC < 3)
        {
            PlayAnimWoundC = false;
            if (CounterSmokeC == 0)
                c = c1;
            if (CounterSmokeC == 1)
                c = c2;
            if (CounterSmokeC == 2)
                c = c3;

            prtWound = Instantiate(prtSmoke);
            prtWound.transform.SetParent(prtPosSmokePosition[c].transform, false);
            CounterSmokeC++;
        }
    }


    private void deathTwins()
    {
        // Dead is cleared at once, so the death trigger and the DeD coroutine start only once per
        // request.
        if (Dead)
        {
            int i = Random.Range(0,3);
            Dead = false;
            // Clearing both shoot flags here keeps shootingLaser from building new beams for the
            // dying boss.
            destroyLasers();
            switch (i)
            {
                case 0:
                    Anim.SetTrigger("dead1");
                    break;
                case 1:
                    Anim.SetTrigger("dead2");
                    break;
                case 2:
                    Anim.SetTrigger("dead3");
                    break;
                default:
                    Anim.SetTrigger("dead1");
                    break;

            }
            StartCoroutine("DeD");
        }
    }
    /// <summary>
    /// Waits a random 0.55 to 1.3 seconds, spawns the death effect at the first smoke anchor, then
    /// destroys the whole boss object.
    /// </summary>
    IEnumerator DeD()
    {
        float delay = Random.Range(0.55f, 1.3f);
        yield return new WaitForSeconds(delay);
        GameObject prtExpl = Instantiate(prtDeath);
        prtExpl.transform.position = prtPosSmokePosition[0].transform.position;
        Destroy(gameObject);
    }

    private void destroyLasers()
    {
        // Runs only when at least one weapon exists, and then clears both shoot flags together.
        if (LaserWiaponL != null || LaserWiaponR != null)
        {
            ShootLeft = false;
            ShootRhigt = false;
            Destroy(LaserWiaponL);
            Destroy(LaserWiaponR);
        }
    }

    void Start()
    {
        // The anchor indices must be shuffled before Update handles any wound request.
        randSmokePosition();
    }

    /// <summary>
    /// deathTwins runs before shootingLaser, so a death in this frame clears the shoot flags before
    /// the beams are updated.
    /// </summary>
    void Update()
    {
        leftRight();
        shealdAnimation();
        missedDamage();
        woundOn();
        deathTwins();
        shootingLaser();
    }
}
