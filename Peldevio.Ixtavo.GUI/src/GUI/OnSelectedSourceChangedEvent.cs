namespace Peldevio.Ixtavo.GUI
{
    /// <summary>
    /// This delegate represents the signature of a method that is called when
    /// a user has selected a new source device.  This event will occur when the
    /// user clicks on a device in the draw area.
    ///</summary>
    public delegate void OnSelectedSourceChangedEvent(object sender, TDrawAreaSourceEventArgs e);
}
