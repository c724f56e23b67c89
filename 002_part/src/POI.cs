/*
 * Serializable record pairing a topic with a road block index and a branch flag.
 */
using UnityEngine;

[System.Serializable]
public class POI  {
	public string topic;
	
	public int roadBlockIndex = 0;
	
	public bool isBranch = false;
}
