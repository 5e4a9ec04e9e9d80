namespace Peldevio.Ixtavo.GUI
{
    /// <summary>
    /// This delegate represents the signature of a method that is called when
    /// a user has selected a new rcu.  This event will occur when the user has
    /// clicked on an rcu icon in the draw area 
    ///</summary>
    public delegate void OnSelectedRcuChangedEvent(object sender, TDrawAreaRcuEventArgs e);
}
