/*
 * Event carrying the number of brains granted by one pickup.
 */
using UnityEngine;

public class CollectedBrainsEvent : Cydalor.Core.Event.EventHelper<CollectedBrainsEvent>
{
	public int Amount;
}
