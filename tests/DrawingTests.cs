/*
 * Tests the ice, leaf and key drawings over a water box spanning x −3 to −1 and an ink box
 * spanning x 1 to 3, both at y −1.5 to −0.5, registered with Liquids. Each test places colliders,
 * starts a drawing, passes pointer positions to Hold and Stroke as x, y pairs and advances time.
 * It then checks the resulting lines, layers, tree state and saved data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class DrawingTests : Level {
	BoxCollider water, ink;

	public DrawingTests(){
		water = Box(new Vector3(-2, -1, 0), new Vector3(2, 1, 1), 0);
		ink = Box(new Vector3(2, -1, 0), new Vector3(2, 1, 1), 0);
		Liquids.instance.water = new Collider[]{ water };
		Liquids.instance.ink = new Collider[]{ ink };
	}

	[Fact]
	public void IceStrokeFreezesWaterIcesObjectsAndSteamsInk(){
		// The iceable box covers x −0.5 to 0.5 under the middle of the stroke, five units behind
		// the liquids.
		IceableBounds iceable = Box(new Vector3(0, -0.6f, 5), Vector3.one, 0).gameObject.AddComponent<IceableBounds>();
		IceDrawing ice = Draw<IceDrawing>();
		Hold(-3, -0.6f);
		Assert.Equal(LayerConstants.DrawOnTop, ice.gameObject.layer);
		// With Hold's point at x −3, the five points from −3 to −1 lie inside the water box, which
		// gives the saved water line exactly those x values; points 1 to 3 cross the ink box.
		Stroke(-2.5f, -0.6f, -2, -0.6f, -1.5f, -0.6f, -1, -0.6f, -0.5f, -0.6f, 0, -0.6f, 0.5f, -0.6f, 1, -0.6f, 1.5f, -0.6f, 2, -0.6f, 2.5f, -0.6f, 3, -0.6f);

		Assert.True(ice.completed);
		Assert.Equal(LayerConstants.Default, ice.gameObject.layer);
		Assert.True(iceable.iced);
		Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.name == "steam"));
		DrawingData data = ice.GetDrawingData();
		Assert.Equal(DrawingType.Ice, data.type);
		LineData waterLine = Assert.Single(data.lines);
		Assert.Equal(8, waterLine.thickness);
		Assert.Equal("-3.0 -2.5 -2.0 -1.5 -1.0", string.Join(" ", waterLine.points.Select(p => p.x.ToString("F1"))));
		Assert.IsType<IceDrawing>(DrawingManager.instance.currentDrawing);
		Assert.NotSame(ice, DrawingManager.instance.currentDrawing);

		// After 1.6 seconds the lines are gone but the ice object survives, unlike the case with
		// no water.
		Frames(1.6f);
		Assert.Empty(ice.lines);
		Assert.Equal(1, Object.FindObjectsOfType<Transform>().Count(t => t.name == "steam"));
		Assert.Equal(new Color(0.49f, 0, 1).ToString(), ice.waterMaterial.color.ToString());
		Assert.True(ice);
	}

	[Fact]
	public void IceWithoutWaterFadesAndIsDestroyed(){
		IceDrawing ice = Draw<IceDrawing>();
		Stroke(-3, 3, 0, 3, 3, 3);
		Assert.Single(ice.lines);
		Frames(1.6f);
		Assert.False(ice);
	}

	[Fact]
	public void IceOnNoDrawIsRejectedAndOnTerrainLandsOnIt(){
		Box(new Vector3(0, 3, 0), new Vector3(2, 2, 1), LayerConstants.NoDraw);
		Box(new Vector3(3, 3, 0), new Vector3(2, 2, 1), LayerConstants.Terrain);
		IceDrawing ice = Draw<IceDrawing>();
		Stroke(-3, 3, 0, 3, 3, 3);
		// The middle point, over the NoDraw box, is dropped; the free point sits at z −10, and the
		// one over the terrain at −0.5, that box's front face.
		Assert.Equal("(-3.00, 3.00, -10.00) (3.00, 3.00, -0.50)", string.Join(" ", ice.lines[0].abstractPoints));
	}

	[Fact]
	public void IceSavedAndLoaded(){
		IceDrawing ice = Draw<IceDrawing>();
		Stroke(-3, -0.6f, -2, -0.6f, -1, -0.6f);
		DrawingData data = ice.GetDrawingData();

		IceDrawing loaded = new GameObject().AddComponent<IceDrawing>();
		Assert.True(loaded.LoadDrawing(data));
		Assert.True(loaded.completed);
		LineData line = Assert.Single(loaded.GetDrawingData().lines);
		Assert.Equal(data.lines[0].points, line.points);
		Assert.Equal(data.lines[0].zIndex, line.zIndex);

		IceDrawing empty = new GameObject().AddComponent<IceDrawing>();
		// Emptying the only line's points makes loading fail, as does an empty line list, yet the
		// drawing still counts as completed.
		data.lines[0].points.Clear();
		Assert.False(empty.LoadDrawing(data));
		Assert.False(empty.LoadDrawing(new DrawingData{ lines = new List<LineData>() }));
		Assert.True(empty.completed);
	}

	TreeBehavior Tree(float x, string name = "tree"){
		GameObject body = new GameObject(name){ tag = "TreeBody" };
		TreeBehavior tree = Box(new Vector3(x, 0, 0), new Vector3(2, 4, 1), LayerConstants.Trees, body).gameObject.AddComponent<TreeBehavior>();
		tree.leafLengthNeeded = 1;
		return tree;
	}

	[Fact]
	public void LeavesOnATrunkGrowTheTreeAndFreeLeavesInteractAndDecay(){
		TreeBehavior tree = Tree(0);
		GenericInteractable leaves = DrawingManager.instance.leaves.AddComponent<GenericInteractable>();
		leaves.drawingType = DrawingType.Leaf;
		LeafDrawing leaf = Draw<LeafDrawing>();
		// The first four points run from y −0.8 to 0.7 on the trunk, giving the leaf length of
		// 1.5; the move to x 3 starts a second line that begins at (0, 0.7), z −0.7.
		Stroke(0, -0.8f, 0, -0.3f, 0, 0.2f, 0, 0.7f, 3, 0.7f, 3, 1.7f);

		Assert.True(tree.leavesOnTrunk);
		Assert.Equal(1.5f, tree.leafLength, 3);
		Assert.Equal(2, leaf.lines.Count);
		Assert.Equal("(0.00, 0.70, -0.70)", leaf.lines[1].abstractPoints[0].ToString());
		Assert.Same(leaf.gameObject, leaves.interactedBy);
		Frames(1);
		Assert.True(tree.glow > 0);
		Frames(1.1f);
		Assert.Same(tree.transform.parent.gameObject, Assert.Single(leaf.lines).interactionGameObject);
	}

	[Fact]
	public void LeavesKeepTheirTreeUntilAnotherIsTwiceAsCentral(){
		Tree(0);
		Tree(1.5f);
		LeafDrawing leaf = Draw<LeafDrawing>();
		// At x 0.9 the pointer is 0.9 from the first trunk's centre and 0.6 from the second's, and
		// one line remains; at 1.4 the offsets are 1.4 and 0.1, and a second line begins.
		Hold(0, 0);
		Hold(0.9f, 0);
		Assert.Single(leaf.lines);
		Hold(1.4f, 0);
		Assert.Equal(2, leaf.lines.Count);
	}

	[Fact]
	public void LeavesLoadedAndAssignedToATree(){
		TreeBehavior tree = Tree(0);
		LeafDrawing leaf = new GameObject().AddComponent<LeafDrawing>();
		leaf.transform.parent = tree.transform.parent;
		// Each loaded line is one unit long, so loading under the tree's body gives a leaf length
		// of 2, and assigning the tree again adds 2 more.
		leaf.LoadDrawing(new DrawingData{ lines = new List<LineData>{ LineOf(Color.white, 0, 0, 0, 1), LineOf(Color.white, 0, 0, 1, 0) } }, true);
		Assert.Equal(2, tree.leafLength);

		leaf.transform.parent = null;
		leaf.CompleteAndAssignTree(tree);
		Assert.True(leaf.completed);
		Assert.Equal(4, tree.leafLength);
		Assert.Equal(1, tree.glow);
		Assert.Same(tree.transform.parent, leaf.transform.parent);
	}

	[Fact]
	public void KeyStrokeGivesAYellowKey(){
		KeyDrawing key = Draw<KeyDrawing>();
		Stroke(0, 0, 1, 0);
		Assert.Equal(ToolType.Key, key.toolType);
		Assert.Equal(EpicColors.Yellow, key.lines[0].material.color);
		Assert.IsType<KeyDrawing>(DrawingManager.instance.currentDrawing);
		Assert.Equal("Key", DrawingManager.instance.currentDrawing.name);
	}
}
