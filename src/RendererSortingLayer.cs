/*
 * Applies the sorting layer ID and order set in the Inspector to this object's Renderer once, in
 * Awake. Objects without a Renderer are left unchanged.
 */
using UnityEngine;

public class RendererSortingLayer : MonoBehaviour 
{
	#region Variables (public)
	/// <summary>
	/// The layer ID.
	/// </summary>
	public int sortingLayerID;

	/// <summary>
	/// The name of the layer.
	/// </summary>
	public string sortingLayerName;

	/// <summary>
	/// The order layer position.
	/// </summary>
	public int orderInLayer;
	#endregion
	
	#region Methods (private)
	/// <summary>
	/// 	Sets the Renderer Sorting Layer Info.
	/// </summary>
	private void Awake()
	{
		if(GetComponent<Renderer>())
		{
			GetComponent<Renderer>().sortingLayerID = sortingLayerID;
			GetComponent<Renderer>().sortingOrder 	= orderInLayer;
		}
	}
	#endregion
}
