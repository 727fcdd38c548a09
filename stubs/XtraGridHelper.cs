// Replaces part of the matching library that the sample imports, which can't be had here.
namespace dataladder.XtraGridHelper
{
    /// <summary>
    /// A grid of values read by row and column, as the sample's PrintTable reads it.
    /// </summary>
    public interface IContainer2CoordsMapper
    {
        int ColumnCount { get; }
        int RecordCount { get; }
        string GetColumnName(int column);
        object GetData(int row, int column);
    }
}
