using System;
using System.Windows.Forms;

namespace QGWinClass.utils
{
    public class PointUtil
    {
        public struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// 鼠标在屏幕上的位置（不依赖user32.dll，Mono下也可用）
        /// </summary>
        public static Boolean GetCursorPos(out POINT point)
        {
            // Always returns true. Cursor.Position is read twice, so X and Y may come from
            // different moments.
            point.X = Cursor.Position.X;
            point.Y = Cursor.Position.Y;
            return true;
        }
    }
}
