// Stands in for the AutoCAD API (Autodesk.AutoCAD.Colors): an entity's colour as true colour.
namespace Autodesk.AutoCAD.Colors
{
    public sealed class Color
    {
        private Color(System.Drawing.Color value)
        {
            ColorValue = value;
        }

        public System.Drawing.Color ColorValue { get; }

        public static Color FromColor(System.Drawing.Color value) => new Color(value);

        public override string ToString() => $"{ColorValue.R},{ColorValue.G},{ColorValue.B}";
    }
}
