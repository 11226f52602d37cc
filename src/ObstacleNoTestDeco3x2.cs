public class ObstacleNoTestDeco3x2 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 3,3,2,2.
    /// </summary>
    public ObstacleNoTestDeco3x2() => this.dimensions = new GridDimensions(3, 3, 2, 2);
}
