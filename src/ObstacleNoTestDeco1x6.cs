public class ObstacleNoTestDeco1x6 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 1,1,6,6.
    /// </summary>
    public ObstacleNoTestDeco1x6() => this.dimensions = new GridDimensions(1, 1, 6, 6);
}
