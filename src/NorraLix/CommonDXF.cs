/*
 * Holds two DXF entity type names as shared string constants.
 */
namespace NorraLix
{
    public class CommonDXF
    {
        public const string DxfPolyline = "LWPolyline";
        public const string DxfBlock = "Insert";
    }
}
