namespace Peldevio.Ixtavo.GUI
{
	///<summary>
	/// Event handler delegate for right button mouse click on a a room
	///</summary>
	public delegate void OnRightBtnRoomClickEvent(object sender, TDrawAreaRightBtnRoomEventArgs e);
}
