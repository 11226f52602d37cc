using Rewired;

namespace Rewired
{
    /// <summary>
    /// A template for a flight pedals input source.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {

        /// <summary>
        /// Left pedal.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }

        /// <summary>
        /// Right pedal.
        /// </summary>
        IControllerTemplateAxis rightPedal { get; }

        /// <summary>
        /// Slide.
        /// </summary>
        IControllerTemplateAxis slide { get; }
    }
}

    /// <summary>
    /// Tests a grid cell at row and col with optional offsets and counts.
    /// </summary>
    public interface ITest<TGrid, TType> where TGrid : IGrid<TType> {
        bool Test(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0);
    }
