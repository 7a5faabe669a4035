using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QGWinClass.http.httpentity;

namespace QGWinClass.utils
{
    /// <summary>
    /// 播报事件结果和点赞的语音
    /// </summary>
    class EventVoice
    {
        public void execEventResultVoice(EventResultEntity data)
        {
            // Plays only when the flag is exactly 1; null data does nothing.
            if (data != null && data.Actionresultusetts == 1)
            {
                playInOrder(data.Actionresultaudio);
            }
        }

        public void execEventPraiseVoice(EventResultEntity data)
        {
            if (data != null && data.Praiseresultusetts == 1)
            {
                playInOrder(data.Praiseaudio);
            }
        }

        //依次播放，不占用窗口线程
        private void playInOrder(List<String> audios)
        {
            if (audios == null)
            {
                return;
            }
            // A single background task plays the clips in list order, each finishing before the
            // next starts.
            Task.Factory.StartNew(() =>
            {
                foreach (String audio in audios)
                {
                    Mp3PlayerUtil.playWait(audio);
                }
            });
        }
    }
}
