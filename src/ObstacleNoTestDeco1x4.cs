public class ObstacleNoTestDeco1x4 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 1,1,4,4.
    /// </summary>
    public ObstacleNoTestDeco1x4() => this.dimensions = new GridDimensions(1, 1, 4, 4);
}
