/*
 * Drives an AI character by giving it a random move direction on a timer and steering it away from
 * edges every frame. Update adds up frame time, and each time the total passes UpdateIntervalTime
 * it calls UpdateAiStatus and then ThoughtShooting; subclasses can override both. AvoidFalling
 * runs every frame after that, probing the ground below with short raycasts against normalMask and
 * turning input.Direction when ground is missing. Init must run before Update, because input and
 * character are used without null checks.
 */
using System;
using UnityEngine;
using HyperCasual;
using HyperCasual.Gameplay.SnowballThrow;

public class AIControllerRandomWalk : AIController
{
    // AI behavior verification interval (seconds)
    public float UpdateIntervalTime { get; set; } = 2f;

    protected AIInputWrapper input;
    protected float timer;
    protected BallHolderController character = null;

    private int normalMask;
    private int fieldMask;

    public virtual void Init(AIInputWrapper input, BallHolderController character, int normalMask, int fieldMask)
    {
        this.input = input;
        this.character = character;

        this.normalMask = normalMask;
        this.fieldMask = fieldMask;

        UpdateIntervalTime = UnityEngine.Random.Range(1f, 2.5f);
    }


    public virtual void Update()
    {
        timer += Time.deltaTime;
        if (timer >= UpdateIntervalTime)
        {
            // Subtracting keeps the overshoot, so a timer of 2.1 against an interval of 2 leaves
            // 0.1 toward the next tick. UpdateAiStatus then draws a fresh interval.
            timer -= UpdateIntervalTime;

            UpdateAiStatus();
            ThoughtShooting();
        }

        AvoidFalling();
    }

    protected virtual void UpdateAiStatus()
    {
        UpdateIntervalTime = UnityEngine.Random.Range(0.7f, 2.5f);
        // A random unit direction on the XZ plane, scaled to a length between 0.2 and 1, so the
        // walking speed varies as well as the heading.
        input.Direction = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)).normalized * UnityEngine.Random.Range(0.2f, 1f);
    }


    protected void AvoidFalling()
    {
        // A zero direction means the character is standing still, so there is no heading to probe
        // along.
        if (input.Direction.magnitude <= 0) return;

        Vector3 direction = input.Direction.normalized;

        // The probe origin sits half a unit up and two units ahead of the character along its
        // movement.
        var pos = input.transform.position + Vector3.up * 0.5f + direction * 2f;

        RaycastHit hitData;

        // Each probe reaches only 1 unit down, so a miss means no normalMask ground close below
        // that point. Only the booleans are used; hitData is overwritten each time.
        bool frontHit = Physics.Raycast(pos + direction * 3f, Vector3.down, out hitData, 1f, normalMask);
        bool leftHit = Physics.Raycast(pos - input.transform.right * 3f, Vector3.down, out hitData, 1f, normalMask);
        bool rightHit = Physics.Raycast(pos + input.transform.right * 3f, Vector3.down, out hitData, 1f, normalMask);

        Debug.DrawLine(pos + direction * 3f, pos + direction * 3f + Vector3.down, Color.red);
        Debug.DrawLine(pos - input.transform.right * 3f, pos - input.transform.right * 3f + Vector3.down, Color.red);
        Debug.DrawLine(pos + input.transform.right * 3f, pos + input.transform.right * 3f + Vector3.down, Color.red);

        // Find tarmac
        if (frontHit == false && leftHit == false && rightHit == false)
        {
            // When all three near probes miss, wider probes with a 10 unit reach look ahead at
            // searchLength and 7 units to each side.
            bool search = Physics.Raycast(pos + direction * searchLength, Vector3.down, out hitData, 10f, normalMask);

            bool searchLeft = Physics.Raycast(pos - input.transform.right * 7f, Vector3.down, out hitData, 10f, normalMask);
            bool searchRight = Physics.Raycast(pos + input.transform.right * 7f, Vector3.down, out hitData, 10f, normalMask);

            if (!search)
            {
                // With no ground ahead, the forward probe grows by 0.16 and the heading turns 50
                // degrees each frame, sweeping until ground appears. Once ground is found,
                // searchLength shrinks by 0.1 per frame but never below 4.
                searchLength += 0.16f;
                input.Direction = Quaternion.Euler(0f, 50f, 0f) * input.Direction;
            }
            else
            {
                searchLength = Mathf.Max(4f, searchLength - 0.1f);
            }

            // This turn applies only when exactly one side probe finds ground. It rotates the
            // heading 5 degrees per frame using the turn field named after that side.
            if (searchLeft ^ searchRight)
            {
                if (searchLeft) input.Direction = leftTurn * input.Direction;
                if (searchRight) input.Direction = rightTurn * input.Direction;
            }

            Debug.DrawLine(pos + direction * searchLength, pos + direction * searchLength + Vector3.down * 10f, Color.black);
            Debug.DrawLine(pos - input.transform.right * 7f, pos - input.transform.right * 7f + Vector3.down * 10f, Color.black);
            Debug.DrawLine(pos + input.transform.right * 7f, pos + input.transform.right * 7f + Vector3.down * 10f, Color.black);

            return;
        }

        // Find taller drops
        if (frontHit == false)
        {
            // The front probe missed but a side probe hit, so the heading becomes perpendicular,
            // on a random side. For example, (1,0,0) with isTurnLeft becomes (0,0,1). Resetting
            // timer delays the next random heading by a full interval.
            bool isTurnLeft = UnityEngine.Random.value < 0.5f;

            var direct = input.Direction;
            var tmp = direct.x;

            direct.x = (isTurnLeft ? -1 : 1) * direct.z;
            direct.z = (isTurnLeft ? 1 : -1) * tmp;

            input.Direction = direct;
            timer = 0f;
        }

        // left or right hit
        if (leftHit ^ rightHit)
        {
            // This 5 degree nudge also runs after the perpendicular turn above whenever exactly
            // one side probe hit.
            if (leftHit == false)
                input.Direction = rightTurn * input.Direction;
            else
                input.Direction = leftTurn * input.Direction;
        }
    }


    protected virtual void ThoughtShooting()
    {
        SnowBall ball = character.heldBall;
        if (ball == null) return;

        // The size threshold is drawn fresh on every check, so a ball between 1 and 2.5 may fire
        // on one tick and not on another.
        if (ball.Size > UnityEngine.Random.Range(1f, 2.5f))
            character.Shoot();
    }

    private readonly Quaternion leftTurn = Quaternion.Euler(0, 5, 0);
    private Quaternion rightTurn = Quaternion.Euler(0, -5, 0);
    /// <summary>
    /// Persists across frames, so the forward search reach carries over between edge encounters.
    /// </summary>
    private float searchLength = 8f;
}
