// Stand-in for the YunvaIM voice service SDK: every call answers success (0) and does nothing.
namespace YunvaIM
{
    public class YunVaImSDK
    {
        public static readonly YunVaImSDK instance = new YunVaImSDK();

        public int YunVa_Init(int context, uint appid, string path, bool isTest, bool oversea)
        {
            return 0;
        }

        public int RecordStartRequest(string filePath)
        {
            return 0;
        }

        public int RecordStopRequest()
        {
            return 0;
        }

        public int SendChannelVoiceMessage(string filePath)
        {
            return 0;
        }

        public int ChannelLogoutRequest()
        {
            return 0;
        }
    }
}
