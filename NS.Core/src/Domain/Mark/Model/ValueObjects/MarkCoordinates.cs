/*
 * Value object holding a mark's rectangle as four float edges. Rectangle rebuilds an SKRect on
 * each read, and ToString gives the rectangle's midpoint.
 */
using B3.Data.Core.DapperContrib;
using Newtonsoft.Json;
using SkiaSharp;

namespace NS.Core.Domain.Mark.Model.ValueObjects
{
    public class MarkCoordinates
    {
        /// <summary>
        /// Excluded from JSON and marked Computed, so only the four edges are stored. The rectangle
        /// is always derived from them.
        /// </summary>
        [JsonIgnore]
        [Computed]
        public SKRect Rectangle
        {
            get
            {
                return new SKRect(Left, Top, Right, Bottom);
            }
        }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public MarkCoordinates(){ }
        public MarkCoordinates(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }


        /// <summary>
        /// For example, edges 10,20,30,60 give "20x40", the same midpoint text used in mark
        /// friendly IDs.
        /// </summary>
        public override string ToString()
        {
            var rect = this.Rectangle;
            return $"{rect.MidX}x{rect.MidY}";
        }
    }
}
