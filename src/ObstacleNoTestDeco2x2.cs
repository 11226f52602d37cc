public class ObstacleNoTestDeco2x2 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 2,2,2,2.
    /// </summary>
    public ObstacleNoTestDeco2x2() => this.dimensions = new GridDimensions(2, 2, 2, 2);
}
