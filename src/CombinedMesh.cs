using UnityEngine;

/// <summary>
/// A stickman drawing's lines as one body of ink.
/// </summary>
public class CombinedMesh {
	private Drawing _drawing;
	
	public CombinedMesh(Drawing drawing){
		_drawing = drawing;
	}
	
	/// <summary>
	/// The ink turns black; loading the drawing again brings its own colours back.
	/// </summary>
	public void MakeEvil(){
		foreach(Line l in _drawing.lines)
			l.material.color = Color.black;
	}
}
