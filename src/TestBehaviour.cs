using UnityEngine;

using DalreLor.MyCiv;

public class TestBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
        // Logs only when a resource named Aluminium exists under a Resources folder.
        UnityEngine.Object o = Resources.Load("Aluminium");

        if(o != null)
            Debug.Log("object not null");
    }
	

}
