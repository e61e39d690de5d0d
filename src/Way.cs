using UnityEngine;

//checkpoints of a path for enemies to follow
public class Way : MonoBehaviour {
    /// <summary>
    /// Needs at least two points, because arrows aim from each point toward the next one.
    /// </summary>
    public GameObject[] listPoints; //set by level designer
}
