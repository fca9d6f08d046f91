public enum DrawingType { Stickman, Ice, Key, Leaf }

public enum ToolType { Key }

public enum DrawingSplitMode { None, ByInteractable }

/// <summary>
/// How a line's ribbon spreads: across in the xy plane, along z, or both.
/// </summary>
public enum LineMeshType { XY, XZ, XYZ }

public enum LineDeaths { None }

public enum StickmanType { Friend }

public enum DamageSource { Evil, Generic }

public enum GameAchievement { DefeatEvilInk, SaveFriend }

/// <summary>
/// One value a collectable puzzle piece: one a level before the last.
/// </summary>
public enum PuzzlePieceID { Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8 }
