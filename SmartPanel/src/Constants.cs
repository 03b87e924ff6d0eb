/*
 * Command names shared by the command switch and the panel, where each must equal a button
 * rectangle's Name.
 */
namespace SmartPanel
{
    public class Constants
    {
        //命令
        public const string NAME_COPY = "Copy";
        public const string NAME_TRANSLATE = "Translate";
        public const string NAME_SEARCH = "Search";
        public const string NAME_PIN = "Pin";
        public const string NAME_UNPIN = "Unpin";
    }
}
