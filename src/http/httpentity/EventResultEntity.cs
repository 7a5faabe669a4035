using System.Collections.Generic;
using QGWinClass.mqtt;

namespace QGWinClass.http.httpentity
{
    //成功返回数据体
    class EventResultEntity
    {
        //动作给老师得分是否播报 0：不播放 1：播放
        private int actionresultusetts;
        //点赞给助教得分是否播报 0：不播放 1：播放
        private int praiseresultusetts;
        //动作文案
        private string actionresulttxt;
        //是否有点赞 -1没有点赞 0:差评,1:好评,2,棒棒哒
        private int ispraise;
        //点赞文案
        private string praisetxt;
        //点赞人信息
        private Userinfo praiseuserinfo;
        //动作语音列表
        private List<string> actionresultaudio;

        public List<string> Actionresultaudio
        {
            get { return actionresultaudio; }
            set { actionresultaudio = value; }
        }
        //点赞语音列表
        private List<string> praiseaudio;

        public List<string> Praiseaudio
        {
            get { return praiseaudio; }
            set { praiseaudio = value; }
        }
        public int Actionresultusetts
        {
            get { return actionresultusetts; }
            set { actionresultusetts = value; }
        }
        public int Praiseresultusetts
        {
            get { return praiseresultusetts; }
            set { praiseresultusetts = value; }
        }
        public string Actionresulttxt
        {
            get { return actionresulttxt; }
            set { actionresulttxt = value; }
        }
        public int Ispraise
        {
            get { return ispraise; }
            set { ispraise = value; }
        }
        public string Praisetxt
        {
            get { return praisetxt; }
            set { praisetxt = value; }
        }
        public Userinfo Praiseuserinfo
        {
            get { return praiseuserinfo; }
            set { praiseuserinfo = value; }
        }


    }

    class Userinfo
    {
        private string uid;
        private string nickname;
        private string avatar;

        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }
        public string Nickname
        {
            get { return nickname; }
            set { nickname = value; }
        }
        public string Avatar
        {
            get { return avatar; }
            set { avatar = value; }
        }
    }
}
