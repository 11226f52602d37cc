/// <summary>
/// Axis counts for Entity.FaceTarget, cast to int. FACE_ABSOLUTE faces the target along whichever
/// axis dominates (4 axes).
/// </summary>
public enum FaceMode { FACE_ABSOLUTE = 4 }
