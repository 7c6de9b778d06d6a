using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Replays a recorded list of key presses for one clone, frame by frame, over 600-frame rounds.
/// </summary>
public class PrefabScript : MonoBehaviour
{
    public GameObject Prefab;


    // Character move speed.
    public float speed = 5.0f;
    private float inputDirection;

    // Force applied when the charcter jumps.
    public float jumpForce = 10.0f;


    // Gravity acceleration.
    public float gravity = 30.0f;
    /// <summary>
    /// This clone's own vertical speed.
    /// </summary>
    public float verticalVelocity;


    // Stores the movement per frame.
    private Vector3 moveVector;


    // Stores the last frame's movement offset to maintain speed on the jump.
    private Vector3 lastMotion;


    // Script that allows the character collider to react the game world as if a rigidbody.
    private CharacterController controller;


    // Jumping mechanism.
    private bool secondjumpAvail;

    // Character animator
    private Animator anim;

    /// <summary>
    /// Static, so it holds the position of whichever clone ran Move last.
    /// </summary>
    public static Vector3 playerPos;

    public float zPos;

    /// <summary>
    /// Filled by player when this clone spawns; entries must be in ascending order of down, since
    /// only the entry at index actions is checked each frame.
    /// </summary>
    public List<MemoryEntry> MemoryClone = new List<MemoryEntry>();

    // Character Frame
    private int Frame;

    private int actions;

    private int aActions;
    private int aFrames;

    private int dActions;
    private int dFrames;

    private int wFrames;



    /// <summary>
    /// Held keys being replayed; a and d stay true until their frame countdown reaches zero, w only
    /// on its press frame.
    /// </summary>
    private bool w, a, d;

    // Use this for initialization
    void Start()
    {
        print(MemoryClone.Count);
        controller = GetComponent<CharacterController>();
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Must run before Frame is incremented, so an entry recorded at down frame N fires when
        // Frame equals N.
        LookForChange();

        Frame += 1;
        // At frame 600 the clone goes back to its own lane start and replays from the first entry,
        // so the same inputs loop every round.
        Reset();
        Move();
        moveVector.y = verticalVelocity;
        // Rebuilt from inputDirection, which overrides the x that Move set from lastMotion while
        // airborne.
        moveVector = new Vector3(inputDirection, verticalVelocity, 0);
        //Moving the Player
        controller.Move(moveVector * Time.deltaTime);
        //Storing this move vector to maintain speed in mid-air
        lastMotion = moveVector;
    }


    void Reset()
    {
        if (Frame == 600)
        {
            transform.position = new Vector3(16f, -13f, zPos);
            Frame = 0;
            actions = 0;
        }
    }


    //Main Movement Controls
    bool Iscontrollergrounded()
    {
        //Get center of Players Collider
        Vector3 Center1 = controller.bounds.center;
        // Two rays, one at each side edge, so standing with only one edge on a ledge still counts
        // as grounded.
        Vector3 Center2 = controller.bounds.center;

        //Change the center on the X axis left and right
        Center1.x -= controller.bounds.extents.x;
        // Ray length is half the height plus 0.1 beyond the bounds centre, a small margin for
        // resting contact.
        Center2.x += controller.bounds.extents.x;


        //Cast a ray to where the player is standing
        if (Physics.Raycast(Center1, Vector2.down, controller.height / 2f + 0.1f))
        {
            //Send back true if left of player collider is colliding with something
            return true;
        }
        else if (Physics.Raycast(Center2, Vector2.down, controller.height / 2f + 0.1f))
        {
            //Send back true if Right of player collider is colliding with something
            return true;
        }
        else //else send back false
            return false;

    }

    /// <summary>
    /// With both a and d held, d wins because it is applied last.
    /// </summary>
    void Move()
    {
        //DIRECT MOVEMENT
        //walking left
        if (a)
        {
            //empty the movevector so theres no colliding with the other keys
            moveVector = Vector3.zero;
            //left input
            inputDirection = -1 * speed;
            print("im trying to moove left");

        }

        //walking right
        if (d)
        {
            //empty the movevector so theres no colliding with the other keys
            moveVector = Vector3.zero;
            //right input
            inputDirection = 1 * speed;
            print("im trying to moove right");
        }

        //store players position to the main position
        playerPos = transform.position;

        //MAIN MOVEMENT CONTROLS
        //check if the controller is grounded
        if (Iscontrollergrounded())
        {
            // Resets vertical speed on ground; otherwise gravity would keep building up while
            // standing.
            verticalVelocity = 0;
            //check if jumping
            if (w)
            {
                verticalVelocity = jumpForce;
                // A ground jump enables one extra jump in the air.
                secondjumpAvail = true;
            }

            //make the movevector
            moveVector.x = inputDirection;

        }
        else
        {
            //check if double jumping
            if (w && secondjumpAvail)
            {
                verticalVelocity = jumpForce;
                secondjumpAvail = false;
            }
            //reduce the gravity overtime
            verticalVelocity -= gravity * Time.deltaTime;
            //checking the lastmotion (the last move position)
            moveVector.x = lastMotion.x;

        }
        // Each replayed w press jumps once, on its press frame, as the player's GetKeyDown does.
        w = false;
    }

    /// <summary>
    /// Counts down hold durations; a key whose count is already zero at press (up equal to down) is
    /// released on the next frame.
    /// </summary>
    void LookForChange()
    {
        //a
        if (aFrames != 0)
        {
            aFrames--;
        }
        else if (aFrames == 0 && a == true)
        {

            // Clearing inputDirection on release stops the drift that would otherwise continue.
            inputDirection = 0;
            a = false;
        }

        //d
        if (dFrames != 0)
        {
            dFrames--;
        }
        else if (dFrames == 0 && d == true)
        {

            inputDirection = 0;
            d = false;
        }

        //W
        if (wFrames != 0)
        {
            wFrames--;
        }
        else if (wFrames == 0 && w == true)
        {

            w = false;
        }


        try
        {
            // Indexing happens before the bounds test, so past the last entry the indexer throws
            // and the catch below ends replay for this round.
            while (Frame == MemoryClone[actions].down && actions < MemoryClone.Count)
            {
                if (MemoryClone[actions].button == "a")
                {
                    aFrames = MemoryClone[actions].up - MemoryClone[actions].down;
                    a = true;
                }


                if (MemoryClone[actions].button == "d")
                {
                    dFrames = MemoryClone[actions].up - MemoryClone[actions].down;
                    d = true;
                }

                if (MemoryClone[actions].button == "w")
                {
                    wFrames = MemoryClone[actions].up - MemoryClone[actions].down;
                    w = true;
                }

                actions++;
            }
        }
        catch
        {
            print("Im Out of Actions");
        }


    }
}
