/*
 * A component whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class IndoorInteractionPoint : MonoBehaviour
{
	void Start () {
		
	}
	
	void Update () {
		
	}
}
