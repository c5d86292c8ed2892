/*
 * Spawns an accessory clone and attaches it to a given rigidbody in one of three ways. If the
 * clone has joints and is not a backpack, those joints connect to the body. If it is a backpack
 * and the backpack singleton has an attach joint, that joint connects instead. Otherwise the clone
 * is made kinematic and parented to the body.
 */
using UnityEngine;

public class AccessorySpawnPoint : SpawnPoint
{
    public bool isBackPack;

    public GameObject Spawn(GameObject go, Rigidbody attachedBody)
    {
        GameObject clone = Spawn(go);

        // Clones without joints, and backpacks whose attach joint is null, both fall through to
        // the parenting branch.
        Joint[] joints = clone.GetComponentsInChildren<Joint>();
        if (joints != null && joints.Length > 0 && !isBackPack)
        {
            foreach (Joint joint in joints)
            {
                joint.connectedBody = attachedBody;
                joint.autoConfigureConnectedAnchor = true;
            }
            // The clone is toggled off and on so its components go through disable and enable with
            // the new connected body in place.
            clone.SetActive(false);
            clone.SetActive(true);
        }
        else if (isBackPack && BackPack.Main.playerAttachJoint != null)
        {
            // This changes the joint held by the backpack singleton, not a joint on the clone.
            BackPack.Main.playerAttachJoint.connectedBody = attachedBody;
            BackPack.Main.playerAttachJoint.autoConfigureConnectedAnchor = true;
        }
        else
        {
            // The clone is moved to this spawn point's position after parenting, not to the body's
            // position.
            Rigidbody rigidbody = clone.GetComponentInChildren<Rigidbody>();

            if (rigidbody != null)
            {
                rigidbody.isKinematic = true;
            }

            clone.transform.SetParent(attachedBody.transform);
            clone.transform.position = transform.position;
        }

        return clone;
    }
}
