using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The live character; records its key holds each round and at frame 600 hands them to a new
/// replaying clone.
/// </summary>
public class player : MonoBehaviour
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
    /// Static, shared with nothing in PrefabScript, where each clone has its own.
    /// </summary>
    public static float verticalVelocity;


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

    public static Vector3 playerPos;

    player instance;

    //List of the movement
    public List<MemoryEntry> Memory = new List<MemoryEntry>();

    // The quantity of Dudes
    int numberOfDudes = 1;

    //Character Frame
    int Frame;

    int aDown;
    int aUp;

    int dDown;
    int dUp;

    int wDown;
    int wUp;

    int things;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        anim = GetComponent<Animator>();
        instance = this;
    }

    //Creating a new Dude
    void Update()
    {
        if (Frame == 600)
        {
            // Spawns the clone in lane numberOfDudes at the same x/y start the player returns to.
            GameObject New = Instantiate(Prefab, new Vector3(16f, -13f, numberOfDudes), transform.rotation) as GameObject;
            // Copies the entries into the clone's list before Memory is cleared, so the clone
            // keeps this round's inputs, in order of down as it replays them.
            Memory.Sort((x, y) => x.down.CompareTo(y.down));
            New.GetComponent<PrefabScript>().MemoryClone.AddRange(Memory);
            New.GetComponent<PrefabScript>().zPos = numberOfDudes;
            Memory.RemoveRange(0, Memory.Count);
            numberOfDudes++;
            transform.position = new Vector3(16f, -13f, 0);
            Frame = 0;
            // A hold still pressed at the round change counts from frame 0 of the new round.
            aDown = dDown = wDown = 0;
        }

        //Memory list
        remembering();


        ////DIRECT MOVEMENT
        //walking left or right
        if ((Input.GetKey("a")) || (Input.GetKey("d")))
        {
            inputDirection = 0;
            moveVector = Vector3.zero;
            //Check Input and apply left or right(or 0) movement to inputDirection;
            inputDirection = Input.GetAxis("Horizontal") * speed;

        }
        else
        {
            inputDirection = 0;
            moveVector = new Vector3(0, 0, 0);
        }

        //store players position to the main position
        playerPos = transform.position;

        //MAIN MOVEMENT CONTROLS
        //check if the controller is grounded
        if (Iscontrollergrounded())
        {
            // Only a fall is stopped, so a jump pad's upward speed carries the player off the ground.
            if (verticalVelocity < 0)
                verticalVelocity = 0;
            //check if jumping
            if (Input.GetKeyDown(KeyCode.W) && (!Input.GetKeyDown(KeyCode.A)) && (!Input.GetKeyDown(KeyCode.D)))
            {
                verticalVelocity = jumpForce;
                secondjumpAvail = true;
            }

            //make the movevector
            moveVector.x = inputDirection;

        }
        else
        {
            //check if double jumping
            if (Input.GetKeyDown(KeyCode.W) && secondjumpAvail == true)
            {
                verticalVelocity = jumpForce;
                secondjumpAvail = false;
            }
            //reduce the gravity overtime
            verticalVelocity -= gravity * Time.deltaTime;
            //checking the lastmotion (the last move position)
            moveVector.x = lastMotion.x;

        }

        moveVector.y = verticalVelocity;
        // Overwrites the x chosen above, so airborne x always follows current input rather than
        // lastMotion.
        moveVector = new Vector3(inputDirection, verticalVelocity, 0);
        //Moving the Player
        controller.Move(moveVector * Time.deltaTime);
        //Storing this move vector to maintain speed in mid-air
        lastMotion = moveVector;
    }

    //Main movement controlls
    bool Iscontrollergrounded()
    {
        //Get center of Players Collider
        Vector3 Center1 = controller.bounds.center;
        Vector3 Center2 = controller.bounds.center;

        //Change the center on the X axis left and right
        Center1.x -= controller.bounds.extents.x;
        Center2.x += controller.bounds.extents.x;


        //Cast a ray to where the player is standing
        if (Physics.Raycast(Center1, Vector3.down, controller.height / 2f + 0.1f))
        {
            //Send back true if left of player collider is colliding with something
            return true;
        }
        if (Physics.Raycast(Center2, Vector3.down, controller.height / 2f + 0.1f))
        {
            //Send back true if Right of player collider is colliding with something
            return true;
        }

        //else send back false
        return false;

    }


    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        //When Back and forward is free to move with the player
        if (controller.collisionFlags == CollisionFlags.Sides)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Wall jump: the jump speed carries into the next Update, where moveVector, and
                // with it the push along the wall's normal, is rebuilt from input.
                moveVector = (hit.normal) * speed;
                verticalVelocity = jumpForce;
                secondjumpAvail = true;
            }

        }

        switch (hit.gameObject.tag)
        {
            case ("Coin"):
                Destroy(hit.gameObject);
                break;

            case ("JumpPad"):
                // Double jump strength.
                verticalVelocity = jumpForce * 2;
                break;
        }

    }



    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("MovingPlatform"))
        {
            Debug.Log("OnCollisionEnter");
            // Parenting to the platform makes the player ride along with its motion.
            gameObject.transform.parent = other.gameObject.transform;
        }
    }

    void OnCollisionExit(Collision other)
    {
        if (other.gameObject.tag == "MovingPlatform")
        {
            Debug.Log("OnCollisionExit");
            gameObject.transform.parent = null;
        }
    }

    /// <summary>
    /// Records key holds by frame; must run before Frame++ so down and up use the current frame
    /// number.
    /// </summary>
    void remembering()
    {


        //changing lane
        //back
        if (Input.GetKeyDown(KeyCode.A))
        {
            aDown = Frame;
        }

        if (Input.GetKeyUp(KeyCode.A))
        {
            aUp = Frame;
            MemoryEntry memory = new MemoryEntry();

            //record their behaviours
            memory.button = "a";
            memory.up = aUp;
            memory.down = aDown;

            Memory.Add(memory);
        }

        //forward
        if (Input.GetKeyDown(KeyCode.D))
        {
            dDown = Frame;
        }

        if (Input.GetKeyUp(KeyCode.D))
        {
            dUp = Frame;
            MemoryEntry memory = new MemoryEntry();

            //record their behaviours
            memory.button = "d";
            memory.up = dUp;
            memory.down = dDown;

            Memory.Add(memory);
        }

        //jump
        if (Input.GetKeyDown(KeyCode.W))
        {
            wDown = Frame;
        }

        if (Input.GetKeyUp(KeyCode.W))
        {
            wUp = Frame;
            MemoryEntry memory = new MemoryEntry();

            memory.button = "w";
            memory.up = wUp;
            memory.down = wDown;

            Memory.Add(memory);
        }

        Frame++;
    }
}
