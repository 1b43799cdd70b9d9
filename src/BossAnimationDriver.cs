/*
 * Turns one-shot boolean flags, set by other components such as the boss weapon modules, into boss
 * animator triggers and gun particle spawns. Each Update handles attack flags first, then reaction
 * flags, and clears every flag it acts on, so each request plays once. A separate animator gets a
 * "LeftRight" roll value that follows XDirection up to MaxRoll.
 */
using System;
using UnityEngine;

public class BossAnimationDriver : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    public bool CentralAttack;
    public bool LeftAttack;
    public bool RightAttack;
    public bool WingsOn;

    public bool AnimCenterMiss;
    public bool AnimLeftMiss;
    public bool AnimRightMiss;
    public bool AnimLeftWound;
    public bool AnimRightWound;
    public bool AnimCenterWound;
    public bool ShealdOnAndReaction;
    public bool ShealdOff;
    public bool dead;
    [SerializeField]
    private Animator AnimatorBoss;

    private int _deathVariant;


    /// <summary>
    /// The setter discards any value past MaxRoll in the current direction of travel, so the roll
    /// stops growing rather than being clamped; with XDirection zero, no limit applies.
    /// </summary>
    private float _roll
    {
        get
        {
            return _animator.GetFloat("LeftRight");
        }
        set
        {
            if (_xDirection > 0.0f && value > MaxRoll)
                return;
            else if (_xDirection < 0.0f && value < -MaxRoll)
                return;

            _animator.SetFloat("LeftRight", value);
        }
    }

    /// <summary>
    /// Caps the roll magnitude toward the side of travel; the _roll setter enforces it.
    /// </summary>
    public float MaxRoll = 0.6f;
    private float _xDirection;


    public float XDirection
    {
        set
        {
            _xDirection = value;
        }
        get
        {
            return _xDirection;
        }
    }
    public float speed;
    [SerializeField]
    private GameObject GunCentrallPrt;
    [SerializeField]
    private GameObject GunRightLeftPrt;

    [SerializeField]
    private Transform[] PositionGun;

    #region BossBehavior
    private void BossBehaviour()
    {
        if (AnimCenterWound == true)
        {
            AnimCenterWound = false;
            AnimatorBoss.SetTrigger("CWound");
        }
        if (AnimLeftWound == true)
        {

            AnimLeftWound = false;
            AnimatorBoss.SetTrigger("LWound");
        }
        if (AnimRightWound == true)
        {
            AnimRightWound = false;
            AnimatorBoss.SetTrigger("RWound");
        }
        // A centre miss clears pending left and right misses, and a left miss clears a right one,
        // so at most one miss trigger fires per frame, with the centre taking priority.
        if (AnimCenterMiss == true)
        {
            AnimCenterMiss = false;
            AnimLeftMiss = false;
            AnimRightMiss = false;
            AnimatorBoss.SetTrigger("missedC1");

        }
        if (AnimLeftMiss == true)
        {
            AnimLeftMiss = false;
            AnimRightMiss = false;
            AnimatorBoss.SetTrigger("missedL1");

        }
        if (AnimRightMiss == true)
        {

            AnimRightMiss = false;
            AnimatorBoss.SetTrigger("missedR1");
        }
        if (ShealdOnAndReaction == true)
        {
            ShealdOnAndReaction = false;
            AnimatorBoss.SetTrigger("shealdOn");
        }
        if (ShealdOff == true)
        {
            ShealdOff = false;
            AnimatorBoss.SetTrigger("shealdOff");
        }
        if (dead == true)
        {
            // Integer Random.Range excludes 3, so variants 0 to 2 pick dead1 to dead3.
            _deathVariant = UnityEngine.Random.Range(0, 3);
            dead = false;
            switch (_deathVariant)
            {
                case 0:
                    {
                        AnimatorBoss.SetTrigger("dead1");
                    }
                    break;
                case 1:
                    {
                        AnimatorBoss.SetTrigger("dead2");
                    }
                    break;
                case 2:
                    {
                        AnimatorBoss.SetTrigger("dead3");
                    }
                    break;
                default:
                    {
                        AnimatorBoss.SetTrigger("dead2");
                    }
                    break;
            }
        }
    }

    #endregion
    #region shootBoss
    /// <summary>
    /// PositionGun holds the centre gun at index 0, right at 1 and left at 2, so the array needs at
    /// least three entries.
    /// </summary>
    private void shootCentral()
    {
        GameObject prt = Instantiate(GunCentrallPrt);
        prt.transform.position = PositionGun[0].position;
        prt.transform.rotation = PositionGun[0].rotation;

    }
    private void shootLeft()
    {
        GameObject prt = Instantiate(GunRightLeftPrt);
        prt.transform.position = PositionGun[2].position;
        prt.transform.rotation = PositionGun[2].rotation;
    }
    private void shootRight()
    {
        GameObject prt = Instantiate(GunRightLeftPrt);
        prt.transform.position = PositionGun[1].position;
        prt.transform.rotation = PositionGun[1].rotation;
    }
    /// <summary>
    /// Each attack flag spawns its particle prefab once, and WingsOn raises the GunOn trigger.
    /// </summary>
    private void attack()
    {
        if (CentralAttack == true)
        {
            CentralAttack = false;
            shootCentral();
        }
        if (LeftAttack == true)
        {
            LeftAttack = false;
            shootLeft();
        }
        if (RightAttack == true)
        {
            RightAttack = false;
            shootRight();
        }
        if (WingsOn == true)
        {
            WingsOn = false;

            AnimatorBoss.SetTrigger("GunOn");

        }
    }

    #endregion
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
     
        // The roll grows by frame time toward the side of travel, reaching the default MaxRoll of
        // 0.6 in about 0.6 seconds; with no direction, it decays while above 0.2.
        if (_xDirection > 0)
        {
            _roll += Time.deltaTime;
        }
        else if (_xDirection < 0)
        {
            _roll -= Time.deltaTime;
        }
        else if (_roll > 0.2f)
        {
            _roll -= Time.deltaTime;
        }
        else if (_roll < 0.2f)
        {
            _roll = Time.deltaTime;
        }
        attack();
        BossBehaviour();
    }
}
