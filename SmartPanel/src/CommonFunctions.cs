/*
 * Turns a command name string into a COMMAND value and hands it to a caller-supplied callback,
 * which is how the panel reports which button was clicked.
 */
namespace SmartPanel
{
    public enum COMMAND
    {
        Search = 1,//搜索到网上
        Translate = 2,//翻译
        Copy = 3,//复制
        Pin = 4,//置顶
        Unpin = 5,//解除置顶
        Unknow = 100 //未知命令
    }
    //回调命令事件
    public delegate void CallbackCommandEvent(COMMAND command);

    public class CommonFunctions
    {
       //判断给定命令,并调用指定回调函数
        public static void SendCommand(CallbackCommandEvent eventHandler, string commandStr)
        {
            // Starts as Unknow, so any string that matches no constant (including null) keeps this
            // value and is dropped below.
            COMMAND command = COMMAND.Unknow;        

            switch (commandStr)
            {
                case Constants.NAME_COPY:
                    command = COMMAND.Copy;
                    break;
                case Constants.NAME_TRANSLATE:
                    command = COMMAND.Translate;
                    break;
                case Constants.NAME_SEARCH:
                    command = COMMAND.Search;
                    break;
                case Constants.NAME_PIN:
                    command = COMMAND.Pin;
                    break;
                case Constants.NAME_UNPIN:
                    command = COMMAND.Unpin;
                    break;
                default:
                    break;
            }

            // The callback is skipped when no handler is assigned or the name is unknown. Matching
            // is case-sensitive, so "Pin" yields COMMAND.Pin but "pin" sends nothing.
            if (eventHandler != null && command != COMMAND.Unknow)
            {
                 eventHandler(command);
            }
        }

    }
}
