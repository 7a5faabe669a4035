using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using QGWinClass.mqtt;
using QGWinClass.utils;

namespace QGWinClass.entity
{
    /// <summary>
    /// Holds the monster's remaining blood and a tally of hits per sn, until getPostData reports
    /// the tallies and clears them.
    /// </summary>
    class GuardTeacherDataEntity
    {
        Hashtable snTable = new Hashtable();
        private Double monsterHasBlood;

        public Double MonsterHasBlood
        {
            get { return monsterHasBlood; }
            set { monsterHasBlood = value; }
        }
        private Double attackedOnceBlood;

        public Double AttackedOnceBlood
        {
            get { return attackedOnceBlood; }
            set { attackedOnceBlood = value; }
        }

        public Hashtable SnTable
        {
            get { return snTable; }
            set { snTable = value; }
        }
        private MqttMsgEntity msgEntity;

        public MqttMsgEntity MsgEntity
        {
            get { return msgEntity; }
            set { msgEntity = value; }
        }
        public Boolean attackedMonster(String sn)
        {

            AttackedMonsterData monsterData;
            if (!snTable.ContainsKey(sn))
            {
                monsterData = new AttackedMonsterData();
                snTable.Add(sn, monsterData);
            }
            monsterData = snTable[sn] as AttackedMonsterData;
            monsterData.Num = monsterData.Num + 1;
            Random random = new Random();//实例化一个随机数产生器random  
            // random.Next(2) yields 0 or 1, so a hit removes AttackedOnceBlood or one more; with 3
            // it removes 3 or 4.
            Double addBlood = attackedOnceBlood +random.Next(2);
            // Caps the hit at what is left. With 2 left and a hit of 4, only 2 is deducted and
            // credited, and 0 remains.
            if (addBlood > monsterHasBlood)
            {
                addBlood = monsterHasBlood;
            }
            this.monsterHasBlood = monsterHasBlood - addBlood ;
            monsterData.Bloodnum = monsterData.Bloodnum + addBlood;
            monsterData.Sn = sn;
            // Once blood reaches zero, every later call deducts 0 but still counts the hit, and
            // keeps returning true.
            return monsterHasBlood <= 0;
        }

        /// <summary>
        /// 获取提交的数据
        /// </summary>
        /// kejianid
        //shijianid
        //tvclientcode
        //data
        //sn
        //随课堂ID
        public JObject getPostData()
        {
            JObject result = new JObject();
            // MsgEntity must be set before this is called.
            result.Add("kejianid", MsgEntity.Kejianid);
            result.Add("shijianid", MsgEntity.Shijianid);
            result.Add("tvclientcode", GetMacClientIdUtil.getClientId());
            JArray dataArray = new JArray();
            foreach (AttackedMonsterData monsterdata in snTable.Values)
            {
                JObject datajson = new JObject();
                datajson.Add("sn", monsterdata.Sn);
                datajson.Add("num", monsterdata.Num);
                datajson.Add("bloodnum", monsterdata.Bloodnum);
                dataArray.Add(datajson);
            }
            // The table is cleared after the data is built, so each call reports only hits since
            // the previous call. An immediate second call sends an empty data array.
            snTable.Clear();
            result.Add("data", dataArray);
            return result;
        }
    }
    class AttackedMonsterData
    {
        private String sn;

        public String Sn
        {
            get { return sn; }
            set { sn = value; }
        }
        private Double num;

        public Double Num
        {
            get { return num; }
            set { num = value; }
        }
        private Double bloodnum;

        public Double Bloodnum
        {
            get { return bloodnum; }
            set { bloodnum = value; }
        }
    }
}
