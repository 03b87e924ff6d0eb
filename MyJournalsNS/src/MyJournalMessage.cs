namespace MyJournalsNS
{
    /// <summary>
    /// Messages the journal window handles, numbered from WM_USER + 0x100. FenlaVel's MyJournalHelper
    /// sends the first two as plain messages and saveWebClip as the event of a WM_COPYDATA.
    /// </summary>
    public enum MyJournalMessage
    {
        showMyJournal = 1280,
        showCollections = 1281,
        saveWebClip = 1285,
    }
}
