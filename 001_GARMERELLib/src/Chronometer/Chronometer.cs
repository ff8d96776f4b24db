namespace GARMEREL.Lib.Chronometer
{
    internal struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }
    /// <summary>
    /// Handler for mark events.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="args">Arguments of the event.</param>
    public delegate void MarkingHandler(object sender, TimerArgs args);
}
