using UnityEngine;

namespace LineBreak
{
    /// <summary>
    /// One index range and the line-break class that applies to it.
    /// </summary>
    internal class LineBreakProperties
    {
        /** Start index of the range. */
        public uint start;

        /** End index of the range. */
        public uint end;

        /** Property of the specified range. */
        public LineBreakClass prop;
    }
}
