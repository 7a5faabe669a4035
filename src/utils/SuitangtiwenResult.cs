using System;

namespace QGWinClass.utils
{
    /// <summary>
    /// 随堂提问结果页的显示状态
    /// </summary>
    public class SuitangtiwenResult
    {
        /// <summary>
        /// Plain state holder. Nothing here checks whether NeedShowTime has passed since ShowTime.
        /// </summary>
        private Boolean isShowing;

        public Boolean IsShowing
        {
            get { return isShowing; }
            set { isShowing = value; }
        }
        private DateTime showTime;

        public DateTime ShowTime
        {
            get { return showTime; }
            set { showTime = value; }
        }
        private long needShowTime;

        public long NeedShowTime
        {
            get { return needShowTime; }
            set { needShowTime = value; }
        }
    }
}
