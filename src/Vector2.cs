namespace TrajectoryAlgorithms
{
    /// <summary>
    /// A point or offset in the product's frame, in doubles. X grows rightward and Y downward.
    /// </summary>
    public struct Vector2
    {
        public double X, Y;
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator /(Vector2 a, double d) => new Vector2(a.X / d, a.Y / d);
        public static double DotProduct(Vector2 a, Vector2 b) => a.X * b.X + a.Y * b.Y;
    }
}
