using System;

namespace QGWinClass.utils
{
    /// <summary>
    /// 绑定了学生的答题器
    /// </summary>
    public class SunVoteItemDeviceInfo
    {
        private int iBaseID;

        public int IBaseID
        {
            get { return iBaseID; }
            set { iBaseID = value; }
        }
        private int keyId;

        public int KeyId
        {
            get { return keyId; }
            set { keyId = value; }
        }
        private String keySN;

        public String KeySN
        {
            get { return keySN; }
            set { keySN = value; }
        }
        private String userName;

        public String UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        private int tryNum;

        /// <summary>
        /// Not set by the constructor, so it starts at 0.
        /// </summary>
        public int TryNum
        {
            get { return tryNum; }
            set { tryNum = value; }
        }

        /// <summary>
        /// Stores the values as given; null KeySN or userName is accepted.
        /// </summary>
        public SunVoteItemDeviceInfo(int iBaseID, int keyId, String keySN, String userName)
        {
            this.iBaseID = iBaseID;
            this.keyId = keyId;
            this.keySN = keySN;
            this.userName = userName;
        }
    }
}
