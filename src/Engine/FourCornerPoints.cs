/*
 * Keeps a four-sided shape as four separate corner points, so the left and right edges can differ
 * in height and the top and bottom in width. Edge and size changes edit the corners in place and
 * then call Normalize. Corner index 0 to 3 runs top-left, top-right, bottom-right, bottom-left,
 * the same order the first constructor takes.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System.Reflection;
using Utilities;

namespace Engine
{
    [Obfuscation(ApplyToMembers = false)]
    public struct FourCornerPoints
    {
        public enum ResizeAnchor { Bottom, Centre, Top }
        [Obfuscation]
        public Vector2 TopLeft;
        [Obfuscation]
        public Vector2 TopRight;
        [Obfuscation]
        public Vector2 BottomRight;
        [Obfuscation]
        public Vector2 BottomLeft;

        /// <summary>
        /// Widths and heights are worked out from the corners and kept out of Newtonsoft.Json
        /// output, so the four corner fields hold all the state.
        /// </summary>
        [JsonIgnore]
        public float TopWidth => TopRight.X - TopLeft.X;
        [JsonIgnore]
        public float BottomWidth => BottomRight.X - BottomLeft.X;
        [JsonIgnore]
        public float LeftHeight => BottomLeft.Y - TopLeft.Y;
        [JsonIgnore]
        public float RightHeight => BottomRight.Y - TopRight.Y;

        public FourCornerPoints(in Vector2 topLeft, in Vector2 topRight, in Vector2 bottomRight, in Vector2 bottomLeft)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomRight = bottomRight;
            BottomLeft = bottomLeft;
        }
        /// <summary>
        /// The bottom corners reuse the X values of the top corners built just before them, so the
        /// result is an axis-aligned rectangle.
        /// </summary>
        public FourCornerPoints(in Dimension dims)
        {
            TopLeft = new Vector2(dims.X, dims.Y);
            TopRight = new Vector2(dims.Right, dims.Y);
            BottomRight = new Vector2(TopRight.X, dims.Bottom);
            BottomLeft = new Vector2(dims.X, BottomRight.Y);
        }
        public FourCornerPoints(in FourCornerPoints cp)
        {
            TopLeft = cp.TopLeft;
            TopRight = cp.TopRight;
            BottomRight = cp.BottomRight;
            BottomLeft = cp.BottomLeft;
        }

        public Vector2 GetCorner(int index) {
            switch (index) {
                case 0: return TopLeft;
                case 1: return TopRight;
                case 2: return BottomRight;
                case 3: return BottomLeft;
                // An index outside 0 to 3 calls Log2.LogNoteD and returns the zero vector rather
                // than throwing.
                default: Log2.LogNoteD(null); return default;
            }
        }

        public void Translate(in Vector2 v){
            TopLeft += v;
            TopRight += v;
            BottomRight += v;
            BottomLeft += v;
        }

        /// <summary>
        /// Each width or height property is read before its corner is written, so each line adds
        /// dims.W or dims.H to the current size; for example, TopLeft.X 0, TopRight.X 10 and W 5
        /// give TopRight.X 15. Only the right and bottom corners grow, and then the whole shape
        /// moves by dims.X and dims.Y.
        /// </summary>
        public void SetSize(in Dimension dims) {
            TopRight.X = TopLeft.X + TopWidth + dims.W;
            BottomRight.X = BottomLeft.X + BottomWidth + dims.W;
            BottomLeft.Y = TopLeft.Y + LeftHeight + dims.H;
            BottomRight.Y = TopRight.Y + RightHeight + dims.H;
            Normalize();
            Translate(new Vector2(dims.X, dims.Y));
        }

        public void ShiftLeftEdge(in Vector2 v){
            TopLeft += v;
            BottomLeft += v;
            Normalize();
        }

        public void ShiftRightEdge(in Vector2 v){
            TopRight += v;
            BottomRight += v;
            Normalize();
        }

        /// <summary>
        /// multHeight is the share of the current left height to remove: Bottom moves the bottom
        /// corner up, Top moves the top corner down, and Centre or any other value splits the
        /// change between them. For height 20 and 0.25, trans is 5 and the height becomes 15; a
        /// negative value grows the edge, and a value above 1 inverts it.
        /// </summary>
        public void ResizeLeftHeight(float multHeight, ResizeAnchor ctr) {
            float trans = (BottomLeft.Y - TopLeft.Y) * multHeight;
            switch (ctr) {
                case ResizeAnchor.Bottom:
                    BottomLeft.Y -= trans;
                    break;
                case ResizeAnchor.Top:
                    TopLeft.Y += trans;
                    break;
                default:
                    float halfTrans = trans / 2f;
                    TopLeft.Y += halfTrans;
                    BottomLeft.Y -= halfTrans;
                    break;
            }
            Normalize();
        }

        /// <summary>
        /// Mirrors ResizeLeftHeight on the right edge.
        /// </summary>
        public void ResizeRightHeight(float multHeight, ResizeAnchor ctr) {
            float trans = (BottomRight.Y - TopRight.Y) * multHeight;
            switch (ctr) {
                case ResizeAnchor.Bottom:
                    BottomRight.Y -= trans;
                    break;
                case ResizeAnchor.Top:
                    TopRight.Y += trans;
                    break;
                default:
                    float halfTrans = trans / 2f;
                    TopRight.Y += halfTrans;
                    BottomRight.Y -= halfTrans;
                    break;
            }
            Normalize();
        }

        /// <summary>
        /// It acts on an axis only when both opposite sides are inverted (left strictly, right
        /// inverted or flat), and it passes each corner pair to MathUtil.A; a shape with only one
        /// inverted side is left unchanged.
        /// </summary>
        public void Normalize() {
            if (BottomLeft.Y < TopLeft.Y && BottomRight.Y <= TopRight.Y) {
                MathUtil.A(ref BottomLeft.Y, ref TopLeft.Y);
                MathUtil.A(ref BottomRight.Y, ref TopRight.Y);
            }
            if (TopRight.X < TopLeft.X && BottomRight.X <= BottomLeft.X) {
                MathUtil.A(ref TopRight.X, ref TopLeft.X);
                MathUtil.A(ref BottomRight.X, ref BottomLeft.X);
            }
        }

        #region --- OPERATORS ---
        /// <summary>
        /// Works on a copy, so the left operand stays unchanged.
        /// </summary>
        public static FourCornerPoints operator +(in FourCornerPoints cp, in Dimension d){
            FourCornerPoints f = new FourCornerPoints(in cp);
            f.SetSize(in d);
            return f;
        }
        #endregion
        #region --- METHODS: STRING ---
        public override string ToString()
        {
            return $"{TopLeft}, {TopRight}, {BottomRight}, {BottomLeft}";
        }
        #endregion
    }
}
