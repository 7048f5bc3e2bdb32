/*
 * Shape option enums for polygon presets, gradient kind and axis, fill type and shape type. In
 * each one the first member, such as Custom or None, is the zero default.
 */
namespace Shapes2D
{
	public enum PolygonPreset { Custom, Triangle, Diamond, Pentagon, Hexagon, Heptagon, Octagon, Nonagon, Decagon, Hendecagon, Dodecagon, Star, Arrow }
	public enum GradientType { Linear, Cylindrical, Radial }
	public enum GradientAxis { Horizontal, Vertical }
	public enum FillType { None, MatchOutlineColor, SolidColor, Gradient, Grid, CheckerBoard, Stripes, Texture }
	public enum ShapeType { Ellipse, Polygon, Rectangle, Triangle, Path }
}
