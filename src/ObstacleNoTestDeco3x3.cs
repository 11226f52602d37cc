public class ObstacleNoTestDeco3x3 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 3,3,3,3.
    /// </summary>
    public ObstacleNoTestDeco3x3() => this.dimensions = new GridDimensions(3, 3, 3, 3);
}
