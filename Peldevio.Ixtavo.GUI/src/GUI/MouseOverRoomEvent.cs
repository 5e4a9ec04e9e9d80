namespace Peldevio.Ixtavo.GUI
{
    /// <summary>
    /// Used when mouse over happens on ascii art image in http tab for this room, indicating
    /// that we should open the appropriate http window in the browser if one exists
    /// </summary>
    public delegate void MouseOverRoomEvent(object sender, TDrawAreaRoomImageEventArgs e);

}
