namespace Peldevio.Ixtavo.GUI
{
    /// <summary>
    /// This delegate represents the signature of a method that is called when
    /// a user has selected a new room.  This event will occur when the user has
    /// clicked on a room in the draw area.
    ///</summary>
    public delegate void OnSelectedRoomChangedEvent(object sender, TDrawAreaRoomEventArgs e);
}
