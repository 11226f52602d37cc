/*
 * An empty component whose constructor, Start and Update all do nothing.
 */
using UnityEngine;

public class Palletizer : MonoBehaviour
{	
	public Palletizer ()
	{
	}

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
