/*
 * Declares three enums: log categories, vote activity types with fixed integer codes, and mouse
 * directions.
 */
namespace QGWinClass.utils
{
    public enum LogType { NORMAL_LOG, HTTP_LOG, SUNVOTE_LOG, MQTT_LOG, MP3_LOG, SDK_LOG}
    /// <summary>
    /// NORMAL is -1, outside the zero-based run used by the other vote types.
    /// </summary>
    public enum MyVoteType { NORMAL=-1, CHECK_TYPE=0,BINDSTU_TYPE=1, HONGBAO_TYPE=2, DIANMING_TYPE=3, TIWEN_TYPE=4, EXAM_TYPE=5, KEYPAD_MATCH=6, GUARD_TEACHER_TYPE=7}
    public enum MouseDirection { Herizontal = 0, Vertical = 1, Declining = 2, None = 3 }
}
