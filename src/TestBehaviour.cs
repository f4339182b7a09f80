/*
 * Loads the "Aluminium" resource at start and logs a message when it exists.
 */
using UnityEngine;

using DalreLor.MyCiv;

public class TestBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
        UnityEngine.Object resource = Resources.Load("Aluminium");

        if(resource != null)
            Debug.Log("object not null");
    }
	

}
