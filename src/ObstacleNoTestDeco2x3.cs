public class ObstacleNoTestDeco2x3 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 2,2,3,3.
    /// </summary>
    public ObstacleNoTestDeco2x3() => this.dimensions = new GridDimensions(2, 2, 3, 3);
}
