/*
 * Holds the player's chosen character, pogo and three accessories, and loads each prefab from
 * Resources on demand. SetItem sorts an unlockable into the matching field by its runtime type
 * and, for accessories, by slot.
 */
using UnityEngine;

public class PlayerDefinition
{
    public IUnlockable player;
    public IUnlockable pogo;
    public IUnlockable hat;
    public IUnlockable goggles;
    public IUnlockable backpack;

    /// <summary>
    /// With an Id of 7 and a prefab name of Runner, this loads
    /// "Prefabs/Unlockables/Players/7/Runner". Resources.Load returns null when nothing exists at
    /// that path.
    /// </summary>
    public GameObject playerPrefab { get { return Resources.Load<GameObject>(string.Format("Prefabs/Unlockables/Players/{0}/{1}", player.Id, player.PrefabName)); } }
    public GameObject pogoPrefab { get { return Resources.Load<GameObject>(string.Format("Prefabs/Unlockables/Pogos/{0}", pogo.PrefabName)); } }
    /// <summary>
    /// Accessory paths include the player's Id, so the same hat loads a different asset for each
    /// character. An empty accessory slot yields null without touching Resources.
    /// </summary>
    public GameObject hatPrefab { get { return hat == null ? null : Resources.Load<GameObject>(string.Format("Prefabs/Unlockables/Players/{0}/Accessories/Hats/{1}", player.Id, hat.PrefabName)); } }
    public GameObject gogglesPrefab { get { return goggles == null ? null : Resources.Load<GameObject>(string.Format("Prefabs/Unlockables/Players/{0}/Accessories/Googles/{1}", player.Id, goggles.PrefabName)); } }
    public GameObject backpackPrefab { get { return backpack == null ? null : Resources.Load<GameObject>(string.Format("Prefabs/Unlockables/Players/{0}/Accessories/BackPacks/{1}", player.Id, backpack.PrefabName)); } }

    /// <summary>
    /// The type checks run in order and the first match wins. A null value or an unrecognised type
    /// leaves every field unchanged.
    /// </summary>
    public void SetItem(IUnlockable unlockable)
    {
        UnlockablePlayer newPlayer = unlockable as UnlockablePlayer;

        if (newPlayer != null)
        {
            player = newPlayer;
            return;
        }

        UnlockablePogo newPogo = unlockable as UnlockablePogo;

        if (newPogo != null)
        {
            pogo = newPogo;
            return;
        }

        UnlockableAccessory newAccessory = unlockable as UnlockableAccessory;

        if (newAccessory != null)
        {
            // An accessory whose slot is none of these three is ignored.
            if (newAccessory.Slot == AccessorySlot.Backpack)
            {
                backpack = newAccessory;
            }
            else if (newAccessory.Slot == AccessorySlot.Hat)
            {
                hat = newAccessory;
            }
            else if (newAccessory.Slot == AccessorySlot.Eyeware)
            {
                goggles = newAccessory;
            }
        }
    }
}
