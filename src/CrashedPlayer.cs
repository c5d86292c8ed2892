/*
 * Drives the ragdoll when the player crashes. The player's velocity is passed to the pogo as an
 * impulse and to the ragdoll at ten times its size. Every child joint is made unbreakable for 0.1
 * s, then a coroutine restores the break limits saved in two dictionaries. A head animation group
 * is chosen from the crash reason, and the crash position is kept for later lookups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrashedPlayer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake becomes the one returned here.
    /// </summary>
    public static CrashedPlayer Main;

    public Rigidbody ragdollRigidBody;
    public HeadAnimationGroup crashHeadAnimations = new HeadAnimationGroup();
    public HeadAnimationGroup landInHoleHeadAnimations = new HeadAnimationGroup();
    public PlayerHead playerHead;

    /// <summary>
    /// Keyed by joint. Each crash overwrites the entry for every joint found, and entries are never
    /// removed.
    /// </summary>
    Dictionary<Joint, float> mBreakForces = new Dictionary<Joint, float>();
    Dictionary<Joint, float> mBreakTorques = new Dictionary<Joint, float>();

    Vector3 crashedPosition;

    void Awake()
    {
        Main = this;
    }

    /// <summary>
    /// Freezes every child rigidbody by making it kinematic. SetActive below undoes this.
    /// </summary>
    public void SetInactive()
    {
        Rigidbody[] rbs = gameObject.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rb in rbs)
        {
            rb.isKinematic = true;
        }
    }

    public void SetActive()
    {
        Rigidbody[] rbs = gameObject.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rb in rbs)
        {
            rb.isKinematic = false;
        }
    }

    public void CrashWithVelocity(Player player, Pogo pogo, CrashReason reason)
    {
        Logger.Log("[CrashedPlayer] Player Crashed. Reason: " + reason);

        var velocity = player.GetVelocity();
        crashedPosition = player.transform.position;

        // The pogo gets the raw velocity as an impulse. The ragdoll gets ten times that, so a
        // velocity of (2, 3, 0) pushes it by (20, 30, 0).
        pogo.pogoBody.GetComponent<Rigidbody>().AddForce(velocity, ForceMode.Impulse);

        ragdollRigidBody.AddForce(velocity * 10, ForceMode.Impulse);

        Joint[] joints = GetComponentsInChildren<Joint>();

        // Joints are made unbreakable while the crash impulse hits, so the ragdoll doesn't tear
        // apart on the first frame; original break force and torque are stored first.
        foreach (Joint joint in joints)
        {
            mBreakForces[joint] = joint.breakForce;
            mBreakTorques[joint] = joint.breakTorque;
            joint.breakForce = Mathf.Infinity;
            joint.breakTorque = Mathf.Infinity;
        }

        // Only a fall down a hole uses the landing animations. Every other reason plays the crash
        // set.
        if (reason == CrashReason.FallDownHole)
        {
            playerHead.StartPlayingAnimationGroup(landInHoleHeadAnimations);
        }
        else
        {
            playerHead.StartPlayingAnimationGroup(crashHeadAnimations);
        }
       

        StartCoroutine(RevertBreakForces());
    }

    /// <summary>
    /// Restores the limits that were saved for each joint, 0.1 s after the crash impulse.
    /// </summary>
    public IEnumerator RevertBreakForces()
    {
        yield return new WaitForSeconds(0.1f);

        foreach (var entry in mBreakForces)
        {
            entry.Key.breakForce = entry.Value;
            entry.Key.breakTorque = mBreakTorques[entry.Key];
        }
    }

    /// <summary>
    /// Returns the zero vector until the first crash.
    /// </summary>
    public Vector3 GetCrashedPosition()
    {
        return crashedPosition;
    }
}
