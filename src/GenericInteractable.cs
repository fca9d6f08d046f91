using UnityEngine;

/// <summary>
/// An object that reacts when a drawing of its type touches it.
/// </summary>
public class GenericInteractable : MonoBehaviour {
	public DrawingType drawingType;
	public GameObject interactedBy;
	
	public void Interact(DrawingType type, GameObject drawing){
		if(type == drawingType)
			interactedBy = drawing;
	}
}
