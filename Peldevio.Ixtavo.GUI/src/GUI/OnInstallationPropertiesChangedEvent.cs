namespace Peldevio.Ixtavo.GUI
{
    /// <summary>
    /// Handles signalling the fact that loudspeaker configuration
    /// has been edited and perhaps the software architecture
    /// needs to be updated.
    /// </summary>
    public delegate void OnInstallationPropertiesChangedEvent(object sender, TInstallationPropertiesEventArgs e);
}
