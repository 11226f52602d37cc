public class ObstacleNoTestDeco3x8 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 3,3,8,8.
    /// </summary>
    public ObstacleNoTestDeco3x8() => this.dimensions = new GridDimensions(3, 3, 8, 8);
}
