/*
 * Tags an accessory object with the slot it fills on the player.
 */
using UnityEngine;

public class Accessory : MonoBehaviour
{
    public AccessorySlot slot;
}
