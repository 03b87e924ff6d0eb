namespace WPF_WebBrowserProject
{
    /// <summary>
    /// The browser area a HostHelper serves. None is the single main area; Left and Right are the
    /// two halves of the grid view; DualScreen is the main area spread over both screens, where
    /// every helper acts on a toolbar command.
    /// </summary>
    public enum GridViewNum
    {
        None = 0,
        Left,
        Right,
        DualScreen
    }
}
