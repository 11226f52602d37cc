public class ObstacleNoTestDeco3x4 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 3,3,4,4.
    /// </summary>
    public ObstacleNoTestDeco3x4() => this.dimensions = new GridDimensions(3, 3, 4, 4);
}
