public class ObstacleNoTestDeco1x2 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 1,1,2,2.
    /// </summary>
    public ObstacleNoTestDeco1x2() => this.dimensions = new GridDimensions(1, 1, 2, 2);
}
