using UnityEngine;

/// <summary>
/// Marks a button as buying the product purchaseID.
/// </summary>
public class StoreItem : MonoBehaviour
{
    public string purchaseID;
}
