/*
 * Holds the name under which this object is replicated.
 */
using UnityEngine;

public class ReplicatedObject : MonoBehaviour
{
	public string replicationName;
}
