using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; attaching it adds no behaviour of its own.
/// </summary>
public class Builder : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
