// Stands in for SELVEVIK.Shaders' pixelate effects: the properties the code sets, as shader constants; no compiled pixel shader is set.
using System.Windows;
using System.Windows.Media.Effects;

namespace SELVEVIK.Shaders
{
    /// <summary>
    /// Pixelates the whole input into bricks of BrickSizeX by BrickSizeY (normalised 0..1).
    /// </summary>
    public class PixelateEffect : ShaderEffect
    {
        public static readonly DependencyProperty BrickSizeXProperty = Register("BrickSizeX", 0);
        public static readonly DependencyProperty BrickSizeYProperty = Register("BrickSizeY", 1);

        public double BrickSizeX { get { return (double)GetValue(BrickSizeXProperty); } set { SetValue(BrickSizeXProperty, value); } }
        public double BrickSizeY { get { return (double)GetValue(BrickSizeYProperty); } set { SetValue(BrickSizeYProperty, value); } }

        protected static DependencyProperty Register(string name, int register, System.Type owner = null)
        {
            return DependencyProperty.Register(name, typeof(double), owner ?? typeof(PixelateEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(register)));
        }
    }

    /// <summary>
    /// Pixelates only the rectangle Left..Right, Top..Bottom (normalised 0..1).
    /// </summary>
    public class PixelateRectangleEffect2 : PixelateEffect
    {
        public static readonly DependencyProperty LeftProperty = Register("Left", 2, typeof(PixelateRectangleEffect2));
        public static readonly DependencyProperty RightProperty = Register("Right", 3, typeof(PixelateRectangleEffect2));
        public static readonly DependencyProperty TopProperty = Register("Top", 4, typeof(PixelateRectangleEffect2));
        public static readonly DependencyProperty BottomProperty = Register("Bottom", 5, typeof(PixelateRectangleEffect2));

        public double Left { get { return (double)GetValue(LeftProperty); } set { SetValue(LeftProperty, value); } }
        public double Right { get { return (double)GetValue(RightProperty); } set { SetValue(RightProperty, value); } }
        public double Top { get { return (double)GetValue(TopProperty); } set { SetValue(TopProperty, value); } }
        public double Bottom { get { return (double)GetValue(BottomProperty); } set { SetValue(BottomProperty, value); } }
    }
}
