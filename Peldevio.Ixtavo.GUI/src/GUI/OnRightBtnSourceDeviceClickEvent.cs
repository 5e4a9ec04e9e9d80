namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Event handler delegate for right button mouse click on a source device
	/// </summary>
	public delegate void OnRightBtnSourceDeviceClickEvent(object sender, TDrawAreaRightBtnSourceDeviceEventArgs e);
}
