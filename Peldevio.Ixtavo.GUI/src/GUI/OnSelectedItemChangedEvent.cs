namespace Peldevio.Ixtavo.GUI
{
    /// <summary>
    /// This delegate represents the signature of a method that is called when
    /// a user has selected a new item from the tree widget that houses the
    /// products that can be placed in the draw area widget.
    /// The address of this method is passed in the constructor of the
    /// <see cref="TItemsArea"/> class and will be called by the
    /// the <c>FireOnSelectedItemChanged</c> method.  Via this delegate we ensure that the instance
    /// of the draw area tied to the items area is the only one to recieve notification
    /// of the user selection.
    ///</summary>
    public delegate void OnSelectedItemChangedEvent(object sender, TItemsAreaEventArgs e);
}
