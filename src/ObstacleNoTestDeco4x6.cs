public class ObstacleNoTestDeco4x6 : ObstacleNoTestDeco
{
    /// <summary>
    /// Obstacle marker without placement tests, with dimensions 4,4,6,6.
    /// </summary>
    public ObstacleNoTestDeco4x6() => this.dimensions = new GridDimensions(4, 4, 6, 6);
}
