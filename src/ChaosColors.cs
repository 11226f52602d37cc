/// <summary>
/// Palette indices of the shared palette shader (_PaletteIndex), cast to int, e.g. for
/// EnemyFireball.SetColor. Blue is the water palette, as in Enemy.elementToPalette.
/// </summary>
public enum ChaosColors { BLUE = 4 }
